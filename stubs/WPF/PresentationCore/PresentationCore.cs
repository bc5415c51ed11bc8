// Plain stand-in for WPF's PresentationCore, copied beside the tests where WPF is absent (Mono on
// Linux); where WPF is present the real one is used. It holds the types that the program's and
// the other stand-ins' classes derive from or keep in fields, so that their assembly loads and the
// paths without a window run. Nothing here draws, handles input or opens a window. Enums carry no
// members: compiled code holds their values as numbers. Command bindings and key gestures are only
// kept (the relationship diagram's view model registers them when its type loads); nothing routes them.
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
    public class CommandBinding
    {
        public CommandBinding() { }

        public CommandBinding(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            Command = command;
            Executed += executed;
            CanExecute += canExecute;
        }

        public ICommand Command { get; set; }

#pragma warning disable CS0067 // nothing routes commands here
        public event ExecutedRoutedEventHandler Executed;

        public event CanExecuteRoutedEventHandler CanExecute;
#pragma warning restore CS0067
    }

    public static class CommandManager
    {
        private static readonly global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<global::System.Type, CommandBinding>> classBindings =
            new global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<global::System.Type, CommandBinding>>();

        public static void RegisterClassCommandBinding(global::System.Type type, CommandBinding commandBinding)
        {
            lock (classBindings)
            {
                classBindings.Add(new global::System.Collections.Generic.KeyValuePair<global::System.Type, CommandBinding>(type, commandBinding));
            }
        }
    }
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
    public abstract class InputGesture { }
    public sealed class InputGestureCollection
    {
        private readonly global::System.Collections.Generic.List<InputGesture> gestures = new global::System.Collections.Generic.List<InputGesture>();

        public int Count => gestures.Count;

        public int Add(InputGesture inputGesture)
        {
            gestures.Add(inputGesture);
            return gestures.Count - 1;
        }
    }
    public class KeyGesture : InputGesture
    {
        public KeyGesture(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }
    }
    public class RoutedCommand
    {
        public InputGestureCollection InputGestures { get; } = new InputGestureCollection();
    }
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
