/*
 * A TextBox made read-only, borderless and transparent with no context menu, so its text looks
 * like a label yet can be selected.
 */
namespace Miverio.IA.Client.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class SelectTextBlock : TextBox
    {
        public SelectTextBlock()
        {
            this.IsReadOnly = true;
            this.BorderThickness = new Thickness(0);
            this.Background = Brushes.Transparent;
            this.ContextMenu = null;
        }
    }
}
