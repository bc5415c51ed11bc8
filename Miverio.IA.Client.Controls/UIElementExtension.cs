/*
 * Extension methods that set an element's Visibility: Show and Show(true) make it Visible,
 * Collapse and Show(false) give up its layout space, and Hide keeps the space while hiding the
 * element.
 */
using System.Windows;

namespace Miverio.IA.Client.Controls
{
    public static class UIElementExtension
    {
        public static void Show(this UIElement element)
        {
            element.Visibility = Visibility.Visible;
        }

        public static void Show(this UIElement element, bool show)
        {
            element.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public static void Hide(this UIElement element)
        {
            element.Visibility = Visibility.Hidden;
        }

        public static void Collapse(this UIElement element)
        {
            element.Visibility = Visibility.Collapsed;
        }
    }
}
