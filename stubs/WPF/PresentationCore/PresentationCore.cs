// Plain stand-in for WPF's PresentationCore, copied beside the tests where WPF is absent (Mono on
// Linux); where WPF is present the real one is used. It holds the types that the program's and
// the other stand-ins' classes derive from or keep in fields, so that their assembly loads and the
// paths without a window run; colours, named brushes and colour parsing work as WPF's, as the
// diagram and custom-import models set them up, and the diagram's node font takes its defaults. Nothing here draws, handles input or opens a window.
// Enums carry no members: compiled code holds their values as numbers. Command bindings and key
// gestures are only kept (the relationship diagram's view model registers them when its type
// loads); nothing routes them.
namespace System.Windows
{
    public class ContentElement : DependencyObject { }
    public enum DragDropEffects { }
    public sealed class DragEventArgs : RoutedEventArgs { }
    public struct FontStyle { }
    /// <summary>The font style the diagram's node font starts with.</summary>
    public static class FontStyles
    {
        /// <summary>
        /// FontStyle holds no value in this stub, so Normal is just the default struct and equals
        /// every other FontStyle value. In WPF, Normal, Italic and Oblique are distinct.
        /// </summary>
        public static FontStyle Normal => default(FontStyle);
    }
    public struct FontWeight { }
    /// <summary>The font weight the diagram's node font starts with.</summary>
    public static class FontWeights
    {
        /// <summary>
        /// As with FontStyles, Normal here is the empty default, unlike WPF, where FontWeights hold
        /// distinct numeric weights.
        /// </summary>
        public static FontWeight Normal => default(FontWeight);
    }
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
    public enum SizeToContent { }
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
        /// <summary>
        /// Any key and modifier pair is accepted here. WPF's KeyGesture throws
        /// NotSupportedException for a combination it cannot match, such as a letter key with no
        /// modifier.
        /// </summary>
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
    /// <summary>A colour of four channels, as WPF's; ToString gives #AARRGGBB.</summary>
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public static Color FromRgb(byte r, byte g, byte b) => FromArgb(255, r, g, b);

        public static bool operator ==(Color x, Color y) => x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;

        public static bool operator !=(Color x, Color y) => !(x == y);

        public override bool Equals(object obj) => obj is Color c && c == this;

        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;

        public override string ToString() => string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    /// <summary>The named colours the program uses, with WPF's values.</summary>
    public static class Colors
    {
        public static Color Black => Color.FromRgb(0x00, 0x00, 0x00);
        public static Color Blue => Color.FromRgb(0x00, 0x00, 0xFF);
        public static Color DarkGray => Color.FromRgb(0xA9, 0xA9, 0xA9);
        public static Color Gray => Color.FromRgb(0x80, 0x80, 0x80);
        public static Color LightBlue => Color.FromRgb(0xAD, 0xD8, 0xE6);
        public static Color LightGray => Color.FromRgb(0xD3, 0xD3, 0xD3);
        public static Color LimeGreen => Color.FromRgb(0x32, 0xCD, 0x32);
        public static Color Red => Color.FromRgb(0xFF, 0x00, 0x00);
        public static Color Transparent => Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF);
        public static Color White => Color.FromRgb(0xFF, 0xFF, 0xFF);
    }

    /// <summary>Reads #RGB, #ARGB, #RRGGBB, #AARRGGBB and the names in Colors, as WPF's converter does.</summary>
    public class ColorConverter
    {
        public static object ConvertFromString(string value)
        {
            if (value == null)
            {
                return null;
            }
            var text = value.Trim();
            if (text.StartsWith("#"))
            {
                var hex = text.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                {
                    hex = string.Concat(global::System.Linq.Enumerable.Select(hex, ch => new string(ch, 2)));
                }
                if (hex.Length == 6)
                {
                    hex = "FF" + hex;
                }
                if (hex.Length == 8 && uint.TryParse(hex, global::System.Globalization.NumberStyles.HexNumber, null, out var argb))
                {
                    return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
                }
            }
            else
            {
                // Only the ten names in this stub's Colors are found, in any letter case. Any
                // other WPF colour name, such as Green, throws the FormatException below, where
                // WPF's converter returns that colour.
                var named = typeof(Colors).GetProperty(text, global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.IgnoreCase);
                if (named != null)
                {
                    return named.GetValue(null);
                }
            }
            throw new global::System.FormatException("Token is not valid.");
        }
    }

    /// <summary>The named brushes the program uses.</summary>
    public static class Brushes
    {
        /// <summary>
        /// Each access here builds a new, unfrozen brush, so two reads are different objects and
        /// setting Color on one works. WPF's Brushes hand out cached, frozen brushes, and changing
        /// their Color throws InvalidOperationException.
        /// </summary>
        public static SolidColorBrush Black => new SolidColorBrush(Colors.Black);
        public static SolidColorBrush Gray => new SolidColorBrush(Colors.Gray);
        public static SolidColorBrush LightGray => new SolidColorBrush(Colors.LightGray);
        public static SolidColorBrush LimeGreen => new SolidColorBrush(Colors.LimeGreen);
        public static SolidColorBrush Red => new SolidColorBrush(Colors.Red);
        public static SolidColorBrush Transparent => new SolidColorBrush(Colors.Transparent);
        public static SolidColorBrush White => new SolidColorBrush(Colors.White);
    }
    public abstract class CompositionTarget : global::System.Windows.Threading.DispatcherObject { }
    public class ContainerVisual : Visual { }
    public abstract class DrawingContext : global::System.Windows.Threading.DispatcherObject { }
    /// <summary>A font family by name, as the diagram's node font names one.</summary>
    public class FontFamily
    {
        public FontFamily() { }

        /// <summary>
        /// A null name is simply stored here, and the name is not parsed. WPF's constructor throws
        /// ArgumentNullException for null.
        /// </summary>
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }
    }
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
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        /// <summary>
        /// Color is a plain property here, so setting it raises no change notice and cannot be
        /// animated or bound. In WPF it is a dependency property.
        /// </summary>
        public Color Color { get; set; }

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
