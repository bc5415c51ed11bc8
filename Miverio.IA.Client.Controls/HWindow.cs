/*
 * Provides a borderless window base class whose caption actions come from command properties
 * rather than the system frame. The static constructor loads the window's style dictionary once,
 * and each instance wires its close, minimize, maximize, restore and move commands to private
 * handlers that change WindowState or call Close and DragMove. On load, a WatermarkAdorner is
 * attached over the window content. When CanMaxBox turns false, Changed saves ResizeMode and
 * switches it to CanMinimize, and when CanMaxBox turns true again it puts the saved mode back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class HWindow : Window
    {
        /// <summary>
        /// Runs once, before the first HWindow is created, and needs Application.Current to exist.
        /// Adding the dictionary to the application resources and overriding DefaultStyleKey lets
        /// the implicit style keyed by the HWindow type apply to every instance and subclass
        /// without local markup.
        /// </summary>
        static HWindow()
        {
            ResourceDictionary resource = new ResourceDictionary();
            resource.Source = new Uri("/RelationshipDepict;component/Miverio.IA.Client.Controls/Windows/HWindow.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resource);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HWindow), new FrameworkPropertyMetadata(typeof(HWindow)));
        }

        /// <summary>
        /// Only CanMaxBox has a change callback, so CanMinBox affects only the template or code
        /// that reads it and never changes ResizeMode.
        /// </summary>
        public static readonly DependencyProperty CanMaxBoxProperty =
          DependencyProperty.Register("CanMaxBox", typeof(bool), typeof(HWindow),
          new PropertyMetadata(true, new PropertyChangedCallback(Changed)));

        public static readonly DependencyProperty CanMinBoxProperty =
            DependencyProperty.Register("CanMinBox", typeof(bool), typeof(HWindow),
            new PropertyMetadata(true));

        /// <summary>
        /// These captions are plain CLR fields behind ordinary properties, so setting them after
        /// the template has read them raises no change notification.
        /// </summary>
        private string _closeString = "关闭";

        private string _maximizedString = "最大化";

        private string _minimizedString = "最小化";

        private string _restoredString = "还原";

        public HWindow()
        {
            // WPF allows AllowsTransparency to be true only when WindowStyle is None, so these two
            // settings have to stay together or showing the window fails.
            this.WindowStyle = WindowStyle.None;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.BorderBrush = System.Windows.Media.Brushes.Transparent;
            this.BorderThickness = new Thickness(1);
            this.Background = System.Windows.Media.Brushes.White;
            this.ResizeMode = ResizeMode.CanResize;
            this.AllowsTransparency = true;
            // Each DelegateCommand wraps a private handler that takes one object parameter; the
            // command parameter is ignored by every handler.
            this.CloseCommand = new DelegateCommand(this.CloseWindow);
            this.MinimizeCommand = new DelegateCommand(this.Minimized);
            this.MaximizeCommand = new DelegateCommand(this.Maximized);
            this.RestoreCommand = new DelegateCommand(this.Restored);
            this.MoveCommand = new DelegateCommand(this.Move);
            // Capping MaxHeight and MaxWidth at the maximized primary-screen size keeps a
            // maximized borderless window inside that area instead of filling the whole screen.
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            this.MaxWidth = System.Windows.SystemParameters.MaximizedPrimaryScreenWidth;
            this.Loaded += HWindow_Loaded;
        }

        /// <summary>
        /// Runs on each Loaded event, so it checks for an existing WatermarkAdorner and adds at
        /// most one per content element. When one is already there, it only refreshes the layer. If
        /// the content has no adorner layer, for example when it is not a UIElement, nothing
        /// happens.
        /// </summary>
        private void HWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var element = Content as UIElement;
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                var adorners = layer.GetAdorners(element);
                if ((adorners == null) || !adorners.Any(T => T is WatermarkAdorner))
                    layer.Add(new WatermarkAdorner(element));
                else
                    layer.Update();
            }
        }

        public string CloseString
        {
            get
            {
                return _closeString;
            }

            set
            {
                _closeString = value;
            }
        }

        public string MaximizedString
        {
            get
            {
                return _maximizedString;
            }

            set
            {
                _maximizedString = value;
            }
        }

        public string MinimizedString
        {
            get
            {
                return _minimizedString;
            }

            set
            {
                _minimizedString = value;
            }
        }

        public string RestoredString
        {
            get
            {
                return _restoredString;
            }

            set
            {
                _restoredString = value;
            }
        }

        /// <summary>
        /// DragMove only works while the left mouse button is down, so MoveCommand must be
        /// triggered from a mouse-down on the title area.
        /// </summary>
        private void Move(object obj)
        {
            this.DragMove();
        }

        /// <summary>
        /// 还原
        /// </summary>
        private void Restored(object obj)
        {
            // Assigning WindowState only when it differs avoids raising state-change work for a
            // command that would not change anything.
            if (this.WindowState != System.Windows.WindowState.Normal)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// 最大化
        /// </summary>
        private void Maximized(object obj)
        {
            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }

        /// <summary>
        /// 最小化
        /// </summary>
        private void Minimized(object obj)
        {
            if (this.WindowState != System.Windows.WindowState.Minimized)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        /// <summary>
        /// 关闭window
        /// </summary>
        private void CloseWindow(object obj)
        {
            this.Close();
        }

        #region 依赖属性

        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// 最小化命令
        /// </summary>
        public ICommand MinimizeCommand { get; set; }

        /// <summary>
        /// 最大化命令
        /// </summary>
        public ICommand MaximizeCommand { get; set; }

        /// <summary>
        /// 还原命令
        /// </summary>
        public ICommand RestoreCommand { get; set; }

        /// <summary>
        /// 移动命令
        /// </summary>
        public ICommand MoveCommand { get; set; }

        /// <summary>
        /// //是否有最大化按钮
        /// </summary>
        public bool CanMaxBox
        {
            get
            {
                return (bool)this.GetValue(CanMaxBoxProperty);
            }

            set
            {
                this.SetValue(CanMaxBoxProperty, value);
            }
        }

        //是否有最小化按钮
        public bool CanMinBox
        {
            get
            {
                return (bool)this.GetValue(CanMinBoxProperty);
            }

            set
            {
                this.SetValue(CanMinBoxProperty, value);
            }
        }

        #region 内部字段
        /// <summary>
        /// 保存window的ResizeMode
        /// </summary>
        private ResizeMode CurrentResizeMode { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Called only when CanMaxBox actually changes, so the two branches alternate. Going true
        /// to false saves the live ResizeMode, for example CanResize, and applies CanMinimize,
        /// which removes maximize and resize. Going false to true puts back whatever was saved at
        /// the last switch to false.
        /// </summary>
        private static void Changed(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HWindow window = d as HWindow;
            if (window.CanMaxBox)
                window.ResizeMode = window.CurrentResizeMode;
            else
            {
                // Save before overwriting; swapping these two lines would save CanMinimize and
                // lose the mode that should come back.
                window.CurrentResizeMode = window.ResizeMode;
                window.ResizeMode = ResizeMode.CanMinimize;
            }
        }
    }
}
