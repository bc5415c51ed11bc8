/*
 * Extends Button with dependency properties for corner radius, text, icon shape, icon placement,
 * spacing and a built-in colour style, and lays out the icon when the button and its template
 * load. its_Loaded sets a height of 28 when none is given and takes Foreground from application
 * resources according to BuiltInStyle. DockPanel_Loaded finds the template's svgGrid, docks it
 * before or after the text with Spacing as the gap, and shows the Path, the Polygon or neither.
 * Both handlers read the properties only when they run, so the margin, dock, visibility and
 * Foreground they set are not recomputed by this code when a property changes later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// VSvgButton.xaml 的交互逻辑
    /// 自定义svg按钮
    /// </summary>
    public partial class VSvgButton : Button
    {
        /// <summary>
        /// Used when Height is left unset (NaN), so a button without a height is 28 high.
        /// </summary>
        private const double _defaultHeight = 28;
        public VSvgButton()
        {
            InitializeComponent();
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Every corner defaults to a radius of 4.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(VSvgButton), new PropertyMetadata(new CornerRadius(4, 4, 4, 4)));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(VSvgButton));



        /// <summary>
        /// svg图表位置
        /// </summary>
        public SvgPositionTypes SvgPosition
        {
            get { return (SvgPositionTypes)GetValue(SvgPositionProperty); }
            set { SetValue(SvgPositionProperty, value); }
        }

        public static readonly DependencyProperty SvgPositionProperty =
            DependencyProperty.Register("SvgPosition", typeof(SvgPositionTypes), typeof(VSvgButton), new PropertyMetadata(SvgPositionTypes.BeforeText));



        /// <summary>
        /// svg图片资源SvgPathData
        /// </summary>
        public Geometry SvgPathData
        {
            get { return (Geometry)GetValue(SvgPathDataProperty); }
            set { SetValue(SvgPathDataProperty, value); }
        }

        public static readonly DependencyProperty SvgPathDataProperty =
            DependencyProperty.Register("SvgPathData", typeof(Geometry), typeof(VSvgButton), new PropertyMetadata(null));



        /// <summary>
        /// svg图片资源SvgPolygonPoints
        /// </summary>
        public PointCollection SvgPolygonPoints
        {
            get { return (PointCollection)GetValue(SvgPolygonPointsProperty); }
            set { SetValue(SvgPolygonPointsProperty, value); }
        }

        public static readonly DependencyProperty SvgPolygonPointsProperty =
            DependencyProperty.Register("SvgPolygonPoints", typeof(PointCollection), typeof(VSvgButton), new PropertyMetadata(null));



        /// <summary>
        /// 文本和图标之间的间距
        /// </summary>
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        /// <summary>
        /// The default is written 5.0 because a dependency property's default must match its
        /// registered type, and a plain 5 would be an int.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty =
            DependencyProperty.Register("Spacing", typeof(double), typeof(VSvgButton), new PropertyMetadata(5.0));



        /// <summary>
        /// 内置按钮样式
        /// </summary>
        public BuiltInButtonStyleTypes BuiltInStyle
        {
            get { return (BuiltInButtonStyleTypes)GetValue(BuiltInStyleProperty); }
            set { SetValue(BuiltInStyleProperty, value); }
        }

        /// <summary>
        /// This default goes to the switch's default branch in its_Loaded, which gives the white
        /// foreground brush.
        /// </summary>
        public static readonly DependencyProperty BuiltInStyleProperty =
            DependencyProperty.Register("BuiltInStyle", typeof(BuiltInButtonStyleTypes), typeof(VSvgButton), new PropertyMetadata(BuiltInButtonStyleTypes.ThemeBackground_WhiteForeground));

        private void its_Loaded(object sender, RoutedEventArgs e)
        {
            // Height is NaN when no height was assigned, so an explicit height, even 0, is kept.
            if (Double.IsNaN(this.Height))
            {
                this.Height = _defaultHeight;
            }

            // Runs on every Loaded and overwrites Foreground, so BuiltInStyle decides the icon and
            // text colour over any Foreground the caller set.
            switch (this.BuiltInStyle)
            {
                case BuiltInButtonStyleTypes.ThemeStroke_ThemeForeground:
                    // If a resource key is missing or holds something other than a
                    // SolidColorBrush, the cast gives null and Foreground is set to null.
                    this.Foreground = Application.Current.Resources["Tortavio_Brush_Primary"] as SolidColorBrush;
                    break;
                case BuiltInButtonStyleTypes.TransparentBackground:
                    this.Foreground = Application.Current.Resources["Tortavio_Brush_White"] as SolidColorBrush;
                    break;
                case BuiltInButtonStyleTypes.WhiteBackground_BlackForeground:
                    this.Foreground = Application.Current.Resources["Tortavio_Brush_Text_Default"] as SolidColorBrush;
                    break;
                case BuiltInButtonStyleTypes.WhiteBackground_ThemeForeground:
                    this.Foreground = Application.Current.Resources["Tortavio_Brush_Primary"] as SolidColorBrush;
                    break;
                // ThemeBackground_WhiteForeground, the default style, lands here, along with any
                // value not listed above.
                default:
                    this.Foreground = Application.Current.Resources["Tortavio_Brush_White"] as SolidColorBrush;
                    break;
            }
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            DockPanel dockPanel = sender as DockPanel;
            if (dockPanel == null)
                return;

            // svgGrid is registered in the template's name scope, so FindName called from an
            // element inside the template can find it.
            Grid svgGrid = dockPanel.FindName("svgGrid") as Grid;//Template中使用了x:XName,此处才可以获取到
            if (svgGrid == null)
                return;

            //设置间距和图标、文本之间的位置关系
            if (!String.IsNullOrWhiteSpace(this.Text))//有文本
            {
                svgGrid.Margin = new Thickness(0, 0, this.Spacing, 0);
                // BeforeText keeps the grid at the dock position the template gives it, with the
                // gap on its right; for example Spacing 5 gives a margin of 0,0,5,0.
                if (this.SvgPosition == SvgPositionTypes.BeforeText)
                {
                    svgGrid.Margin = new Thickness(0, 0, this.Spacing, 0);
                }
                else
                {
                    // Any other position docks the grid to the right edge and moves the gap to its
                    // left, so Spacing 5 gives a margin of 5,0,0,0.
                    DockPanel.SetDock(svgGrid, Dock.Right);
                    svgGrid.Margin = new Thickness(this.Spacing, 0, 0, 0);
                }
            }
            else//无文本
            {
                // Text that is null, empty or only whitespace counts as no text, so the icon gets
                // no gap.
                svgGrid.Margin = new Thickness(0, 0, 0, 0);
            }

            //显示和隐藏Svg
            Path path = svgGrid.Children[0] as Path;
            // These lookups depend on the template placing the Path first and the Polygon second
            // in svgGrid; with another order the casts give null, and with fewer children the
            // index throws.
            Polygon polygon = svgGrid.Children[1] as Polygon;
            // Polygon is hidden unless it has points and Path has no data. In that one case Path
            // is hidden instead, so Path wins when both are set.
            if (path.Data != null)
            {
                polygon.Visibility = Visibility.Collapsed;
            }
            else if (path.Data == null && polygon.Points == null)
            {
                // With neither shape set, both are hidden and the margin is cleared, so no empty
                // gap sits beside the text.
                path.Visibility = Visibility.Collapsed;
                polygon.Visibility = Visibility.Collapsed;
                svgGrid.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                // Reached only when the Path has no data and the Polygon has points, so the
                // Polygon is shown alone.
                path.Visibility = Visibility.Collapsed;
            }
        }
    }
}
