/*
 * A resizable window with no system frame that centers on screen and can be made transparent. It
 * takes its look from a resource dictionary that is merged into the application the first time the
 * type is used. It offers close and drag-move commands. When it loads, it places a
 * WatermarkAdorner over its content, or refreshes the one already there, so the shared
 * WatermarkAdorner.WatermarkText is drawn across the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// MetroWindow
    /// </summary>
    public class HToolWindow : Window
    {
        /// <summary>
        /// Runs once, the first time the type is touched, and needs Application.Current to exist.
        /// Merging the dictionary first is what lets the HToolWindowStyle lookup below find the
        /// style.
        /// </summary>
        static HToolWindow()
        {
            ResourceDictionary dic = new ResourceDictionary();
            dic.Source = new Uri("/RelationshipDepict;component/Miverio.IA.Client.Controls/Windows/HToolWindow.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(dic);
            Style style = Application.Current.TryFindResource("HToolWindowStyle") as Style;
            if (style != null)
            {
                // This overrides the style metadata for HToolWindow; the default style key is
                // overridden below as well.
                StyleProperty.OverrideMetadata(typeof(HToolWindow), new FrameworkPropertyMetadata(style));
            }
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HToolWindow), new FrameworkPropertyMetadata(typeof(HToolWindow)));
        }

        #region Field

        /// <summary>
        /// Backs CloseString. CloseString is a plain property, not a dependency property, so
        /// changing it sends no change notification to bindings.
        /// </summary>
        private string _closeString="关闭";


        #endregion

        public HToolWindow()
        {
            // WPF throws if AllowsTransparency is set to true while WindowStyle is not None, so
            // WindowStyle has to be set first.
            this.WindowStyle = WindowStyle.None;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            BorderThickness = new Thickness(1);
            Background = Brushes.White;
            ResizeMode = ResizeMode.CanResize;
            AllowsTransparency = true;
            // Both commands ignore their parameter.
            this.CloseCommand = new DelegateCommand(this.CloseWindow);
            this.MoveCommand = new DelegateCommand(this.Move);
            this.IsCanClose = true;

            Loaded += HToolWindow_Loaded;
        }

        /// <summary>
        /// Adds a watermark only when the content has none yet, so loading the window again does
        /// not stack adorners. If one exists, the layer is only refreshed. If the content has no
        /// adorner layer, nothing happens.
        /// </summary>
        private void HToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var panel = Content as UIElement;
            var layer = AdornerLayer.GetAdornerLayer(panel);
            if (layer != null)
            {
                var adorners = layer.GetAdorners(panel);
                if (adorners == null || !adorners.Any(T => T is WatermarkAdorner))
                {
                    layer.Add(new WatermarkAdorner(panel));
                }
                else
                    layer.Update();
            }
        }

        #region public property

        /// <summary>
        /// Starts as true from the constructor.
        /// </summary>
        public bool IsCanClose { get; set; }

        /// <summary>
        /// 窗体关闭内容
        /// </summary>
        public string CloseString
        {
            get { return _closeString; }
            set { _closeString = value; }
        }

        #endregion


        #region commands

        /// <summary>
        /// DragMove only works while the left mouse button is held down, so MoveCommand has to be
        /// raised from a mouse-down.
        /// </summary>
        private void Move(object obj)
        {
            DragMove();
        }

        private void CloseWindow(object obj)
        {
            Close();
        }

        public ICommand CloseCommand { get; set; }
        public ICommand MoveCommand { get; set; }

        #endregion
    }
}
