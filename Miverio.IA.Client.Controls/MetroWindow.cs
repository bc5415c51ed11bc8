/*
 * Provides a custom-chrome window base class with brush properties for its title bar and caption
 * buttons, plus a glow border. The static constructor merges the window resource dictionary and
 * makes MetroCanResizeWindowStyle the default Style. Each instance binds the standard
 * SystemCommands for close, maximize, minimize, restore and system menu to handlers, and enables
 * maximize, restore and minimize according to ResizeMode. It then attaches a GlowWindowBehavior
 * whose thickness and brushes are bound to this window's properties, so changing those properties
 * updates the glow.
 */
using ControlzEx.Behaviors;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;

namespace Miverio.IA.Client.Controls
{
    public class MetroWindow : Window
    {
        /// <summary>
        /// Runs once per process and needs Application.Current. The dictionary is merged into
        /// application resources before the lookup so TryFindResource can find the style there.
        /// </summary>
        static MetroWindow()
        {
            ResourceDictionary resource = new ResourceDictionary();
            resource.Source = new Uri("/RelationshipDepict;component/Miverio.IA.Client.Controls/Windows/MetroWindow.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resource);
            // When the style key is not found, no default Style is overridden and the window falls
            // back to the normal Window look.
            Style windowStyle = Application.Current.TryFindResource("MetroCanResizeWindowStyle") as Style;
            if (windowStyle != null)
            {
                StyleProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(windowStyle));
            }
        }

        /// <summary>
        /// All brush properties default to null, so unless the style or caller sets them, the bound
        /// template parts get no brush from them.
        /// </summary>
        public static readonly DependencyProperty CloseButtonForegroundProperty =
            DependencyProperty.Register("CloseButtonForeground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        /// <summary>
        /// 除去关闭按钮，其他按钮的前景颜色
        /// </summary>
        public static readonly DependencyProperty OtherButtonForegroundProperty =
            DependencyProperty.Register("OtherButtonForeground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        /// <summary>
        /// 关闭按钮的背景色
        /// </summary>
        public static readonly DependencyProperty CloseButtonBackgroundProperty =
            DependencyProperty.Register("CloseButtonBackground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        /// <summary>
        /// 除去关闭按钮，其他按钮的背景色
        /// </summary>
        public static readonly DependencyProperty OtherButtonBackgroundProperty =
            DependencyProperty.Register("OtherButtonBackground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CloseButtonHoverForegroundProperty =
            DependencyProperty.Register("CloseButtonHoverForeground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        public static readonly DependencyProperty OtherButtonHoverForegroundProperty =
          DependencyProperty.Register("OtherButtonHoverForeground", typeof(Brush), typeof(MetroWindow),
          new PropertyMetadata(null));

        public static readonly DependencyProperty CloseButtonHoverBackgroundProperty =
            DependencyProperty.Register("CloseButtonHoverBackground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        public static readonly DependencyProperty OtherButtonHoverBackgroundProperty =
            DependencyProperty.Register("OtherButtonHoverBackground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TitleBarBackgroundProperty =
            DependencyProperty.Register("TitleBarBackground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TitleBarForegroundProperty =
            DependencyProperty.Register("TitleBarForeground", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TitleBorderBrushProperty =
            DependencyProperty.Register("TitleBorderBrush", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        /// <summary>
        /// 窗口中是否允许关闭按钮
        /// </summary>
        public static readonly DependencyProperty AllowCloseWindowProperty =
            DependencyProperty.Register("AllowCloseWindow", typeof(bool), typeof(MetroWindow),
            new PropertyMetadata(true));

        /// <summary>
        /// GlowBrush and InActiveGlowBrush reach the glow behavior only through the bindings set in
        /// InitializeGlowWindowBehavior.
        /// </summary>
        public static readonly DependencyProperty GlowBrushProperty =
        DependencyProperty.Register("GlowBrush", typeof(Brush), typeof(MetroWindow),
        new PropertyMetadata(null));

        public static readonly DependencyProperty InActiveGlowBrushProperty =
            DependencyProperty.Register("InActiveGlowBrush", typeof(Brush), typeof(MetroWindow),
            new PropertyMetadata(null));

        /// <summary>
        /// 窗口四周光圈的大小
        /// </summary>
        public static readonly DependencyProperty ResizeBorderThicknessProperty =
            DependencyProperty.Register("ResizeBorderThickness", typeof(Thickness), typeof(MetroWindow),
            new PropertyMetadata(new Thickness(8.0)));

        /// <summary>
        /// The command bindings route the standard SystemCommands raised from template buttons to
        /// this window. The CanExecute handlers make buttons bound to maximize, restore and
        /// minimize disable themselves when ResizeMode forbids the action.
        /// </summary>
        public MetroWindow()
        {
            this.CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, this.CloseWindow));
            // Maximize and restore share CanResizeWindow, so both are available only under
            // CanResize or CanResizeWithGrip.
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, this.MaximizeWindow, this.CanResizeWindow));
            // Minimize uses a looser check than maximize, so under CanMinimize it stays enabled
            // while maximize and restore are disabled.
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, MinimizeWindow, this.CanMinimizeWindow));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, this.RestoreWindow, this.CanResizeWindow));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.ShowSystemMenuCommand, ShowSystemMenu));
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The behavior is created per instance in the constructor, so every MetroWindow gets
            // its glow without any markup.
            this.InitializeGlowWindowBehavior();
        }

