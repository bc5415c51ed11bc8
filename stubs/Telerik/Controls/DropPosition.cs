// Stands in for Telerik.Windows.Controls.DropPosition (Telerik UI for WPF): where a dragged item lands relative to the item under it.
namespace Telerik.Windows.Controls
{
    public enum DropPosition
    {
        Before,
        Inside,
        After,
    }
}
