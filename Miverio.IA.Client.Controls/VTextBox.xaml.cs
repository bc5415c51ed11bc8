/*
 * Implements a validating text-entry control with three input layouts: a single free-text box, an
 * identity-card number split into boxes of 6, 8 and 4 characters, and a mobile number split into
 * boxes of 3, 4 and 4 digits. The Loaded handler picks the visible layout from TextRule and places
 * the reminder text from ReminderPosition. Each segment's TextChanged handler writes the combined
 * text back to Text and sets IsValidated. The IsValidated change callback then restyles the frame
 * border, reminder colour, floating error panel and delete button. The focus and delete-button
 * handlers read IsValidated, so styling always follows the latest validation result.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// VTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class VTextBox : UserControl
    {
        #region * 属性变更操作 *

        /// <summary>
        /// Defaults to NaN, which WPF treats as automatic sizing, so the input box sizes itself
        /// unless a width is given; TextBoxHeight below uses the same default.
        /// </summary>
        public static readonly DependencyProperty TextBoxWidthProperty =
            DependencyProperty.Register("TextBoxWidth", typeof(double), typeof(VTextBox),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty TextBoxHeightProperty =
          DependencyProperty.Register("TextBoxHeight", typeof(double), typeof(VTextBox),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// 输入框宽度
        /// </summary>
        public double TextBoxWidth
        {
            get { return (double)GetValue(TextBoxWidthProperty); }
            set { SetValue(TextBoxWidthProperty, value); }
        }

        /// <summary>
        /// 输入框高度
        /// </summary>
        public double TextBoxHeight
        {
            get { return (double)GetValue(TextBoxHeightProperty); }
            set { SetValue(TextBoxHeightProperty, value); }
        }


        /// <summary>
        /// Binds two-way by default, so a binding on Text needs no explicit Mode to receive the
        /// joined segment text written by the identity-card and mobile handlers.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(VTextBox),
            new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Default 0; InputText_TextChanged treats any value of 0 or less as no length limit, so
        /// the check only applies when the value is positive.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
         DependencyProperty.Register("MaxLength", typeof(int), typeof(VTextBox), new PropertyMetadata(0));

        /// <summary>
        /// Default value comes from the private constant _defaultGuideWord declared further down
        /// the class.
        /// </summary>
        public static readonly DependencyProperty GuideWordProperty =
            DependencyProperty.Register("GuideWord", typeof(string), typeof(VTextBox), new PropertyMetadata(_defaultGuideWord));

        /// <summary>
        /// Default null; Loaded copies any non-null value into _oringalReminder so the plain-text
        /// handler can restore it after showing the over-limit message.
        /// </summary>
        public static readonly DependencyProperty ReminderProperty =
            DependencyProperty.Register("Reminder", typeof(string), typeof(VTextBox), new PropertyMetadata(null));

        /// <summary>
        /// Read in Loaded, which sets the reminder's dock and visibility once, and in the
        /// IsValidated callback, which shows or hides the floating error panel only when the
        /// position is Suspension.
        /// </summary>
        public static readonly DependencyProperty ReminderPositionProperty =
            DependencyProperty.Register("ReminderPosition", typeof(ReminderPositionTypes), typeof(VTextBox), new PropertyMetadata(ReminderPositionTypes.Collapsed));

        /// <summary>
        /// Chooses both the visible input layout (set in Loaded) and the validation rule; there is
        /// no change callback, so the layout is only applied when the control loads.
        /// </summary>
        public static readonly DependencyProperty TextRuleProperty =
            DependencyProperty.Register("TextRule", typeof(TextRuleTypes), typeof(VTextBox), new PropertyMetadata(TextRuleTypes.None));

        /// <summary>
        /// Starts true and binds two-way by default, so a bound view model receives every
        /// validation result; IsValidatedChangedCallback runs only when the value actually changes,
        /// so setting true while already true does no restyling.
        /// </summary>
        public static readonly DependencyProperty IsValidatedProperty =
            DependencyProperty.Register("IsValidated", typeof(bool), typeof(VTextBox), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsValidatedChangedCallback));

        /// <summary>
        /// When true, NecessaryValidated marks the control invalid while Text is null, empty or
        /// whitespace.
        /// </summary>
        public static readonly DependencyProperty IsNecessaryProperty =
            DependencyProperty.Register("IsNecessary", typeof(bool), typeof(VTextBox), new PropertyMetadata(false));

        /// <summary>
        /// Static callback, so parts are looked up by name with FindName instead of through the
        /// generated fields. The false branch paints the border and reminder with the validation
        /// brush. The true branch resets the reminder to gray, then styles border and delete button
        /// by whether any box of the active layout has focus.
        /// </summary>
        private static void IsValidatedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VTextBox vTextBox = d as VTextBox;
            Border bdr_Container = vTextBox.FindName("FrameBorder") as Border;
            Button btn_Delete = vTextBox.FindName("DeleteButton") as Button;
            VText lbl_Reminder = vTextBox.FindName("ReminderText") as VText;
            StackPanel stp_ReminderError = vTextBox.FindName("ReminderErrorText") as StackPanel;

            // NewValue is a boxed bool, whose ToString gives "True" or "False"; lower-casing makes
            // the comparison match "false" exactly.
            if (e.NewValue.ToString().ToLower() == "false")
            {
                // Brushes come from application resources; the as cast yields null if the key is
                // missing or is not a SolidColorBrush.
                bdr_Container.BorderBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
                lbl_Reminder.Foreground = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
                // The floating error panel is only used for the Suspension position; AfterText and
                // UnderText show the inline ReminderText instead.
                if (vTextBox.ReminderPosition == ReminderPositionTypes.Suspension)
                {
                    stp_ReminderError.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // The border is not reset here; each rule branch below picks it based on focus.
                lbl_Reminder.Foreground = Application.Current.Resources["Tortavio_Brush_Gray"] as SolidColorBrush;
                if (vTextBox.ReminderPosition == ReminderPositionTypes.Suspension)
                {
                    stp_ReminderError.Visibility = Visibility.Collapsed;
                }

                // Identity-card and mobile layouts have three boxes each, so focus is counted if
                // any one of them is focused; other rules use the single InputText box.
                switch (vTextBox.TextRule)
                {
                    case TextRuleTypes.IdentityCardNumber:
                        TextBox txt_Input1 = vTextBox.FindName("IdentityCard_Text") as TextBox;
                        TextBox txt_Input12 = vTextBox.FindName("IdentityCard_Text2") as TextBox;
                        TextBox txt_Input13 = vTextBox.FindName("IdentityCard_Text3") as TextBox;
                        // Focused and now valid: highlight the border with the secondary brush and
                        // recolour the delete button, leaving its visibility as it is.
                        if (txt_Input1.IsFocused || txt_Input12.IsFocused || txt_Input13.IsFocused)
                        {
                            bdr_Container.BorderBrush = Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush;
                            btn_Delete.Foreground = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
                        }
                        else
                        {
                            // Unfocused and valid: neutral border and the delete button collapsed,
                            // matching what SetDeleteButtonVisibility does for an unfocused valid
                            // box.
                            bdr_Container.BorderBrush = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
                            btn_Delete.Visibility = Visibility.Collapsed;
                        }
                        break;
                    case TextRuleTypes.MobileNumber:
                        TextBox txt_Input2 = vTextBox.FindName("Mobile_Text") as TextBox;
                        TextBox txt_Input22 = vTextBox.FindName("Mobile_Text2") as TextBox;
                        TextBox txt_Input23 = vTextBox.FindName("Mobile_Text3") as TextBox;
                        if (txt_Input2.IsFocused || txt_Input22.IsFocused || txt_Input23.IsFocused)
                        {
                            bdr_Container.BorderBrush = Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush;
                            btn_Delete.Foreground = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
                        }
                        else
                        {
                            bdr_Container.BorderBrush = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
                            btn_Delete.Visibility = Visibility.Collapsed;
                        }
                        break;
                    // None, Digital and Letter all share the single InputText box.
                    default:
                        TextBox txt_Input = vTextBox.FindName("InputText") as TextBox;
                        if (txt_Input.IsFocused)
                        {
                            bdr_Container.BorderBrush = Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush;
                            btn_Delete.Foreground = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
                        }
                        else
                        {
                            bdr_Container.BorderBrush = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
                            btn_Delete.Visibility = Visibility.Collapsed;
                        }
                        break;
                }


            }
        }

        /// <summary>
        /// 输入框文本
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 输入框最大长度（大于等于1）
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// 默认输入框引导词
        /// </summary>
        private const string _defaultGuideWord = "请输入";

        /// <summary>
        /// 输入框引导词
        /// </summary>
        public string GuideWord
        {
            get { return (string)GetValue(GuideWordProperty); }
            set { SetValue(GuideWordProperty, value); }
        }

        /// <summary>
        /// 输入框验证提示
        /// </summary>
        public string Reminder
        {
            get { return (string)GetValue(ReminderProperty); }
            set { SetValue(ReminderProperty, value); }
        }

        /// <summary>
        /// 提示框位置
        /// </summary>
        public ReminderPositionTypes ReminderPosition
        {
            get { return (ReminderPositionTypes)GetValue(ReminderPositionProperty); }
            set { SetValue(ReminderPositionProperty, value); }
        }

        /// <summary>
        /// 输入类型规则
        /// </summary>
        public TextRuleTypes TextRule
        {
            get { return (TextRuleTypes)GetValue(TextRuleProperty); }
            set { SetValue(TextRuleProperty, value); }
        }

        /// <summary>
        /// 是否通过验证或是必填并且不为空
        /// </summary>
        public bool IsValidated
        {
            get { return (bool)GetValue(IsValidatedProperty); }
            set { SetValue(IsValidatedProperty, value); }
        }

        /// <summary>
        /// 是否为必填项
        /// </summary>
        public bool IsNecessary
        {
            get { return (bool)GetValue(IsNecessaryProperty); }
            set { SetValue(IsNecessaryProperty, value); }
        }

        #endregion

        #region * 初始事件 *

        /// <summary>
        /// 初始验证提示
        /// </summary>
        private string _oringalReminder; //初始值

        /// <summary>
        /// 初始化
        /// </summary>
        public VTextBox()
        {
            // InitializeComponent must run first, because the handlers below are attached to the
            // named parts it creates.
            InitializeComponent();
            InputText.GotFocus += InputText_GotFocus;
            InputText.LostFocus += InputText_LostFocus;
            InputText.TextChanged += InputText_TextChanged;
            // The three identity-card boxes share one set of focus and text handlers, so
            // validation and focus advance always see all three segments together.
            IdentityCard_Text.GotFocus += IdentityCard_Text_GotFocus;
            IdentityCard_Text.LostFocus += IdentityCard_Text_LostFocus;
            IdentityCard_Text.TextChanged += IdentityCard_Text_TextChanged;
            IdentityCard_Text2.GotFocus += IdentityCard_Text_GotFocus;
            IdentityCard_Text2.LostFocus += IdentityCard_Text_LostFocus;
            IdentityCard_Text2.TextChanged += IdentityCard_Text_TextChanged;
            // Backspace focus return is hooked only on the second and third boxes; the first box
            // has no earlier box to return to.
            IdentityCard_Text2.PreviewKeyDown += IdentityCard_Text_PreviewKeyDown;
            IdentityCard_Text3.GotFocus += IdentityCard_Text_GotFocus;
            IdentityCard_Text3.LostFocus += IdentityCard_Text_LostFocus;
            IdentityCard_Text3.TextChanged += IdentityCard_Text_TextChanged;
            IdentityCard_Text3.PreviewKeyDown += IdentityCard_Text_PreviewKeyDown;
            Mobile_Text.GotFocus += Mobile_Text_GotFocus;
            Mobile_Text.LostFocus += Mobile_Text_LostFocus;
            Mobile_Text.TextChanged += Mobile_Text_TextChanged;
            Mobile_Text2.GotFocus += Mobile_Text_GotFocus;
            Mobile_Text2.LostFocus += Mobile_Text_LostFocus;
            Mobile_Text2.TextChanged += Mobile_Text_TextChanged;
            Mobile_Text2.PreviewKeyDown += Mobile_Text_PreviewKeyDown;
            Mobile_Text3.GotFocus += Mobile_Text_GotFocus;
            Mobile_Text3.LostFocus += Mobile_Text_LostFocus;
            Mobile_Text3.TextChanged += Mobile_Text_TextChanged;
            Mobile_Text3.PreviewKeyDown += Mobile_Text_PreviewKeyDown;
            // Clicking the guide word moves focus into the first box of the active layout.
            GuideWordTextBlock.MouseLeftButtonUp += GuideWords_MouseLeftButtonUp;
            // Preview mouse-down clears the input in the tunnelling phase of the click.
            DeleteButton.PreviewMouseLeftButtonDown += DeleteButton_PreviewMouseLeftButtonDown;
            // Layout and the original reminder are set up on Loaded, when the values set in XAML
            // or by bindings are in place.
            Loaded += VTextBox_Loaded;
        }

        #endregion

        #region * 自定义事件及方法 *

        /// <summary>
        /// 文本控件加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // AfterText docks the reminder to the right with a 5-unit left gap; UnderText docks it
            // below with a 2-unit top gap. Suspension and any other value collapse it; Suspension
            // errors use the ReminderErrorText panel instead.
            switch (ReminderPosition)
            {
                case ReminderPositionTypes.AfterText:
                    ReminderText.Visibility = Visibility.Visible;
                    DockPanel.SetDock(ReminderText, Dock.Right);
                    ReminderText.Margin = new Thickness(5, 0, 0, 0);
                    break;
                case ReminderPositionTypes.UnderText:
                    ReminderText.Visibility = Visibility.Visible;
                    DockPanel.SetDock(ReminderText, Dock.Bottom);
                    ReminderText.Margin = new Thickness(0, 2, 0, 0);
                    break;
                case ReminderPositionTypes.Suspension:
                    ReminderText.Visibility = Visibility.Collapsed;
                    break;
                default:
                    ReminderText.Visibility = Visibility.Collapsed;
                    break;
            }

            // The saved reminder is what InputText_TextChanged restores on each edit; if Reminder
            // is null here, the field stays null and a restore clears any message.
            if (Reminder != null)
            {
                _oringalReminder = Reminder.ToString();
            }

            // Exactly one of the three editors is made visible. None, Digital and Letter differ
            // only in how InputText_TextChanged validates the text.
            switch (TextRule)
            {
                case TextRuleTypes.None:
                    InputText.Visibility = Visibility.Visible;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.Digital:
                    InputText.Visibility = Visibility.Visible;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.Letter:
                    InputText.Visibility = Visibility.Visible;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.IdentityCardNumber:
                    InputText.Visibility = Visibility.Collapsed;
                    IdentityCardPanel.Visibility = Visibility.Visible;
                    MobilePanel.Visibility = Visibility.Collapsed;
                    break;
                case TextRuleTypes.MobileNumber:
                    InputText.Visibility = Visibility.Collapsed;
                    IdentityCardPanel.Visibility = Visibility.Collapsed;
                    MobilePanel.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 身份证号退格时焦点回退
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Backspace is handled; all other keys pass through untouched.
            if (e.Key != Key.Back)
            {
                return;
            }
            // The two checks are independent: if the third and second boxes are both empty, focus
            // moves to the second and then on to the first box in the same key press.
            if (IdentityCard_Text3.Text.Length == 0)
            {
                IdentityCard_Text2.Focus();
            }
            if (IdentityCard_Text2.Text.Length == 0)
            {
                IdentityCard_Text.Focus();
            }
        }

        /// <summary>
        /// 移动号码退格时焦点回退
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Back)
            {
                return;
            }
            // Same backward focus rule as the identity-card boxes: an empty third box returns to
            // the second, and an empty second box returns to the first.
            if (Mobile_Text3.Text.Length == 0)
            {
                Mobile_Text2.Focus();
            }
            if (Mobile_Text2.Text.Length == 0)
            {
                Mobile_Text.Focus();
            }
        }

        /// <summary>
        /// 删除按钮清空输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing a segment raises its TextChanged, so the joined Text, validation and
            // delete-button state are recomputed by those handlers; focus then goes to the first
            // box of the layout.
            switch (this.TextRule)
            {
                case TextRuleTypes.IdentityCardNumber:
                    IdentityCard_Text.Text = string.Empty;
                    IdentityCard_Text2.Text = string.Empty;
                    IdentityCard_Text3.Text = string.Empty;
                    IdentityCard_Text.Focus();
                    break;
                case TextRuleTypes.MobileNumber:
                    Mobile_Text.Text = string.Empty;
                    Mobile_Text2.Text = string.Empty;
                    Mobile_Text3.Text = string.Empty;
                    Mobile_Text.Focus();
                    break;
                default:
                    InputText.Text = string.Empty;
                    InputText.Focus();
                    break;
            }
        }

        /// <summary>
        /// 输入框获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputText_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focused border: secondary brush when valid, validation brush when invalid, so an
            // error stays visible while editing.
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
            }
            // Re-evaluated on focus because SetDeleteButtonVisibility hides the button for a valid
            // box that has no focus.
            SetDeleteButtonVisibility();
        }

        /// <summary>
        /// 输入框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unfocused border falls back to the neutral gray only when valid.
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
            // Runs the required-field check on leaving, so an untouched required box becomes
            // invalid without any typing; the result is not used here.
            NecessaryValidated();
        }

        /// <summary>
        /// 输入框内容变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Before validating, Reminder is restored to the value saved at load, so the
            // over-limit message only remains while the text is too long. The checks then run in
            // order: required, empty-but-optional, TextRule, then MaxLength. Each failing or
            // finishing step returns early.
            SetDeleteButtonVisibility(); //设置删除按钮可见性
            //验证
            Reminder = _oringalReminder; //还原
            // This reads the Text property rather than InputText.Text; NecessaryValidated sets
            // IsValidated to false itself when it fails.
            if (!NecessaryValidated()) //必填验证
            {
                return;
            }

            // Empty optional input is always valid, whatever the rule or length limit.
            if (string.IsNullOrWhiteSpace(this.Text) && !IsNecessary) //非必填验证
            {
                IsValidated = true;
                return;
            }

            if (this.TextRule != TextRuleTypes.None) //相关验证
            {
                switch (this.TextRule)
                {
                    case TextRuleTypes.Digital:
                        // Digital accepts whatever double.TryParse accepts: "3.5" and "42" pass,
                        // "abc" fails.
                        var number = 0.0;
                        if (!double.TryParse(this.Text, out number))
                        {
                            IsValidated = false;
                        }
                        else
                        {
                            IsValidated = true;
                        }
                        break;
                    case TextRuleTypes.Letter:
                        // Letter uses IsAllChar, so "Abc" passes and "ab1" or "ab c" fail.
                        IsValidated = IsAllChar(this.Text);
                        break;
                    default:
                        IsValidated = true;
                        break;
                }

                // A rule failure stops here so the length check below cannot overwrite it with
                // true.
                if (!IsValidated)
                {
                    return;
                }
            }

            // MaxLength of 0 or less skips the length check and leaves IsValidated as the rule set
            // it.
            if (this.MaxLength <= 0)
            {
                return; //不验证
            }

            // Example: MaxLength 5 and Text "abcdef" (length 6) gives invalid with the over-limit
            // reminder; "abcde" falls through to valid.
            if (this.Text.Length > this.MaxLength)
            {
                IsValidated = false;
                this.Reminder = "输入超过上限";
                return;
            }
            IsValidated = true;
        }

        /// <summary>
        /// 文字框获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing any segment hides the guide word; the border follows the same valid/invalid
            // brushes as the plain box.
            GuideWordTextBlock.Visibility = Visibility.Collapsed;
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
        }

        /// <summary>
        /// 文字框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
            // Marks an empty required identity-card field invalid as the user leaves it.
            NecessaryValidated();
        }

        /// <summary>
        /// 文字框内容变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentityCard_Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDeleteButtonVisibility(); //设置删除按钮可见性
            // 赋值为控件文本框内所有内容
            this.Text = IdentityCard_Text.Text + IdentityCard_Text2.Text + IdentityCard_Text3.Text;
            // Text has just been set to the three segments joined, so the required and empty
            // checks see the whole number.
            if (!NecessaryValidated()) //必填验证
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(this.Text) && !IsNecessary) //非必填验证
            {
                IsValidated = true;
                return;
            }
            var number = 0.0;
            // A segment is valid only at its exact length and only if double.TryParse accepts it;
            // number is a throwaway out target. Example: "110105" passes the first check, while
            // "11010" (5 characters) fails.
            var firstValid = IdentityCard_Text.Text.Length == 6 && double.TryParse(IdentityCard_Text.Text, out number);
            var secondValid = IdentityCard_Text2.Text.Length == 8 && double.TryParse(IdentityCard_Text2.Text, out number);
            var thirdValid = false;
            // The third segment must be 4 characters: the first 3 must parse and the last is
            // checked separately so it may be a letter.
            if (IdentityCard_Text3.Text.Length == 4 && double.TryParse(IdentityCard_Text3.Text.Substring(0, 3), out number))
            {
                // Lower-casing lets an upper-case X pass the 'x' test; example "123X" is valid,
                // "123Y" is not.
                char lastChar = IdentityCard_Text3.Text.ToLower().ToCharArray()[3];
                if (double.TryParse(lastChar.ToString(), out number) || lastChar == 'x')
                {
                    thirdValid = true;
                }
            }
            // All three segments must pass; the non-short-circuit & gives the same result as &&
            // for bools here.
            IsValidated = firstValid & secondValid & thirdValid;
            // Only the first change in the event is inspected. After typing, focus jumps forward
            // when a segment is full and the next is empty, e.g. the sixth digit in the first box
            // moves focus to the second box.
            if (e.Changes.First().AddedLength > 0) //自动光标切换
            {
                if (IdentityCard_Text.Text.Length == 6 && IdentityCard_Text2.Text.Length == 0)
                {
                    IdentityCard_Text2.Focus();
                    return;
                }
                if (IdentityCard_Text2.Text.Length == 8 && IdentityCard_Text3.Text.Length == 0)
                {
                    IdentityCard_Text3.Focus();
                    return;
                }
            }
            // After deleting, the same full-then-empty test sends focus back. Example: erasing the
            // only character in the second box leaves the first at 6 and the second at 0, so focus
            // returns to the first box.
            if (e.Changes.First().RemovedLength > 0) //自动光标切换
            {
                if (IdentityCard_Text.Text.Length == 6 && IdentityCard_Text2.Text.Length == 0)
                {
                    IdentityCard_Text.Focus();
                    return;
                }
                if (IdentityCard_Text2.Text.Length == 8 && IdentityCard_Text3.Text.Length == 0)
                {
                    IdentityCard_Text2.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// 移动号码全文获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same focus styling as the identity-card boxes, including hiding the guide word.
            GuideWordTextBlock.Visibility = Visibility.Collapsed;
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Secondary"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
        }

        /// <summary>
        /// 移动号码失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsValidated)
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Gray01"] as SolidColorBrush;
            }
            else
            {
                FrameBorder.BorderBrush = Application.Current.Resources["Tortavio_Brush_Validation"] as SolidColorBrush;
            }
            SetDeleteButtonVisibility();
            NecessaryValidated();
        }

        /// <summary>
        /// 移动号码内容变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mobile_Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDeleteButtonVisibility(); //设置删除按钮可见性
            // Joined text of the three boxes, e.g. "138" + "0013" + "8000" gives "13800138000".
            this.Text = Mobile_Text.Text + Mobile_Text2.Text + Mobile_Text3.Text;
            if (!NecessaryValidated()) //必填验证
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(this.Text) && !IsNecessary) //非必填验证
            {
                IsValidated = true;
                return;
            }

            var number = 0.0;
            // Each segment must have its exact length (3, 4, 4) and be accepted by
            // double.TryParse.
            var firstValid = Mobile_Text.Text.Length == 3 && double.TryParse(Mobile_Text.Text, out number);
            var secondValid = Mobile_Text2.Text.Length == 4 && double.TryParse(Mobile_Text2.Text, out number);
            var thirdValid = Mobile_Text3.Text.Length == 4 && double.TryParse(Mobile_Text3.Text, out number);
            // The first segment must also start with "1": "138" stays valid, "238" becomes
            // invalid.
            if (firstValid && Mobile_Text.Text.Substring(0, 1) != "1")
            {
                firstValid = false;
            }
            IsValidated = firstValid & secondValid & thirdValid;
            // Forward focus jump after typing: a full 3-character first box with an empty second
            // moves to the second; a full 4-character second box with an empty third moves to the
            // third.
            if (e.Changes.First().AddedLength > 0) //自动光标切换
            {
                if (Mobile_Text.Text.Length == 3 && Mobile_Text2.Text.Length == 0)
                {
                    Mobile_Text2.Focus();
                    return;
                }
                if (Mobile_Text2.Text.Length == 4 && Mobile_Text3.Text.Length == 0)
                {
                    Mobile_Text3.Focus();
                    return;
                }
            }
            // Backward focus after deleting, using the same length tests as the forward jump.
            if (e.Changes.First().RemovedLength > 0) //自动光标切换
            {
                if (Mobile_Text.Text.Length == 3 && Mobile_Text2.Text.Length == 0)
                {
                    Mobile_Text.Focus();
                    return;
                }
                if (Mobile_Text2.Text.Length == 4 && Mobile_Text3.Text.Length == 0)
                {
                    Mobile_Text2.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// 引导文字焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GuideWords_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Routes a click on the guide word to the first input box of the active layout.
            switch (this.TextRule)
            {
                case TextRuleTypes.IdentityCardNumber:
                    IdentityCard_Text.Focus();
                    break;
                case TextRuleTypes.MobileNumber:
                    Mobile_Text.Focus();
                    break;
                default:
                    InputText.Focus();
                    break;
            }
        }

        #region * 流程方法 *

        /// <summary>
        /// 设置删除按钮可见性
        /// </summary>
        private void SetDeleteButtonVisibility()
        {
            // Shows the delete button when there is text, always shows it while invalid, and hides
            // it when valid and no box of the layout is focused. The segmented layouts use Hidden,
            // which keeps the button's space; the single box uses Collapsed.
            switch (TextRule)
            {
                case TextRuleTypes.IdentityCardNumber:
                    if (!string.IsNullOrWhiteSpace(IdentityCard_Text.Text) || !string.IsNullOrWhiteSpace(IdentityCard_Text2.Text) || !string.IsNullOrWhiteSpace(IdentityCard_Text3.Text))
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Hidden rather than Collapsed, so the segmented layouts do not shift when
                        // the button disappears.
                        DeleteButton.Visibility = Visibility.Hidden;
                    }
                    // An invalid input keeps the button visible even when empty or unfocused, and
                    // returns before the focus check can hide it.
                    if (!IsValidated)
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                        return;
                    }
                    // Valid and unfocused: hide the button even if text is present.
                    if (!IdentityCard_Text.IsFocused && !IdentityCard_Text2.IsFocused && !IdentityCard_Text3.IsFocused)
                    {
                        DeleteButton.Visibility = Visibility.Hidden;
                    }
                    break;
                case TextRuleTypes.MobileNumber:
                    if (!string.IsNullOrWhiteSpace(Mobile_Text.Text) || !string.IsNullOrWhiteSpace(Mobile_Text2.Text) || !string.IsNullOrWhiteSpace(Mobile_Text3.Text))
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        DeleteButton.Visibility = Visibility.Hidden;
                    }
                    if (!IsValidated)
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                        return;
                    }
                    if (!Mobile_Text.IsFocused && !Mobile_Text2.IsFocused && !Mobile_Text3.IsFocused)
                    {
                        DeleteButton.Visibility = Visibility.Hidden;
                    }
                    break;
                default:
                    // Uses IsNullOrEmpty, unlike the segmented layouts, so whitespace-only text
                    // here still shows the button.
                    if (!string.IsNullOrEmpty(InputText.Text))
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Collapsed here, so the single box's layout reflows when the button goes
                        // away.
                        DeleteButton.Visibility = Visibility.Collapsed;
                    }
                    if (!IsValidated)
                    {
                        DeleteButton.Visibility = Visibility.Visible;
                        return;
                    }
                    if (!InputText.IsFocused)
                    {
                        DeleteButton.Visibility = Visibility.Collapsed;
                    }
                    break;
            }
        }

        /// <summary>
        /// 判断是否全为英文字符
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool IsAllChar(string text)
        {
            // Returns true only when every character is an ASCII letter; an empty string returns
            // true, though callers reach this only with non-blank text.
            foreach (var chr in text.ToCharArray())
            {
                // Plain range checks, so accented or non-Latin letters fail, e.g. "é" or a CJK
                // character.
                if (chr >= 'a' && chr <= 'z' || chr >= 'A' && chr <= 'Z')
                {
                    continue;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证前台是否为空（必填项用）
        /// </summary>
        /// <returns></returns>
        private bool NecessaryValidated()
        {
            // Only ever sets IsValidated to false and never back to true; callers set true
            // themselves. Returns false only when IsNecessary is set and Text is null, empty or
            // whitespace.
            var flag = true;
            if (IsNecessary)
            {
                // Covers null, empty and whitespace-only text alike, so "   " counts as missing
                // for a required field.
                if (string.IsNullOrWhiteSpace(Text) || string.IsNullOrEmpty(Text))
                {
                    IsValidated = false;
                    flag = false;
                }
            }
            return flag;
        }

        #endregion
        #endregion
    }
}
