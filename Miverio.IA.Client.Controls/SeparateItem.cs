/*
 * A context menu entry whose constructor marks it as a separator.
 */
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class SeparateItem : ContextMenuItem
    {
        public SeparateItem()
        {
            IsSeparate = true;
        }
    }
}
