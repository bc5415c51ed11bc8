/*
 * Exposes five image sources as dependency properties on a user control and loads its markup in
 * the constructor. No code here reads the images: no registration has a change callback, so set or
 * bound values are only stored for the markup to use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// HTitleImage.xaml 的交互逻辑
    /// </summary>
    public partial class HTitleImage : UserControl
    {
        /// <summary>
        /// The registered name must match the wrapper property's name, because XAML and bindings go
        /// through the dependency property rather than the CLR setter; the default is null.
        /// </summary>
        public static readonly DependencyProperty EllipseProperty = DependencyProperty.Register("Ellipse", typeof(ImageSource), typeof(HTitleImage), new PropertyMetadata(null));

        /// <summary>
        /// 标题背景图标
        /// </summary>
        public ImageSource Ellipse
        {
            get { return (ImageSource)GetValue(EllipseProperty); }
            set { SetValue(EllipseProperty, value); }
        }

        /// <summary>
        /// Registered like Ellipse, with a null default and no callback.
        /// </summary>
        public static readonly DependencyProperty EllipseRotateProperty = DependencyProperty.Register("EllipseRotate", typeof(ImageSource), typeof(HTitleImage), new PropertyMetadata(null));

        /// <summary>
        /// 标题旋转图标
        /// </summary>
        public ImageSource EllipseRotate
        {
            get { return (ImageSource)GetValue(EllipseRotateProperty); }
            set { SetValue(EllipseRotateProperty, value); }
        }

        /// <summary>
        /// Kept separate from EllipseRotate; nothing in this code switches between the two.
        /// </summary>
        public static readonly DependencyProperty EllipseRotateMouseEnterProperty = DependencyProperty.Register("EllipseRotateMouseEnter", typeof(ImageSource), typeof(HTitleImage), new PropertyMetadata(null));

        /// <summary>
        /// 标题旋转图标滑过
        /// </summary>
        public ImageSource EllipseRotateMouseEnter
        {
            get { return (ImageSource)GetValue(EllipseRotateMouseEnterProperty); }
            set { SetValue(EllipseRotateMouseEnterProperty, value); }
        }

        /// <summary>
        /// Metadata without an explicit default still yields null, since ImageSource is a reference
        /// type.
        /// </summary>
        public static readonly DependencyProperty EllipseBackgroundProperty = DependencyProperty.Register("EllipseBackground", typeof(ImageSource), typeof(HTitleImage), new PropertyMetadata());

        /// <summary>
        /// 旋转时背景外圈的图标
        /// </summary>
        public ImageSource EllipseBackground
        {
            get { return (ImageSource)GetValue(EllipseBackgroundProperty); }
            set { SetValue(EllipseBackgroundProperty, value); }
        }

        public static readonly DependencyProperty MiddleProperty = DependencyProperty.Register("Middle", typeof(ImageSource), typeof(HTitleImage), new PropertyMetadata(null));

        /// <summary>
        /// 中间图标
        /// </summary>
        public ImageSource Middle
        {
            get { return (ImageSource)GetValue(MiddleProperty); }
            set { SetValue(MiddleProperty, value); }
        }

        public HTitleImage()
        {
            // Loads the control's markup; named elements from it are usable only after this runs.
            InitializeComponent();
        }
    }
}
