/*
 * A TextBox subclass that holds a placeholder text and its vertical alignment as dependency
 * properties. It loads its style from a resource dictionary that is merged into the application
 * the first time the type is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class WatermarkTextBox: TextBox
    {

        /// <summary>
        /// Runs once, the first time the type is touched, and needs Application.Current. The
        /// dictionary is merged before the default style key is pointed at this type, so a style
        /// keyed by the type can be found in the application resources.
        /// </summary>
        static WatermarkTextBox()
        {
            ResourceDictionary dic = new ResourceDictionary();
            dic.Source = new Uri("/RelationshipDepict;component/Miverio.IA.Client.Controls/WatermarkTextBox/WatermarkTextBoxStyle.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(dic);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }

        #region 属性设置
        

        /// <summary>
        /// Until MarkText is set, it holds the registered default string; setting it per instance
        /// replaces that default.
        /// </summary>
        public static readonly DependencyProperty MarkTextProperty = DependencyProperty.Register(
            "MarkText", typeof(string), typeof(WatermarkTextBox), new PropertyMetadata("请输入"));

        /// <summary>
        /// MarkText
        /// </summary>
        public string MarkText
        {
            get { return (string)GetValue(MarkTextProperty); }
            set { SetValue(MarkTextProperty, value); }
        }

        /// <summary>
        /// Defaults to Center.
        /// </summary>
        public static readonly DependencyProperty MarkTextVerticalAlignmentProperty =
          DependencyProperty.Register("MarkTextVerticalAlignment", typeof(VerticalAlignment), typeof(WatermarkTextBox), new PropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        /// MarkText的垂直对齐方式
        /// </summary>
        public VerticalAlignment MarkTextVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(MarkTextVerticalAlignmentProperty); }
            set { SetValue(MarkTextVerticalAlignmentProperty, value); }
        }

        #endregion


    }
}
