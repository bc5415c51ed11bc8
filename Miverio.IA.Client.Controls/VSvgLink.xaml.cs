/*
 * A clickable control that shows an icon beside a text block. The icon is a Path when SvgPathData
 * is set, or else a Polygon when only SvgPolygonPoints is set. Setting Text copies it into the
 * inner text block and highlights the words of Keyword. SvgPosition can move the icon to the right
 * of the text. The mouse enter and leave handlers refill the icon with MouseOverBrush or the
 * current Foreground. The named parts path, polygon, svgGrid and textblock are looked up with
 * FindName, so each step quietly does nothing when a part is missing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// VSvgLink.xaml 的交互逻辑
    /// svg可点击控件
    /// </summary>
    public partial class VSvgLink : UserControl
    {
        public VSvgLink()
        {
            InitializeComponent();
            // Set in the constructor as local values, so they win over styles.
            // Tortavio_FontSize_Default must hold a double or the cast throws.
            this.Foreground = Application.Current.Resources["Tortavio_Brush_Primary"] as SolidColorBrush;
            this.FontSize = (double)Application.Current.Resources["Tortavio_FontSize_Default"];
        }

        public string Keyword
        {
            get { return (string)GetValue(KeywordProperty); }
            set { SetValue(KeywordProperty, value); }
        }

        public static readonly DependencyProperty KeywordProperty =
            DependencyProperty.Register("Keyword", typeof(string), typeof(VSvgLink), new PropertyMetadata(string.Empty));


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(VSvgLink), new PropertyMetadata(null, TextChanged));

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VSvgLink svgLink = d as VSvgLink;
            // A null value becomes an empty string, so the text block never holds null and the
            // highlight check below stays simple.
            svgLink.textblock.Text = e.NewValue?.ToString() ?? "";
            if (!string.IsNullOrEmpty(svgLink.textblock.Text) && !string.IsNullOrEmpty(svgLink.Keyword))
            {
                // Keyword has no change callback, so it must be set before Text to take effect. It
                // is split on space and plus characters without removing empty entries. For
                // example, "red+blue" gives ["red","blue"], and "a  b" gives ["a","","b"].
                TextBlockHighLight.HightLight(svgLink.textblock, svgLink.Keyword.Split(" +".ToCharArray()).ToList());
            }
        }

        /// <summary>
        /// svg图表位置
        /// </summary>
        public SvgPositionTypes SvgPosition
        {
            get { return (SvgPositionTypes)GetValue(SvgPositionProperty); }
            set { SetValue(SvgPositionProperty, value); }
        }

        /// <summary>
        /// The default BeforeText never triggers the callback, so the icon's initial dock comes
        /// from the layout.
        /// </summary>
        public static readonly DependencyProperty SvgPositionProperty =
            DependencyProperty.Register("SvgPosition", typeof(SvgPositionTypes), typeof(VSvgLink), new PropertyMetadata(SvgPositionTypes.BeforeText, SvgPositionChangedCallback));

        private static void SvgPositionChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VSvgLink svgLink = d as VSvgLink;
            if (svgLink == null)
                return;

            // Only AfterText is handled: it docks the icon grid on the right and adds 3 units of
            // right padding to the text. Setting BeforeText later does not undo either change.
            if (svgLink.SvgPosition == SvgPositionTypes.AfterText)
            {
                Grid svgGrid = svgLink.FindName("svgGrid") as Grid;//Template中使用了x:XName,此处才可以获取到
                if (svgGrid == null)
                    return;
                DockPanel.SetDock(svgGrid, Dock.Right);

                TextBlock textblock = svgLink.FindName("textblock") as TextBlock;
                if (textblock == null)
                    return;
                textblock.Padding = new Thickness(0, 0, 3, 0);
            }
        }

        /// <summary>
        /// svg图片资源SvgPathData
        /// </summary>
        public Geometry SvgPathData
        {
            get { return (Geometry)GetValue(SvgPathDataProperty); }
            set { SetValue(SvgPathDataProperty, value); }
        }

        public static readonly DependencyProperty SvgPathDataProperty =
            DependencyProperty.Register("SvgPathData", typeof(Geometry), typeof(VSvgLink), new PropertyMetadata(null, SvgPathDataChangedCallback));

        private static void SvgPathDataChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetPathAndPolygonVisibility(d);
        }

        /// <summary>
        /// svg图片资源SvgPolygonPoints
        /// </summary>
        public PointCollection SvgPolygonPoints
        {
            get { return (PointCollection)GetValue(SvgPolygonPointsProperty); }
            set { SetValue(SvgPolygonPointsProperty, value); }
        }

        public static readonly DependencyProperty SvgPolygonPointsProperty =
            DependencyProperty.Register("SvgPolygonPoints", typeof(PointCollection), typeof(VSvgLink), new PropertyMetadata(null, SvgPolygonPointsChangedCallback));

        private static void SvgPolygonPointsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetPathAndPolygonVisibility(d);
        }

        /// <summary>
        /// 鼠标移入时背景色
        /// </summary>
        public SolidColorBrush MouseOverBrush
        {
            get { return (SolidColorBrush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Evaluated once when the type is registered, so Application.Current must exist by then.
        /// It is null if the resource is missing or is not a SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(SolidColorBrush), typeof(VSvgLink), new PropertyMetadata(Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush));

        #region Command

        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(VSvgLink));


        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(VSvgLink));

        #endregion

        #region 私有方法

        private void controlFrame_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DockPanel dockPanel = sender as DockPanel;
            if (dockPanel == null)
                return;
            dockPanel.Cursor = System.Windows.Input.Cursors.Hand;
            Path path = dockPanel.FindName("path") as Path;
            if (path != null)
            {
                // Restores the icon to the control's current Foreground rather than to a saved
                // brush, so a Foreground changed while hovering is what comes back.
                path.Fill = this.Foreground;
            }
            Polygon polygon = dockPanel.FindName("polygon") as Polygon;
            if (polygon != null)
            {
                polygon.Fill = this.Foreground;
            }
        }

        private void controlFrame_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DockPanel dockPanel = sender as DockPanel;
            if (dockPanel == null)
                return;
            dockPanel.Cursor = System.Windows.Input.Cursors.Hand;
            Path path = dockPanel.FindName("path") as Path;
            if (path != null)
            {
                // Only the icon is recoloured on hover; the text keeps its colour.
                path.Fill = this.MouseOverBrush;
            }
            Polygon polygon = dockPanel.FindName("polygon") as Polygon;
            if (polygon != null)
            {
                polygon.Fill = this.MouseOverBrush;
            }
        }

        private static void SetPathAndPolygonVisibility(DependencyObject d)
        {
            VSvgLink svgLink = d as VSvgLink;
            if (svgLink == null)
                return;

            Path path = svgLink.FindName("path") as Path;
            Polygon polygon = svgLink.FindName("polygon") as Polygon;
            // Both named shapes must exist; when either lookup fails, neither visibility changes.
            if (path == null || polygon == null)
                return;
            // The Path takes precedence: when both sources are set, the polygon is collapsed. When
            // neither is set, the current visibilities are left as they are.
            if (svgLink.SvgPathData != null)
            {
                path.Visibility = Visibility.Visible;
                polygon.Visibility = Visibility.Collapsed;
            }
            // The extra null check on SvgPathData keeps this branch from overriding the Path
            // chosen above.
            if (svgLink.SvgPolygonPoints != null && svgLink.SvgPathData == null)
            {
                path.Visibility = Visibility.Collapsed;
                polygon.Visibility = Visibility.Visible;
            }
        }

        #endregion
    }
}
