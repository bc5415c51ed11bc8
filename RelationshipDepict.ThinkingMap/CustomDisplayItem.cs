/*
 * Holds the text style of one node property shown on a shape: weight, family, size, style,
 * underline, alignment and colours, each raising PropertyChanged when set. Colours are stored as
 * Color and read as new brushes, so each colour setter also raises the brush property.
 * GetDeepCopyData copies the item field by field.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 自定义显示项: one property of a node shown on the shape, with its own text style.
    /// </summary>
    public class CustomDisplayItem : ViewModelBase, ICopyModel
    {
        private bool _IsChecked;
        /// <summary>
        /// Weight and style are kept as their names, for example Normal, from ToString.
        /// </summary>
        private string _CustomFontWeight = FontWeights.Normal.ToString();
        /// <summary>
        /// No family is set by default, so the field starts null.
        /// </summary>
        private FontFamily _CustomFontFamily;
        private int _CustomFontSize = 12;
        private string _CustomFontStyle = FontStyles.Normal.ToString();
        private bool _CustomTextDecoration;
        private HorizontalAlignment _CustomTextHorizontalAlignment = HorizontalAlignment.Left;
        /// <summary>
        /// Defaults: transparent background, black text, size 12, left aligned, no underline.
        /// </summary>
        private Color _SetCustomBackground = Colors.Transparent;
        private Color _SetCustomForeground = Colors.Black;

        public string Key { get; set; }
        public string PropertyName { get; set; }
        public int Sort { get; set; }

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }

        public string CustomFontWeight
        {
            get { return _CustomFontWeight; }
            set { _CustomFontWeight = value; OnPropertyChanged("CustomFontWeight"); }
        }

        public FontFamily CustomFontFamily
        {
            get { return _CustomFontFamily; }
            set { _CustomFontFamily = value; OnPropertyChanged("CustomFontFamily"); }
        }

        public int CustomFontSize
        {
            get { return _CustomFontSize; }
            set { _CustomFontSize = value; OnPropertyChanged("CustomFontSize"); }
        }

        public string CustomFontStyle
        {
            get { return _CustomFontStyle; }
            set { _CustomFontStyle = value; OnPropertyChanged("CustomFontStyle"); }
        }

        public bool CustomTextDecoration
        {
            get { return _CustomTextDecoration; }
            set { _CustomTextDecoration = value; OnPropertyChanged("CustomTextDecoration"); }
        }

        public HorizontalAlignment CustomTextHorizontalAlignment
        {
            get { return _CustomTextHorizontalAlignment; }
            set { _CustomTextHorizontalAlignment = value; OnPropertyChanged("CustomTextHorizontalAlignment"); }
        }

        /// <summary>
        /// 背景色; CustomBackground is the brush the shape binds to.
        /// </summary>
        public Color SetCustomBackground
        {
            get { return _SetCustomBackground; }
            // Raising CustomBackground too makes bindings on the brush read a new one; without it
            // the shape would keep the old colour.
            set { _SetCustomBackground = value; OnPropertyChanged("SetCustomBackground"); OnPropertyChanged("CustomBackground"); }
        }

        public Color SetCustomForeground
        {
            get { return _SetCustomForeground; }
            set { _SetCustomForeground = value; OnPropertyChanged("SetCustomForeground"); OnPropertyChanged("CustomForeground"); }
        }

        /// <summary>
        /// Each read builds a new SolidColorBrush from the current colour.
        /// </summary>
        public Brush CustomBackground => new SolidColorBrush(SetCustomBackground);

        public Brush CustomForeground => new SolidColorBrush(SetCustomForeground);

        /// <summary>
        /// MemberwiseClone copies field by field: strings and colours are values or immutable, but
        /// the copy shares the same FontFamily object.
        /// </summary>
        public ICopyModel GetDeepCopyData()
        {
            return (CustomDisplayItem)MemberwiseClone();
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
        }
    }
}
