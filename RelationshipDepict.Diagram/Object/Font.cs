/*
 * Holds the text styling (Font) and icon and size settings (Appearance) of diagram items, with
 * defaults set by property initializers. Each class has a static CreateCommon that merges a set of
 * instances into one. A property is copied from the first item only when every item holds the same
 * value for it. Otherwise it keeps the default of a newly constructed object, and an empty set
 * yields null.
 */
namespace RelationshipDepict.Diagram.Object
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Documents.Layout;
using System.Collections.Generic;
using System.Linq;

    public class Font
    {
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;

        public FontStyle FontStyle { get; set; } = FontStyles.Normal;

        public FontFamilyInfo FontFamily { get; set; } = new FontFamilyInfo(new FontFamily("微软雅黑"), null);

        public bool TextDecoration { get; set; } = false;

        public double FontSize { get; set; } = 12;

        public Color Background { get; set; } = Colors.White;

        public HorizontalAlignment TextAlignment { get; set; } = HorizontalAlignment.Center;

        public Color Foreground { get; set; } = Colors.Black;

        public static Font CreateCommon(IEnumerable<Font> fonts)
        {
            var font = new Font();
            // Empty input returns null rather than a default Font, so callers must handle null. A
            // null sequence makes Count() throw ArgumentNullException. The sequence is enumerated
            // again for every property, so a lazily produced sequence runs once per check.
            if (fonts.Count() == 0)
            {
                return null;
            }

            // Example: weights Bold and Bold give one distinct value, so Bold is copied. Sizes 12
            // and 14 give two distinct values, so FontSize stays at its default of 12.
            if (fonts.Select(T => T.FontWeight).Distinct().Count() == 1)
            {
                font.FontWeight = fonts.First().FontWeight;
            }
            if (fonts.Select(T => T.FontStyle).Distinct().Count() == 1)
            {
                font.FontStyle = fonts.First().FontStyle;
            }
            // Families are compared by DisplayName rather than by instance, so two separately
            // built FontFamilyInfo objects with the same display name count as equal.
            if (fonts.Select(T => T.FontFamily.DisplayName).Distinct().Count() == 1)
            {
                font.FontFamily = fonts.First().FontFamily;
            }
            if (fonts.Select(T => T.Background).Distinct().Count() == 1)
            {
                font.Background = fonts.First().Background;
            }
            if (fonts.Select(T => T.TextDecoration).Distinct().Count() == 1)
            {
                font.TextDecoration = fonts.First().TextDecoration;
            }

            if (fonts.Select(T => T.TextAlignment).Distinct().Count() == 1)
            {
                font.TextAlignment = fonts.First().TextAlignment;
            }

            if (fonts.Select(T => T.Foreground).Distinct().Count() == 1)
            {
                font.Foreground = fonts.First().Foreground;
            }

            if (fonts.Select(T => T.FontSize).Distinct().Count() == 1)
            {
                font.FontSize = fonts.First().FontSize;
            }
            return font;
        }
    }
}

namespace RelationshipDepict.Diagram.Object
{
    using System;
    using System.Windows;
    using Telerik.Windows.Controls;
    using System.Collections.Generic;
    using System.Linq;

    public class Appearance : ViewModelBase
    {
        /// <summary>
        /// This is a public field, not a property: it raises no change notification and
        /// CreateCommon does not merge it.
        /// </summary>
        public bool IsSizeChangeStop = false;
    
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public int MaxWidthType { get; set; }

        private double _IconWidth = 56;

        /// <summary>
        /// Only IconWidth raises PropertyChanged; setting the other properties of Appearance does
        /// not notify bindings.
        /// </summary>
        public double IconWidth
        {
            get
            {
                return _IconWidth;
            }

            set
            {
                _IconWidth = value;
                this.OnPropertyChanged(nameof(IconWidth));
            }
        }

        public double Rate { get; set; } = 100d;

        public bool IsDefaultIcon { get; set; } = true;

        public static Appearance CreateCommon(IEnumerable<Appearance> appearances)
        {
            var appearance = new Appearance();
            // As in Font.CreateCommon, empty input yields null. Each property keeps its
            // constructor default (MaxWidth infinite, IconWidth 56, Rate 100, IsDefaultIcon true)
            // unless all items agree on it.
            if (appearances.Count() == 0)
            {
                return null;
            }

            if (appearances.Select(T => T.MaxWidth).Distinct().Count() == 1)
            {
                appearance.MaxWidth = appearances.First().MaxWidth;
            }

            if (appearances.Select(T => T.MaxWidthType).Distinct().Count() == 1)
            {
                appearance.MaxWidthType = appearances.First().MaxWidthType;
            }

            if (appearances.Select(T => T.IconWidth).Distinct().Count() == 1)
            {
                appearance.IconWidth = appearances.First().IconWidth;
            }

            if (appearances.Select(T => T.Rate).Distinct().Count() == 1)
            {
                appearance.Rate = appearances.First().Rate;
            }

            if (appearances.Select(T => T.IsDefaultIcon).Distinct().Count() == 1)
            {
                appearance.IsDefaultIcon = appearances.First().IsDefaultIcon;
            }

            return appearance;
        }

    }
}
