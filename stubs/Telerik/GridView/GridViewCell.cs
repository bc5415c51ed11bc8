// Stands in for Telerik.Windows.Controls.GridView row, cell and event-argument types (Telerik UI for WPF): plain WPF controls and data holders with the members the program uses.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewCell : ContentControl
    {
        public object Value { get; set; }

        public GridViewColumn Column { get; set; }

        public GridViewRowItem ParentRow
        {
            get { return this.ParentOfType<GridViewRowItem>(); }
        }
    }

    public class GridViewHeaderCell : ContentControl
    {
        public GridViewColumn Column { get; set; }
    }

    public class GridViewRowItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(GridViewRowItem), new PropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>Selecting a row adds its item to the grid's selection.</summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var row = (GridViewRowItem)d;
            // The stub paints selection itself with the system highlight brushes, whereas in
            // Telerik the row's theme template shows it.
            row.Background = (bool)e.NewValue ? SystemColors.HighlightBrush : null;
            row.Foreground = (bool)e.NewValue ? SystemColors.HighlightTextBrush : SystemColors.ControlTextBrush;
            var grid = row.ParentOfType<RadGridView>();
            if (grid == null || row.DataContext == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                if (!grid.SelectedItems.Contains(row.DataContext))
                {
                    grid.SelectedItems.Add(row.DataContext);
                }
                grid.SelectedItem = row.DataContext;
            }
            else
            {
                grid.SelectedItems.Remove(row.DataContext);
            }
        }
    }

    public class GridViewRow : GridViewRowItem
    {
    }

    /// <summary>
    /// The stub has no template or buttons, so nothing in it calls OnApplyFilter or OnClearFilter;
    /// in Telerik the control's Filter and Clear Filter buttons run them.
    /// </summary>
    public class FilteringControl : Control
    {
        public FilteringControl(GridViewColumn column)
        {
            Column = column;
        }

        public GridViewColumn Column { get; private set; }

        /// <summary>Binds the control to the column it filters.</summary>
        public void Prepare(GridViewColumn column)
        {
            Column = column;
        }

        /// <summary>Makes the column's own filter take part in the grid's filters.</summary>
        protected virtual void OnApplyFilter()
        {
            Column?.ColumnFilterDescriptor.ResumeNotifications();
        }

        /// <summary>Takes the column's own filter out of the grid's filters.</summary>
        protected virtual void OnClearFilter()
        {
            var grid = Column?.DataControl;
            if (grid != null)
            {
                grid.FilterDescriptors.Remove(Column.ColumnFilterDescriptor);
            }
        }
    }

    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(GridViewCell cell)
        {
            Cell = cell;
        }

        public GridViewCell Cell { get; }
    }

    public class RowLoadedEventArgs : EventArgs
    {
        public RowLoadedEventArgs(GridViewRow row)
        {
            Row = row;
        }

        public GridViewRow Row { get; }
    }

    public class GridViewAutoGeneratingColumnEventArgs : CancelEventArgs
    {
        public GridViewAutoGeneratingColumnEventArgs(GridViewColumn column)
        {
            Column = column;
        }

        public GridViewColumn Column { get; set; }
    }
}
