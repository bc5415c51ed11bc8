/*
 * Declares a card user control whose whole public surface is dependency properties, so XAML can
 * bind values into it and read them back. The properties are a category string, a type string, an
 * icon template, an SVG path string, a click command and a data object. The constructor only
 * builds the markup. Each wrapper property stores its value in the dependency property system, and
 * each getter casts the stored value back to the declared type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// CardWidget.xaml 的交互逻辑
    /// </summary>
    public partial class CardWidget : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public CardWidget()
        {
            // Builds the XAML-generated element tree. It must run before any named element of the
            // card is used.
            InitializeComponent();
        }
        /// <summary>
        /// 分类
        /// </summary>
        public string Classify
        {
            // No default value is given in the metadata, so an unset Classify reads as null.
            get { return (string)GetValue(ClassifyProperty); }
            set { SetValue(ClassifyProperty, value); }
        }
        /// <summary>
        /// 分类依赖属性
        /// </summary>
        public static readonly DependencyProperty ClassifyProperty =
        DependencyProperty.Register("Classify", typeof(string), typeof(CardWidget), new PropertyMetadata(ClassifyChanged));
        /// <summary>
        /// WPF calls this after each change of Classify, with the old and new values in e.
        /// </summary>
        private static void ClassifyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// 微件类型
        /// </summary>
        public string Type
        {
            get { return (string)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }
        /// <summary>
        /// 微件类型依赖属性
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
        DependencyProperty.Register("Type", typeof(string), typeof(CardWidget));

        /// <summary>
        /// 微件图标
        /// </summary>
        public DataTemplate Icon
        {
            // Holds a DataTemplate, so the icon's visuals are created from the template wherever
            // it is applied, not shared as a single element.
            get { return (DataTemplate)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// 微件图标依赖属性
        /// </summary>
        public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(DataTemplate), typeof(CardWidget), new PropertyMetadata(IconChanged));
        private static void IconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Holds an opaque string. Nothing in this class parses or loads it.
        /// </summary>
        public string SvgPath
        {
            get { return (string)GetValue(SvgPathProperty); }
            set { SetValue(SvgPathProperty, value); }
        }

        /// <summary>
        /// Registered with a change callback and no default value, so the value starts as null.
        /// </summary>
        public static readonly DependencyProperty SvgPathProperty =
            DependencyProperty.Register("SvgPath", typeof(string), typeof(CardWidget), new PropertyMetadata(SvgPathChanged));

        private static void SvgPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 点击命令
        /// </summary>
        public ICommand ClickCommand
        {
            // Only stores the command. Nothing in this class executes it.
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// 点击命令
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(CardWidget));
        /// <summary>
        /// 微件ViewModel
        /// </summary>
        public object Data
        {
            // Typed as object, so any data object can be bound here, and the cast never fails.
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// 微件ViewModel依赖属性
        /// </summary>
        public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(object), typeof(CardWidget),new PropertyMetadata());
    }
}
