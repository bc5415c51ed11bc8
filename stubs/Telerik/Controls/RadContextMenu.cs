// Stands in for Telerik.Windows.Controls.RadContextMenu (Telerik UI for WPF): a WPF ContextMenu.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadContextMenu : ContextMenu
    {
    }
}
