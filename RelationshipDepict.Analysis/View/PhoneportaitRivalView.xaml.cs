/*
 * Code-behind for the phone rival view's grid: a context-menu item sends the selected rows to the
 * view model's tag command, and a right-click handler makes sure the row under the pointer is
 * selected before that menu acts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 电话画像竞争
    /// </summary>
    public partial class PhoneportaitRivalView : UserControl
    {
        public PhoneportaitRivalView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 为选中的电话添加标签
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the DataContext is a PhoneportaitRivalViewModel; the grid's
            // current selection is passed as the command argument.
            var vm = DataContext as PhoneportaitRivalViewModel;
            if (vm != null)
            {
                var objColletion = PhoneGrid.SelectedItems;
                vm.PhoneInnerAddTagsCommand?.Execute(objColletion);
            }
        }

        private void GridView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var grid = sender as HGridView;
                if (grid == null)
                {
                    return;
                }
                if (e.RightButton.Equals(MouseButtonState.Pressed))
                {
                    var mousePoint = e.GetPosition(this);
                    var originalSource = e.OriginalSource as FrameworkElement;
                    if (originalSource == null)
                    {
                        return;
                    }
                    var dataGridRow = originalSource.ParentOfType<GridViewRow>();
                    // Right-clicking an unselected row replaces the selection with just that row,
                    // while right-clicking inside an existing selection keeps it, so several rows
                    // can still be tagged at once.
                    if (dataGridRow != null && !dataGridRow.IsSelected)
                    {
                        grid.SelectedItems.Clear();
                        dataGridRow.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not propagated, so mouse handling carries on.
                ex.CatchAndLog();
            }
        }
    }
}
