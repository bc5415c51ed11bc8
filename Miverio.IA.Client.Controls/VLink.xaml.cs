/*
 * A TextBlock that shows a hand cursor on hover and recolours its text with MouseOverBrush, then
 * restores a remembered default brush when the mouse leaves. The default starts as the
 * application's primary brush. On load it is replaced by the element's own foreground, unless that
 * foreground is opaque black. Command and CommandParameter are declared as dependency properties
 * for callers to set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 带下划线的可点击文本
    /// </summary>  
    public partial class VLink : TextBlock
    {
        /// <summary>
        /// Read once from application resources when the type is first used, so Application.Current
        /// must exist by then. It is null if the key is missing or holds a brush of another type.
        /// </summary>
        private static SolidColorBrush primaryBrush = Application.Current.Resources["Tortavio_Brush_Primary"] as SolidColorBrush;
        private SolidColorBrush _defaultForeground;

        public VLink()
        {
            InitializeComponent();
            _defaultForeground = primaryBrush;
        }

        /// <summary>
        /// 鼠标移入时背景色
        /// </summary>
        public SolidColorBrush MouseOverBrush
        {
            get { return (SolidColorBrush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(SolidColorBrush), typeof(VLink), new PropertyMetadata(Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush));

        #region Command

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(VLink));


        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(VLink));

        #endregion

        private void its_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The hover brush replaces the text colour itself; its default comes from the
            // Tortavio_Brush_Secondary resource.
            this.Foreground = this.MouseOverBrush;
            this.Cursor = Cursors.Hand;
        }

        private void its_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Foreground = _defaultForeground;
            this.Cursor = Cursors.Hand;
        }

        private void its_Loaded(object sender, RoutedEventArgs e)
        {
            // Opaque black is taken to mean no colour was chosen, so the primary brush is kept.
            // Any other colour, for example red set in markup, becomes the brush restored on mouse
            // leave.
            if ((this.Foreground as SolidColorBrush).Color == new SolidColorBrush(Colors.Black).Color)
            {
                this.Foreground = _defaultForeground;
                return;
            }
            _defaultForeground = this.Foreground as SolidColorBrush;
        }
    }
}
