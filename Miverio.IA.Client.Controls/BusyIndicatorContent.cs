/*
 * An element whose single visual child is the given Visual, which lets a HostVisual rendered from
 * another thread appear inside an ordinary WPF tree; any index other than 0 throws.
 */
namespace Miverio.IA.Client.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class BusyIndicatorContent : FrameworkElement
    {
        private Visual _child;
        public BusyIndicatorContent(Visual child)
        {
            _child = child;
            AddVisualChild(child);
        }
        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return this._child;
        }
        protected override int VisualChildrenCount => _child == null ? 0 : 1;
    }
}
