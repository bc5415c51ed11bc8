/*
 * Caps a TextBlock's height at a chosen number of lines through the attached LimitedLineNumber
 * property. A non-zero value subscribes to Loaded, where MaxHeight is set from the line count and
 * font size. Returning the value to 0 unsubscribes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class TextBlockAttacher
    {
        private const double FontSizeConstant = 4.0 / 3.0;

        public static readonly DependencyProperty LimitedLineNumberProperty = DependencyProperty.RegisterAttached(
            "LimitedLineNumber",
            typeof(int),
            typeof(TextBlockAttacher), new FrameworkPropertyMetadata(new PropertyChangedCallback(LimitedLineNumberChanged)));

        public static void SetLimitedLineNumber(DependencyObject target, int value)
        {
            target.SetValue(LimitedLineNumberProperty, value);
        }

        private static void LimitedLineNumberChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var txtBlock = target as TextBlock;
            if (txtBlock != null)
            {
                // Only changes between zero and non-zero alter the subscription, so going from 2
                // to 3 keeps the single handler, and the new count is read at the next Loaded.
                if ((int)e.NewValue != 0 && (int)e.OldValue == 0)
                {
                    txtBlock.Loaded += txtBlock_Loaded;
                }
                else if ((int)e.NewValue == 0 && (int)e.OldValue != 0)
                {
                    txtBlock.Loaded -= txtBlock_Loaded;
                }
            }
        }

        private static void txtBlock_Loaded(object sender,RoutedEventArgs e)
        {
            TextBlock block = sender as TextBlock;
            if (block != null)
            {
                var lineNumber = (int)block.GetValue(LimitedLineNumberProperty);
                // With FontSize 12, fontSize becomes 16, and a limit of 3 lines gives a MaxHeight
                // of 48.
                double fontSize = block.FontSize * FontSizeConstant;
                block.MaxHeight = lineNumber * fontSize;
            }
        }
    }
}
