// Plain stand-in for WPF's PresentationFramework, copied beside the tests where WPF is absent (Mono
// on Linux); where WPF is present the real one is used. It holds the types that the program's and
// the other stand-ins' classes derive from or keep in fields, so that their assembly loads and the
// paths without a window run. No window opens and nothing draws: a window is only kept, and
// showing it returns at once. Enums carry no members: compiled code holds their values as numbers.
namespace System.Windows
{
    public class Application : global::System.Windows.Threading.DispatcherObject
    {
        /// <summary>No application object runs here.</summary>
        public static Application Current { get; private set; }

        public Window MainWindow { get; set; }
    }
    public class DataTemplate : FrameworkTemplate { }
    public class FrameworkContentElement : ContentElement { }
    public class FrameworkElement : UIElement
    {
        /// <summary>
        /// Width and Height start at 0 here, unlike WPF, where both start as NaN so that layout
        /// sizes the element.
        /// </summary>
        public virtual double Width { get; set; }

        public virtual double Height { get; set; }

        /// <summary>
        /// This is a plain value here: left unset it is null, whereas WPF passes an unset
        /// DataContext down from the parent element.
        /// </summary>
        public object DataContext { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Handlers are dropped, so Loaded never fires here; WPF raises it once the element is laid
        /// out for display.
        /// </summary>
        public event RoutedEventHandler Loaded { add { } remove { } }
    }
    public abstract class FrameworkTemplate : global::System.Windows.Threading.DispatcherObject { }
    public enum HorizontalAlignment { }
    public enum ResizeMode { }
    public class ResourceDictionary { }
    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs { }
    public class StartupEventArgs : global::System.EventArgs { }
    /// <summary>No screen here: the work area of a 1920 by 1080 screen less a 40-high task bar.</summary>
    public static class SystemParameters
    {
        public static Rect WorkArea => new Rect(0, 0, 1920, 1040);
    }
    public class Style : global::System.Windows.Threading.DispatcherObject { }
    public abstract class TriggerAction : DependencyObject { }
    public class VisualStateGroup : DependencyObject { }
    public class Window : global::System.Windows.Controls.ContentControl
    {
        /// <summary>No window opens here; closing raises Closed, as a window's closing does.</summary>
        public void Close() => Closed?.Invoke(this, global::System.EventArgs.Empty);

        public event global::System.EventHandler Closed;

        public SizeToContent SizeToContent { get; set; }

        public WindowState WindowState { get; set; }

        public Window Owner { get; set; }

        public bool Topmost { get; set; }

        /// <summary>No window opens here: showing returns at once, as a window closed unanswered.</summary>
        public bool? ShowDialog() => null;

        public void Show() { }
    }
    public enum WindowState { }
}

namespace System.Windows.Controls
{
    public class Border : Decorator { }
    public class Button : global::System.Windows.Controls.Primitives.ButtonBase { }
    public class Canvas : Panel { }
    public class CheckBox : global::System.Windows.Controls.Primitives.ToggleButton { }
    public class ComboBox : global::System.Windows.Controls.Primitives.Selector { }
    public class ContentControl : Control
    {
        public virtual object Content { get; set; }
    }
    public class ContextMenu : global::System.Windows.Controls.Primitives.MenuBase { }
    public class Control : global::System.Windows.FrameworkElement
    {
        /// <summary>
        /// This is null unless set; in WPF an unset Foreground comes from the parent or, at the
        /// root, from the system's text brush.
        /// </summary>
        public global::System.Windows.Media.Brush Foreground { get; set; }
    }
    public class ControlTemplate : global::System.Windows.FrameworkTemplate { }
    public class DataTemplateSelector { }
    public class Decorator : global::System.Windows.FrameworkElement { }
    public enum Dock { }
    public class DockPanel : Panel { }
    public class Grid : Panel { }
    public class GroupItem : ContentControl { }
    public class HeaderedItemsControl : ItemsControl { }
    public class Image : global::System.Windows.FrameworkElement { }
    public sealed class ItemCollection : global::System.Windows.Data.CollectionView { }
    public class ItemsControl : Control { }
    public class ListBox : global::System.Windows.Controls.Primitives.Selector { }
    public class MenuItem : HeaderedItemsControl { }
    public abstract class Panel : global::System.Windows.FrameworkElement { }
    public sealed class PasswordBox : Control { }
    public class ProgressBar : global::System.Windows.Controls.Primitives.RangeBase { }
    public class RadioButton : global::System.Windows.Controls.Primitives.ToggleButton { }
    public class ScrollViewer : ContentControl
    {
        /// <summary>
        /// Does nothing here; WPF moves the vertical offset to 0.
        /// </summary>
        public void ScrollToTop() { }
    }
    public class SelectionChangedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public enum SelectionMode { }
    public class StackPanel : Panel { }
    public class TextBlock : global::System.Windows.FrameworkElement { }
    public class TextBox : global::System.Windows.Controls.Primitives.TextBoxBase { }
    public class TreeView : ItemsControl { }
    public class TreeViewItem : HeaderedItemsControl { }
    public class UserControl : ContentControl { }
    public class Viewbox : Decorator { }
    public sealed class WebBrowser : global::System.Windows.Interop.ActiveXHost { }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : global::System.Windows.Controls.ContentControl { }
    public abstract class MenuBase : global::System.Windows.Controls.ItemsControl { }
    public class Popup : global::System.Windows.FrameworkElement { }
    public abstract class RangeBase : global::System.Windows.Controls.Control { }
    public abstract class Selector : global::System.Windows.Controls.ItemsControl { }
    public abstract class TextBoxBase : global::System.Windows.Controls.Control { }
    public class ToggleButton : ButtonBase { }
    public class UniformGrid : global::System.Windows.Controls.Panel { }
}

namespace System.Windows.Data
{
    public class Binding : BindingBase { }
    public abstract class BindingBase : global::System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// This always gives the binding itself; WPF gives a binding expression when the target is
        /// a dependency property of an element, and the binding itself otherwise.
        /// </summary>
        public override object ProvideValue(global::System.IServiceProvider serviceProvider) => this;
    }
    public class CollectionView : global::System.Windows.Threading.DispatcherObject { }
    public interface IMultiValueConverter
    {
        object Convert(object[] values, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture);
        object[] ConvertBack(object value, global::System.Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture);
    }

    public interface IValueConverter
    {
        object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture);
        object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Documents
{
    public abstract class Adorner : global::System.Windows.FrameworkElement { }
    public class AdornerLayer : global::System.Windows.FrameworkElement { }
    public class TextPointer : ContentPosition { }
    public class TextRange { }
}

namespace System.Windows.Interop
{
    public class ActiveXHost : HwndHost { }
    public abstract class HwndHost : global::System.Windows.FrameworkElement { }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows.Media.Animation
{
    public sealed class BeginStoryboard : global::System.Windows.TriggerAction { }
}

namespace System.Windows.Navigation
{
    public class NavigatingCancelEventArgs : global::System.ComponentModel.CancelEventArgs { }
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
}

namespace System.Windows.Shapes
{
    public sealed class Path : Shape { }
    public sealed class Polygon : Shape { }
    public sealed class Polyline : Shape { }
    public abstract class Shape : global::System.Windows.FrameworkElement { }
}
