/*
 * A grid column whose cells show each item's 1-based position in the grid's Items instead of a
 * bound value. The number is computed when the cell element is created. When items are removed or
 * replaced, the column refreshes so the numbers are worked out again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 特殊列:显示行号
    /// </summary>
    public class RowNumberColumn : GridViewDataColumn
    {
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // Reuses the cell's existing TextBlock if there is one.
            var displayText = cell.Content as TextBlock;
            if (displayText == null)
            {
                displayText = new TextBlock();
            }
            // Example: the third item shows "3". An item missing from Items has IndexOf -1, so it
            // shows "0".
            displayText.Text = string.Format("{0}", this.DataControl.Items.IndexOf(dataItem) + 1);
            return displayText;
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.PropertyName == "DataControl")
            {
                if (this.DataControl != null && this.DataControl.Items != null)
                {
                    // Subscribed whenever DataControl changes to a control with Items. Only Remove
                    // and Replace trigger a refresh; adds and moves do not.
                    this.DataControl.Items.CollectionChanged += (s, e) =>
                    {
                        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                        {
                            this.Refresh();
                        }
                    };
                }
            }
        }
    }
}
