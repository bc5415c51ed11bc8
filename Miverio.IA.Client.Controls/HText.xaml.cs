/*
 * Shows one string in an inner TextBox or TextBlock. For single-line text with trimming on, it
 * cuts the string to fit and adds an ellipsis, while a tooltip carries the full string. Brushes
 * and font sizes sit in static fields that GetResources fills lazily from application resources,
 * so every instance shares them after the first read. Setting Text pushes the value into both
 * inner controls and calls SetToolTip, which puts the measuring off on the dispatcher. Loading
 * applies the built-in style, the foreground, the red star and the choice of inner control.
 * Keyboard handling blocks cut and makes copy return the untrimmed text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// VText.xaml 的交互逻辑
    /// </summary>
    public partial class VText : UserControl
    {
        /// <summary>
        /// 字体颜色
        /// </summary>
        private static SolidColorBrush _defaultForeground = null;
        /// <summary>
        /// 深字体颜色
        /// </summary>
        private static SolidColorBrush _darkBrush = null;
        /// <summary>
        /// 浅字体颜色
        /// </summary>
        private static SolidColorBrush _lightBrush = null;
        /// <summary>
        /// 深红色字体颜色
        /// </summary>
        private static SolidColorBrush _titleBrush = null;
        /// <summary>
        /// 字体为红色
        /// </summary>
        private static SolidColorBrush _errorBrush = null;
        /// <summary>
        /// 16字体
        /// </summary>
        private static double _fontsize16 = 0;
        /// <summary>
        /// 14字体
        /// </summary>
        private static double _fontsize14 = 0;

        /// <summary>
        /// 13字体
        /// </summary>
        private static double _fontsize13 = 0;

        /// <summary>
        /// 12字体
        /// </summary>
        private static double _fontsize12 = 0;


        /// <summary>
        /// 是否有红色星号
        /// </summary>
        public static readonly DependencyProperty HasRedStarProperty =
            DependencyProperty.Register(
                "HasRedStar",
                typeof(bool),
                typeof(VText),
                new PropertyMetadata(false));

        /// <summary>
        /// 样式内置种类
        /// </summary>
        public static readonly DependencyProperty BuiltInStyleProperty =
            DependencyProperty.Register(
                "BuiltInStyle",
                typeof(BuiltInVTextStyleTypes),
                typeof(VText),
                new PropertyMetadata(BuiltInVTextStyleTypes.Text_Dark_14px));

        /// <summary>
        /// 控件文本
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(VText),
                new FrameworkPropertyMetadata(null, OnTextChang) { AffectsRender = true });

        /// <summary>
        /// 是否可以选择文本
        /// </summary>
        public static readonly DependencyProperty IsCanSelectedProperty =
            DependencyProperty.Register(
                "IsCanSelected",
                typeof(bool),
                typeof(VText),
                new FrameworkPropertyMetadata(false) { AffectsRender = true });

        /// <summary>
        ///  TextWrapping
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                "TextWrapping",
                typeof(TextWrapping),
                typeof(VText),
                new FrameworkPropertyMetadata(TextWrapping.NoWrap) { AffectsRender = true });

        /// <summary>
        ///  TextTrimming
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register(
                "TextTrimming",
                typeof(TextTrimming),
                typeof(VText),
                new FrameworkPropertyMetadata(TextTrimming.None) { AffectsRender = true });

        /// <summary>
        /// 获取关联资源
        /// </summary>
        public static void GetResources()
        {
            //设置深字体颜色
            if (_darkBrush == null)
            {
                // Each field is read only while it still holds null or 0, so the lookup happens
                // once for all instances. If a brush key is missing, the as cast leaves the field
                // null and the next call looks it up again.
                _darkBrush = Application.Current.Resources["Tortavio_Brush_Text_Default"] as SolidColorBrush;
            }
            //设置浅字体颜色
            if (_lightBrush == null)
            {
                _lightBrush = Application.Current.Resources["Tortavio_Brush_Title_Secondary"] as SolidColorBrush;
            }
            //设置 字体 深红色色颜色
            if (_titleBrush == null)
            {
                _titleBrush = Application.Current.Resources["Tortavio_Brush_Title_Primary"] as SolidColorBrush;
            }
            //字体为红色
            if (_errorBrush == null)
            {
                _errorBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
            }
            //设置 字体颜色
            if (_defaultForeground == null)
            {
                // Same key as _darkBrush, so the two colors match.
                _defaultForeground = Application.Current.Resources["Tortavio_Brush_Text_Default"] as SolidColorBrush;
            }

            //设置12号字体
            if (_fontsize12 == 0)
            {
                // The 12, 13 and 14 fields all read Tortavio_FontSize_Default, so those styles
                // share one size. Unboxing straight to double throws if the key is missing or
                // holds another type, and because GetResources runs in the constructor, that
                // exception leaves the constructor.
                _fontsize12 = (double)(Application.Current.Resources["Tortavio_FontSize_Default"]);
            }

            //设置13号字体
            if (_fontsize13 == 0)
            {
                _fontsize13 = (double)(Application.Current.Resources["Tortavio_FontSize_Default"]);
            }


            //设置14号字体
            if (_fontsize14 == 0)
            {
                _fontsize14 = (double)(Application.Current.Resources["Tortavio_FontSize_Default"]);
            }

            //设置16号字体
            if (_fontsize16 == 0)
            {
                // This size is used only by the Title_Big style.
                _fontsize16 = (double)(Application.Current.Resources["Tortavio_FontSize_16"]);
            }
        }

        /// <summary>
        /// 预期标题大小
        /// </summary>
        private Size _defaultSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

        /// <summary>
        /// 默认文本
        /// </summary>
        private string _defaultText = null;
        /// <summary>
        /// 显示字数
        /// </summary>
        private int _showWordsCount = 0;
        /// <summary>
        /// 排列区域
        /// </summary>
        private Rect _defaultRect = new Rect(0, 0, Double.PositiveInfinity, Double.PositiveInfinity);

        /// <summary>
        /// HText/>
        /// </summary>
        public VText()
        {
            this.InitializeComponent();

            // These local values outrank any style setters; values set on an instance in markup
            // are applied after the constructor and replace them.
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Left;

            //获取资源
            GetResources();

            // A preview event on this control reaches the handler before the inner TextBox handles
            // the key, which is what lets Ctrl+X and Ctrl+C be intercepted.
            this.PreviewKeyDown += VText_PreviewKeyDown;
        }


        /// <summary>
        /// 是否有红色星号
        /// </summary>
        public bool HasRedStar
        {
            get => (bool)this.GetValue(HasRedStarProperty);
            set => this.SetValue(HasRedStarProperty, value);
        }


        /// <summary>
        /// 样式内置种类
        /// </summary>
        public BuiltInVTextStyleTypes BuiltInStyle
        {
            get => (BuiltInVTextStyleTypes)this.GetValue(BuiltInStyleProperty);
            set => this.SetValue(BuiltInStyleProperty, value);
        }

        /// <summary>
        /// 控件文本
        /// </summary>
        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        /// <summary>
        /// Text属性改变时
        /// </summary>
        private static void OnTextChang(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both inner controls get the new value at once; SetToolTip then writes the same value
            // again from Text and schedules the trimming pass.
            VText tmp = d as VText;
            //设置界面文本内容
            tmp.CustomTextBox.Text = e.NewValue as string;
            tmp.CustomTextBlock.Text = e.NewValue as string;
            //设置文本提示
            tmp.SetToolTip();
        }

        /// <summary>
        /// 是否可以选择文本
        /// </summary>
        public bool IsCanSelected
        {
            get => (bool)this.GetValue(IsCanSelectedProperty);
            set => this.SetValue(IsCanSelectedProperty, value);
        }

        /// <summary>
        /// TextWrapping
        /// </summary>
        public TextWrapping TextWrapping
        {
            get => (TextWrapping)this.GetValue(TextWrappingProperty);
            set => this.SetValue(TextWrappingProperty, value);
        }
        /// <summary>
        /// TextTrimming
        /// </summary>
        public TextTrimming TextTrimming
        {
            get => (TextTrimming)this.GetValue(TextTrimmingProperty);
            set => this.SetValue(TextTrimmingProperty, value);
        }


        /// <summary>
        /// 控件初始化加载
        /// </summary>
        private void VText_Loaded(object sender, RoutedEventArgs e)
        {
            //设置内部 文字样式 和 显示信息
            ControlLoaded();
        }

        /// <summary>
        /// 文本框键盘预览事件
        /// </summary>
        private void VText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //屏蔽剪切功能
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.X)
            {
                // Modifiers must equal Control alone, so Ctrl+Shift+X is not blocked. Handling the
                // key stops the TextBox from cutting, so the shown text cannot be removed this
                // way.
                e.Handled = true;
            }

            //复制时处理
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
            {
                string t = CustomTextBox.SelectedText;
                // Any '…' in the selection, including one that was in the original string, copies
                // the full Text instead. For example, selecting a trimmed 'Report for ma…' copies
                // the whole untrimmed string, while a selection with no ellipsis is copied as it
                // is.
                if (!t.Contains('…'))
                {
                    Clipboard.SetDataObject(t);
                }
                else
                {
                    Clipboard.SetDataObject(this.Text);
                }
                // Marking the key handled keeps the TextBox from running its own copy afterward
                // and overwriting what was just placed on the clipboard.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 设置内置样式
        /// </summary>

        private void SetBuiltInStyle()
        {
            //设置控件
            switch (BuiltInStyle)
            {
                //深色13号字体
                case BuiltInVTextStyleTypes.Text_Dark_13px:
                    // Text_Dark_13px sets a foreground only when the two shared brushes differ;
                    // otherwise it keeps whatever foreground is already in place.
                    this.FontSize = _fontsize13;
                    // Both compared brushes come from Tortavio_Brush_Text_Default, so their colors
                    // normally match and each case takes its else branch with the style's own
                    // brush. A null brush from a missing key throws here on Color.
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    break;

                //提醒模块正常字体
                case BuiltInVTextStyleTypes.Reminder_Normal:
                    this.FontSize = _fontsize12;
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        // Reminder_Normal and the light styles share _lightBrush and differ only
                        // in font size.
                        this.Foreground = _lightBrush;
                    }
                    break;

                //提醒模块错误字体
                case BuiltInVTextStyleTypes.Reminder_Red:
                    this.FontSize = _fontsize12;
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        // Reminder_Red is the only style that uses the validation brush.
                        this.Foreground = _errorBrush;
                    }
                    break;

                //浅色字体
                case BuiltInVTextStyleTypes.Text_Light_13px:
                    this.FontSize = _fontsize13;
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        this.Foreground = _lightBrush;
                    }
                    break;

                //浅色字体
                case BuiltInVTextStyleTypes.Text_Light_14px:
                    this.FontSize = _fontsize14;
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        this.Foreground = _lightBrush;
                    }
                    break;
                //引导字样
                case BuiltInVTextStyleTypes.Guide_Word:
                    this.FontSize = _fontsize12;
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        // Guide_Word looks up its gray brush on every call instead of caching it
                        // in a static field; a missing key gives null through the as cast.
                        this.Foreground = Application.Current.Resources["Tortavio_Brush_Gray"] as SolidColorBrush;
                    }
                    break;

                //标题字体大
                case BuiltInVTextStyleTypes.Title_Big:
                    this.FontSize = _fontsize16;
                    // Only the three title cases set FontWeight; the other cases leave the current
                    // weight in place.
                    this.FontWeight = FontWeights.Bold;
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        this.Foreground = _titleBrush;
                    }
                    break;

                //标题字体中 深颜色背景
                case BuiltInVTextStyleTypes.Title_Small_Dark:
                    this.FontSize = _fontsize14;
                    this.FontWeight = FontWeights.Bold;

                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        this.Foreground = _titleBrush;
                    }
                    break;
                //标题字体中   亮颜色背景   
                case BuiltInVTextStyleTypes.Title_Small_Light:
                    this.FontSize = _fontsize14;
                    this.FontWeight = FontWeights.Bold;

                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        this.Foreground = _lightBrush;
                    }
                    break;
                // Text_Dark_14px, the registered default of BuiltInStyle, has no case of its own
                // and lands here, as does any other value that is not listed.
                default:
                    this.FontSize = _fontsize14;
                    if (_defaultForeground.Color != _darkBrush.Color)
                    {
                        this.Foreground = _defaultForeground;
                    }
                    else
                    {
                        this.Foreground = _darkBrush;
                    }
                    break;
            }
        }

        /// <summary>
        /// 设置文本提示内容
        /// </summary>
        private void SetToolTip(bool isSizeChangeSmall = false)
        {
            //设置界面显示文本 和 提示文本
            string currentText = Text;
            // Both inner controls show the full text right away, so something is visible before
            // the deferred trimming pass runs.
            CustomTextBox.Text = currentText;
            CustomTextBlock.Text = currentText;

            //委派到UI线程以低优先级执行
            CustomTextBox.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    //如果默认文本 为空 和 当前文本(CustomTextBox.Text)为空 时 
                    if (String.IsNullOrEmpty(_defaultText) && String.IsNullOrWhiteSpace(CustomTextBox.Text))
                    {      
                        // The deferred work runs at Background priority, after pending layout, so
                        // the ActualWidth values read below reflect the current arrangement. It
                        // stops early when no text has been recorded yet and the box holds only
                        // whitespace.
                        return;
                    }

                    if (currentText == null)
                    {
                        currentText = String.Empty;
                    }


                    if (String.IsNullOrEmpty(_defaultText))
                    {
                        // _defaultText is taken from the first non-empty text the pass sees and is
                        // never reset here, so later Text values do not replace it.
                        _defaultText = CustomTextBox.Text;
                    }


                    if (currentText == null)
                    {
                        currentText = string.Empty;
                    }

                    //用默认文本和默认文本的长度
                    if (TextTrimming == TextTrimming.None)
                    {
                        // With no trimming, the pass only stores the recorded length and leaves
                        // the text as written.
                        _showWordsCount = _defaultText.Length;
                        return;
                    }

                    // Trimming applies only to single-line text, and any wrapping mode ends here
                    // with the full text shown. Every TextTrimming value other than None is
                    // treated the same way by the loop below.
                    if (TextWrapping != TextWrapping.NoWrap)
                    {
                        return;
                    }

                    //设置字体文本
                    tbl_text.Text = currentText;
                    //预测量子UI
                    tbl_text.Measure(_defaultSize);
                    //排列子UI
                    tbl_text.Arrange(_defaultRect);

                    //取得根据内置文本块设置的ActuaWidth
                    double maxWidth = tbl_text.ActualWidth;

                    // tbl_text was measured and arranged against infinite bounds, so maxWidth is
                    // the text's natural one-line width. The available width comes first from an
                    // explicit Width, then from a finite MaxWidth, and otherwise from the inner
                    // TextBox's current ActualWidth.
                    double width = Double.NaN;
                    //判断是否初始化时设置的宽度
                    if (double.IsNaN(Width))
                    {
                        //判断最大宽度是否为无限
                        if (Double.IsInfinity(this.MaxWidth))
                        {
                            // If this reads 0, the loop below keeps shrinking until the text is
                            // empty.
                            width = this.CustomTextBox.ActualWidth;
                        }
                        else
                        {
                            //外框宽度
                            width = this.MaxWidth;
                        }
                    }
                    else
                    {
                        width = Width;
                    }


                    //如果最大宽度大于设置的宽度 则加省略号
                    if (maxWidth > width)
                    {
                        int textLen = currentText.Length;
                        //获取的文本宽度大于 预期标题的宽度
                        while (textLen > 0 && tbl_text.ActualWidth > width)
                        {
                            // Each pass removes a share of characters in proportion to the
                            // overflow, and at least one. With 30 characters, a measured width of
                            // 300 and 200 available, the step is (int)((30/3.0)*100/300) = 3,
                            // which leaves 27 characters plus '…' before re-measuring. The minimum
                            // of one makes textLen reach 0, so the loop always ends.
                            textLen = textLen - Math.Max(1, (int)((textLen / 3.0) * (tbl_text.ActualWidth - width) / tbl_text.ActualWidth));

                            if (textLen <= 0)
                            {
                                // At zero characters the text is cleared completely instead of
                                // leaving a lone '…'.
                                tbl_text.Text = string.Empty;
                            }
                            else
                            {
                                tbl_text.Text = currentText.Substring(0, textLen) + "…";
                            }
                            //预测量子UI
                            tbl_text.Measure(_defaultSize);
                            //排列子UI
                            tbl_text.Arrange(_defaultRect);
                        }
                        // Whatever fit last is shown in both inner controls, and the tooltip below
                        // shows the full string, wrapped, at _fontsize14 with a 10 by 4 margin.
                        string t = tbl_text.Text;
                        //给文本块设值 
                        CustomTextBox.Text = t;
                        CustomTextBlock.Text = t;
                        this.ToolTip = new ToolTip()
                        {
                            Content = new TextBlock()
                            {
                                Text = currentText,
                                FontSize = _fontsize14,
                                TextWrapping = TextWrapping.Wrap,
                                Margin = new Thickness(10, 4, 10, 4),
                            }
                        };
                    }
                    else
                    {
                        // Text that fits is restored in full, and any tooltip left from an earlier
                        // trimmed state is removed.
                        CustomTextBox.Text = currentText;
                        CustomTextBlock.Text = currentText;
                        this.ToolTip = null;
                    }
                }), DispatcherPriority.Background);
        }


        /// <summary>
        /// Only width changes trigger a new pass: both the old and new widths must be positive and
        /// differ by more than 10. So 200 to 195 is ignored, while 200 to 180 reruns SetToolTip.
        /// </summary>
        private void VText_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //宽度变化绝对值
            double widthAbsolut = Math.Abs(e.PreviousSize.Width - e.NewSize.Width);

            if (e.PreviousSize.Width > 0)
            {
                if (e.NewSize.Width > 0)
                {
                    //宽度变化绝对值大于10情况下
                    if (widthAbsolut > 10)
                    {
                        bool smallOrBig = false;

                        // The flag passed on is true only when the width went down.
                        if (e.PreviousSize.Width - e.NewSize.Width > 0)
                        {
                            smallOrBig = true;
                        }

                        SetToolTip(smallOrBig);
                    }
                }
            }
        }

        /// <summary>
        /// 控件加载
        /// </summary>
        private void ControlLoaded()
        {
            // 字体颜色为黑色时，设置为默认字体颜色，否则保留输入颜色
            SolidColorBrush customForeground = null;
            // The comparison is by color, so any black SolidColorBrush counts as unset and is
            // replaced with the shared default brush.
            if (((SolidColorBrush)this.Foreground).Color == new SolidColorBrush(Colors.Black).Color)
            {
                //设置字体颜色
                this.Foreground = _defaultForeground;
            }
            else
            {
                // The cast requires a SolidColorBrush foreground. The color is kept for this
                // VText only.
                customForeground = (SolidColorBrush)this.Foreground;
            }

            //根据设置得内置样式 设置字体大小 字样
            SetBuiltInStyle();
            // A custom color set on the instance survives: for example, a red foreground is
            // overwritten by the style's brush in SetBuiltInStyle and then restored here.
            if (customForeground != null)
            {
                this.Foreground = customForeground;
            }

            //设置字体提示
            SetToolTip();

            // HasRedStar, IsCanSelected and BuiltInStyle have no change callbacks, so their
            // effects are applied only here, each time the control loads.
            if (!HasRedStar)
            {
                StarTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                StarTextBlock.Visibility = Visibility.Visible;
            }

            // When IsCanSelected is false the TextBox is shown and the TextBlock is hidden; true
            // reverses the two.
            if (!IsCanSelected)
            {
                //显示可编辑文本框
                CustomTextBox.Visibility = Visibility.Visible;
                //隐藏不可编辑文本框
                CustomTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                CustomTextBox.Visibility = Visibility.Collapsed;
                CustomTextBlock.Visibility = Visibility.Visible;
            }
        }
    }
}
