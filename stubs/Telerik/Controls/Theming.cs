// Stands in for the theme and localization switches of Telerik UI for WPF (StyleManager, Windows8Theme, VisualStudio2013Palette, Windows8Palette, LocalizationManager): the values are kept; the stand-in controls draw with WPF's own styles.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public class Windows8Theme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class VisualStudio2013Palette
    {
        public static VisualStudio2013Palette Palette { get; } = new VisualStudio2013Palette();

        public Color AccentColor { get; set; }
    }

    public class Windows8Palette
    {
        public static Windows8Palette Palette { get; } = new Windows8Palette();

        public Color AccentColor { get; set; }

        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }
    }

    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; }
    }
}
