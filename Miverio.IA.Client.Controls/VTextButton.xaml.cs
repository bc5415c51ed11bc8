/*
 * Button with CornerRadius, Text and BuiltInStyle dependency properties. It gives itself a default
 * height of 28 when it loads. CornerRadius defaults to 4 on every corner and BuiltInStyle to
 * ThemeBackground_WhiteForeground, while Text has no default and starts as null. The code-behind
 * reads none of these values; it only fills in the height.
 */
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// VTextButton.xaml 的交互逻辑
    /// </summary>
    public partial class VTextButton : Button
    {
        /// <summary>
        /// 对话框默认宽
        /// </summary>
        private const double _defaultWidth = 100;

        /// <summary>
        /// 对话框默认高
        /// </summary>
        private const double _defaultHeight = 28;

        // 定义依赖属性
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius", typeof(CornerRadius),
                typeof(VTextButton),
                new PropertyMetadata(new CornerRadius(4, 4, 4, 4)));

        // 定义依赖属性
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text", typeof(string),
                typeof(VTextButton));
    
        /// <summary>
        /// This default applies to every button that sets no BuiltInStyle of its own.
        /// </summary>
        public static readonly DependencyProperty BuiltInStyleProperty =
            DependencyProperty.Register(
                "BuiltInStyle",
                typeof(BuiltInButtonStyleTypes),
                typeof(VTextButton),
                new PropertyMetadata(BuiltInButtonStyleTypes.ThemeBackground_WhiteForeground));

        /// <summary>
        /// CustomButton/>
        /// </summary>
        public VTextButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Instances that do not set a radius get 4 on all four corners from the registered
        /// metadata.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)this.GetValue(CornerRadiusProperty);
            set => this.SetValue(CornerRadiusProperty, value);
        }
        
        /// <summary>
        /// Text was registered without metadata, so its value is null until something sets it.
        /// </summary>
        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        public BuiltInButtonStyleTypes BuiltInStyle
        {
            get => (BuiltInButtonStyleTypes)this.GetValue(BuiltInStyleProperty);
            set => this.SetValue(BuiltInStyleProperty, value);
        }


        /// <summary>
        /// Loaded fills in a height of 28 only when Height is still NaN, meaning unset; an explicit
        /// height is kept, and Width is not changed here.
        /// </summary>
        private void CustomButton_Loaded(object sender, RoutedEventArgs e)
        {

            //对话框高不存在则设置高默认值
            if (double.IsNaN(this.Height))
            {
                //设置对话框高为默认高
                this.Height = _defaultHeight;
            }

        }
    }
}
