using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图样式列表项: a theme or person style shown in the style panels.
    /// </summary>
    public class ThinkingMapStyleModel : ViewModelBase
    {
        private string _Name;
        private bool _IsSelected;

        public string Id { get; set; }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public DataEnum StyleType { get; set; }
        public bool IsSystemPreinstall { get; set; }
        public DateTime ApplyTime { get; set; }
        public DateTime ModifyTime { get; set; }
        public DateTime CreateTime { get; set; }
        public int Sort { get; set; }
        public byte[] Ico { get; set; }

        /// <summary>
        /// The first-level node styles of the theme, keyed by style name.
        /// </summary>
        public ObservableDictionary<string, object> Styles { get; set; } = new ObservableDictionary<string, object>();

        private bool _IsDefault;
        private bool _IsNameReadOnly = true;
        private ImageSource _Image;

        /// <summary>
        /// 是否默认样式
        /// </summary>
        public bool IsDefault
        {
            get { return _IsDefault; }
            set { _IsDefault = value; OnPropertyChanged("IsDefault"); }
        }

        public bool IsNameReadOnly
        {
            get { return _IsNameReadOnly; }
            set { _IsNameReadOnly = value; OnPropertyChanged("IsNameReadOnly"); }
        }

        /// <summary>
        /// The sample content the style is previewed on.
        /// </summary>
        public object ObjectSource { get; set; }

        /// <summary>
        /// 预览图
        /// </summary>
        public ImageSource Image
        {
            get { return _Image; }
            set { _Image = value; OnPropertyChanged("Image"); }
        }

        public void SetDefault(bool isDefault)
        {
            IsDefault = isDefault;
        }

        /// <summary>
        /// Draws the preview: a topic box filled and outlined with the style's appearance colours
        /// and a text bar in its font colour.
        /// </summary>
        public void CreateImage()
        {
            var appearance = Styles.ContainsKey("Appearance") ? Styles["Appearance"] as Appearance : null;
            var font = Styles.ContainsKey("Font") ? Styles["Font"] as Font : null;
            var fill = new SolidColorBrush(appearance?.IconBackground ?? Colors.White);
            var stroke = new Pen(new SolidColorBrush(appearance?.IconStroke ?? Colors.Black), appearance?.IconThickness ?? 1);
            var group = new DrawingGroup();
            group.Children.Add(new GeometryDrawing(fill, stroke, new RectangleGeometry(new Rect(0, 0, 80, 40), 6, 6)));
            group.Children.Add(new GeometryDrawing(new SolidColorBrush(font?.Foreground ?? Colors.Black), null, new RectangleGeometry(new Rect(20, 18, 40, 4))));
            var image = new DrawingImage(group);
            image.Freeze();
            Image = image;
        }

        public ICommand SetDefaultStyleCommand { get; set; }
        public ICommand DeleteStyleCommand { get; set; }
        public ICommand ModifyNameCommand { get; set; }
    }
}
