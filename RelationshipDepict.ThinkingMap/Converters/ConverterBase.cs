/*
 * Lets each derived converter be written directly in XAML as a markup extension that returns one
 * shared instance of that converter type. Reverse conversion defaults to null.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace RelationshipDepict.ThinkingMap.Converters
{
    /// <summary>
    /// 转换器基
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ConverterBase<T> : MarkupExtension, IValueConverter
           where T : class, new()
    {
        /// <summary>
        /// Static fields are separate for each closed generic type, so every T keeps its own
        /// instance, created on the first ProvideValue call.
        /// </summary>
        private static T _Instance;

        public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Instance = _Instance ?? new T();
        }
    }
}
