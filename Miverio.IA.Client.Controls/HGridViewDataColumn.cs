using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// grid data column,default contain search box.
    /// </summary>
    public class HGridViewDataColumn : GridViewDataColumn
    {
        /// <summary>
        /// Every column of this type gets its own filtering control bound to itself.
        /// </summary>
        public HGridViewDataColumn()
        {
            (this).FilteringControl = new HFilteringControl(this);
        }
    }
}
