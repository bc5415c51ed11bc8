/*
 * Code-behind for a grid view whose context menu tags accounts. A right-click first selects the
 * row under the pointer, unless it is already selected, so the menu acts on that row. Choosing the
 * menu item then hands the grid's current selection to the view model's command.
 */
using Miverio.IA.Client.Windows;
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AccountportaitRivalView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountportaitRivalView : System.Windows.Controls.UserControl
    {

        public AccountportaitRivalView()
        {
            InitializeComponent();
        }


        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var model = DataContext as AccountportaitRivalViewModel;
            if (model != null)
            {
                var selectedItems =  BillGrid.SelectedItems;
                // The grid's selection collection is passed as the command parameter. Nothing
                // happens when the DataContext is not that view model or the command is null.
                model.AccountInnerAddTagsCommand?.Execute(selectedItems);
            }
        }

        private void GridView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var gridView = sender as Miverio.IA.Client.Controls.HGridView;
                if (gridView == null)
                    return;
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    e.GetPosition(this);
                    var fe = e.OriginalSource as FrameworkElement;
                    if (fe == null)
                        return;
                    var row = fe.ParentOfType<GridViewRow>();
                    // An already-selected row keeps any multi-row selection intact, so the menu
                    // applies to all selected rows.
                    if (row != null && !row.IsSelected)
                    {
                        gridView.SelectedItems.Clear();
                        row.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the mouse event still proceeds normally.
                ExceptionHelper.CatchAndLog(ex, null);
            }
        }
    }
}
