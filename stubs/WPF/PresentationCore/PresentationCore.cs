// Plain stand-in for WPF's PresentationCore, copied beside the tests where WPF is absent (Mono on
// Linux); where WPF is present the real one is used. It holds the types that the program's and
// the other stand-ins' classes derive from or keep in fields, so that their assembly loads and the
// paths without a window run. Nothing here draws, handles input or opens a window. Enums carry no
// members: compiled code holds their values as numbers.
namespace System.Windows
{
    public class ContentElement : DependencyObject { }
    public enum DragDropEffects { }
    public sealed class DragEventArgs : RoutedEventArgs { }
    public struct FontStyle { }
    public struct FontWeight { }
    public class FreezableCollection<T> : global::System.Windows.Media.Animation.Animatable
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new FreezableCollection<T>();
    }
    public enum LocalizationCategory { }

    public sealed class LocalizabilityAttribute : global::System.Attribute
    {
        public LocalizabilityAttribute(LocalizationCategory category) { }
    }
    public abstract class PresentationSource : global::System.Windows.Threading.DispatcherObject { }
    public sealed class RoutedEvent { }
    public class RoutedEventArgs : global::System.EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class SizeChangedInfo { }
    public enum TextTrimming { }
    public class UIElement : global::System.Windows.Media.Visual { }
    public enum Visibility { }
}

namespace System.Windows.Documents
{
    public abstract class ContentPosition { }
}

namespace System.Windows.Input
{
    public sealed class CanExecuteRoutedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void CanExecuteRoutedEventHandler(object sender, CanExecuteRoutedEventArgs e);
    public class CommandBinding { }
    public sealed class Cursor { }
    public sealed class ExecutedRoutedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void ExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e);
    public class InputBinding : global::System.Windows.Freezable
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new InputBinding();
    }
    public class InputEventArgs : global::System.Windows.RoutedEventArgs { }
    public class KeyBinding : InputBinding
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new KeyBinding();
    }
    public class KeyboardEventArgs : InputEventArgs { }
    public class KeyEventArgs : KeyboardEventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public class MouseEventArgs : InputEventArgs { }
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public class RoutedCommand { }
    public class RoutedUICommand : RoutedCommand { }
}

namespace System.Windows.Media
{
    public abstract class Brush : global::System.Windows.Media.Animation.Animatable { }
    public struct Color { }
    public abstract class CompositionTarget : global::System.Windows.Threading.DispatcherObject { }
    public class ContainerVisual : Visual { }
    public abstract class DrawingContext : global::System.Windows.Threading.DispatcherObject { }
    public class FontFamily { }
    public abstract class GeneralTransform : global::System.Windows.Media.Animation.Animatable { }
    public abstract class Geometry : global::System.Windows.Media.Animation.Animatable { }
    public enum HitTestFilterBehavior { }
    public delegate HitTestFilterBehavior HitTestFilterCallback(global::System.Windows.DependencyObject potentialHitTestTarget);
    public abstract class HitTestResult { }
    public enum HitTestResultBehavior { }
    public delegate HitTestResultBehavior HitTestResultCallback(HitTestResult result);
    public class HostVisual : ContainerVisual { }
    public abstract class ImageSource : global::System.Windows.Media.Animation.Animatable { }
    public sealed class Pen : global::System.Windows.Media.Animation.Animatable
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new Pen();
    }
    public sealed class PointCollection : global::System.Windows.Freezable
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new PointCollection();
    }
    public sealed class RotateTransform : Transform
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new RotateTransform();
    }
    public sealed class ScaleTransform : Transform
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new ScaleTransform();
    }
    public sealed class SolidColorBrush : Brush
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new SolidColorBrush();
    }
    public abstract class Transform : GeneralTransform { }
    public sealed class TranslateTransform : Transform
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new TranslateTransform();
    }
    public abstract class Visual : global::System.Windows.DependencyObject { }
    public class VisualTarget : CompositionTarget { }
}

namespace System.Windows.Media.Animation
{
    public abstract class Animatable : global::System.Windows.Freezable { }
}

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : BitmapSource
    {
        protected override global::System.Windows.Freezable CreateInstanceCore() => new BitmapImage();
    }
    public abstract class BitmapSource : global::System.Windows.Media.ImageSource { }
}