        /// <summary>
        /// 关闭按钮的字体颜色
        /// </summary>
        public Brush CloseButtonForeground
        {
            get
            {
                return (Brush)this.GetValue(CloseButtonForegroundProperty);
            }

            set
            {
                this.SetValue(CloseButtonForegroundProperty, value);
            }
        }

        /// <summary>
        /// 除关闭按钮外，其他按钮的字体颜色
        /// </summary>
        public Brush OtherButtonForeground
        {
            get
            {
                return (Brush)this.GetValue(OtherButtonForegroundProperty);
            }

            set
            {
                this.SetValue(OtherButtonForegroundProperty, value);
            }
        }

        /// <summary>
        /// 关闭按钮的背景色
        /// </summary>
        public Brush CloseButtonBackground
        {
            get
            {
                return (Brush)this.GetValue(CloseButtonBackgroundProperty);
            }

            set
            {
                this.SetValue(CloseButtonBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 除关闭按钮外，其他按钮的背景色
        /// </summary>
        public Brush OtherButtonBackground
        {
            get
            {
                return (Brush)this.GetValue(OtherButtonBackgroundProperty);
            }

            set
            {
                this.SetValue(OtherButtonBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 鼠标划过关闭按钮的前景色
        /// </summary>
        public Brush CloseButtonHoverForeground
        {
            get
            {
                return (Brush)this.GetValue(CloseButtonHoverForegroundProperty);
            }

            set
            {
                this.SetValue(CloseButtonHoverForegroundProperty, value);
            }
        }

        /// <summary>
        /// 鼠标划过除关闭按钮外，其他按钮的前景色
        /// </summary>
        public Brush OtherButtonHoverForeground
        {
            get
            {
                return (Brush)this.GetValue(OtherButtonHoverForegroundProperty);
            }

            set
            {
                this.SetValue(OtherButtonHoverForegroundProperty, value);
            }
        }

        /// <summary>
        /// 鼠标划过关闭按钮的背景色
        /// </summary>
        public Brush CloseButtonHoverBackground
        {
            get
            {
                return (Brush)this.GetValue(CloseButtonHoverBackgroundProperty);
            }

            set
            {
                this.SetValue(CloseButtonHoverBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 鼠标划过除关闭按钮外，其他按钮的背景色
        /// </summary>
        public Brush OtherButtonHoverBackground
        {
            get
            {
                return (Brush)this.GetValue(OtherButtonHoverBackgroundProperty);
            }

            set
            {
                this.SetValue(OtherButtonHoverBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 窗口标题栏的背景色
        /// </summary>
        public Brush TitleBarBackground
        {
            get
            {
                return (Brush)this.GetValue(TitleBarBackgroundProperty);
            }

            set
            {
                this.SetValue(TitleBarBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 窗口标题栏的字体颜色
        /// </summary>
        public Brush TitleBarForeground
        {
            get
            {
                return (Brush)this.GetValue(TitleBarForegroundProperty);
            }

            set
            {
                this.SetValue(TitleBarForegroundProperty, value);
            }
        }

        /// <summary>
        /// 窗口标题栏的下线颜色
        /// </summary>
        public Brush TitleBorderBrush
        {
            get
            {
                return (Brush)this.GetValue(TitleBorderBrushProperty);
            }

            set
            {
                this.SetValue(TitleBorderBrushProperty, value);
            }
        }

        /// <summary>
        /// 当窗口为子窗口使用时，可以关闭父窗口的关闭按钮避免误操作
        /// </summary>
        public bool AllowCloseWindow
        {
            get
            {
                return (bool)this.GetValue(AllowCloseWindowProperty);
            }

            set
            {
                this.SetValue(AllowCloseWindowProperty, value);
            }
        }

        /// <summary>
        /// 窗口四周光圈的颜色（ResizeBorderThickness要设置大于0才有效）
        /// </summary>
        public Brush GlowBrush
        {
            get
            {
                return (Brush)this.GetValue(GlowBrushProperty);
            }

            set
            {
                this.SetValue(GlowBrushProperty, value);
            }
        }

        /// <summary>
        /// 窗口没激活时四周光圈的颜色（ResizeBorderThickness要设置大于0才有效）
        /// </summary>
        public Brush InActiveGlowBrush
        {
            get
            {
                return (Brush)this.GetValue(InActiveGlowBrushProperty);
            }

            set
            {
                this.SetValue(InActiveGlowBrushProperty, value);
            }
        }

        /// <summary>
        /// 窗口四周光圈的大小
        /// </summary>
        public Thickness ResizeBorderThickness
        {
            get
            {
                return (Thickness)this.GetValue(ResizeBorderThicknessProperty);
            }

            set
            {
                this.SetValue(ResizeBorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Builds the glow behavior and binds its ResizeBorderThickness, GlowBrush and
        /// NonActiveGlowBrush to this window's properties. InActiveGlowBrush feeds
        /// NonActiveGlowBrush. With Source set to this window, later changes to those properties
        /// flow into the behavior. ResizeBorderThickness defaults to 8 on every side.
        /// </summary>
        private void InitializeGlowWindowBehavior()
        {
            GlowWindowBehavior behavior = new GlowWindowBehavior();

            BindingOperations.SetBinding(behavior, GlowWindowBehavior.ResizeBorderThicknessProperty, new Binding()
            {
                Path = new PropertyPath(ResizeBorderThicknessProperty),
                Source = this
            });

            BindingOperations.SetBinding(behavior, GlowWindowBehavior.GlowBrushProperty, new Binding()
            {
                Path = new PropertyPath(GlowBrushProperty),
                Source = this
            });

            BindingOperations.SetBinding(behavior, GlowWindowBehavior.NonActiveGlowBrushProperty, new Binding()
            {
                Path = new PropertyPath(InActiveGlowBrushProperty),
                Source = this
            });

            // Transitions are set directly rather than bound, so they stay on for every
            // MetroWindow.
            behavior.SetValue(GlowWindowBehavior.IsGlowTransitionEnabledProperty, true);

            // Adding the behavior to the window's Interaction behaviors attaches it to this
            // window.
            Interaction.GetBehaviors(this).Add(behavior);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// A window sized to its content can end up measured before its content has fully rendered.
        /// Invalidating the measure once the content is rendered makes the window size itself again
        /// from the final content.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            if (this.SizeToContent == SizeToContent.WidthAndHeight)
            {
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// For example, ResizeMode CanMinimize or NoResize gives false here, and buttons bound to
        /// maximize or restore become disabled.
        /// </summary>
        private void CanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ResizeMode == System.Windows.ResizeMode.CanResize || this.ResizeMode == System.Windows.ResizeMode.CanResizeWithGrip;
        }

        /// <summary>
        /// Only NoResize blocks minimizing; CanMinimize, CanResize and CanResizeWithGrip all allow
        /// it.
        /// </summary>
        private void CanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ResizeMode != System.Windows.ResizeMode.NoResize;
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void MaximizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            // SystemCommands changes the window state the same way the system caption buttons do.
            SystemCommands.MaximizeWindow(this);
        }

        private void MinimizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void RestoreWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        /// <summary>
        /// Opens the system menu just under the element that raised the command, such as an icon in
        /// the title bar. Commands that do not come from a FrameworkElement are ignored.
        /// </summary>
        private void ShowSystemMenu(object sender, ExecutedRoutedEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // When maximized, the point is the element's bottom-left corner, (0, element height).
            // Otherwise the window position and border are added. For example, Left 100, Top 50,
            // border 1 and element height 30 give (101, 81) before the transform.
            Point p = this.WindowState == WindowState.Maximized ? new Point(0.0, element.ActualHeight) : new Point(this.Left + this.BorderThickness.Left, element.ActualHeight + this.Top + this.BorderThickness.Top);
            // TransformToAncestor throws when the element is not a descendant of this window, so
            // the command must be raised from inside this window's visual tree.
            p = element.TransformToAncestor(this).Transform(p);
            SystemCommands.ShowSystemMenu(this, p);
        }
    }
}
