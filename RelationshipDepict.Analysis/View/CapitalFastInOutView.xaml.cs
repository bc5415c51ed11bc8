/*
 * Code-behind for a view with bank card grids that decides, on each right-click, which
 * context-menu items are visible and what list the "添加对象标签" menu item will carry, based on the
 * clicked column header and the current row selection. The chosen list is stored on that menu
 * item's CommandParameter. InnerAddTagsCommand later turns that parameter, or a cell element or a
 * grid, into a call to the view model's AddTagsCommand. So the mouse-down handler must run before
 * the menu opens, and the command reads what it left behind. A nested grid whose DataContext is a
 * BankCardStaticModel loads the existing tags for that model's Children on a background task.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using RelationshipDepict.Analysis.Utils;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// CapitalFastInOutView.xaml 的交互逻辑
    /// </summary>
    public partial class CapitalFastInOutView : UserControl
    {

        /// <summary>
        /// InitializeComponent runs first, then the command is stored in the dependency property,
        /// so XAML bound to InnerAddTagsCommand sees a non-null command once construction ends.
        /// </summary>
        public CapitalFastInOutView()
        {
            this.InitializeComponent();
            this.InnerAddTagsCommand = new DelegateCommand(OnInnerAddTagsCommandExecute);
        }

        /// <summary>
        /// Routes one parameter to the view model's AddTagsCommand by its runtime type. Prebuilt
        /// tag lists pass through unchanged. A Grid or StackPanel from a cell template is resolved
        /// to its row's single BankCardStaticModel. An HGridView passes its selected items.
        /// </summary>
        private void OnInnerAddTagsCommandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Without a CapitalFastInOutViewModel as DataContext there is nowhere to send the
            // tags, so the call does nothing.
            CapitalFastInOutViewModel viewModel = this.DataContext as CapitalFastInOutViewModel;
            if (viewModel == null)
            {
                return;
            }
            // These lists are the ones GridView_PreviewMouseDown put on the menu item's
            // CommandParameter, built from every selected row.
            if (obj is List<BankCardFormCardTagModel> cards)
            {
                viewModel.AddTagsCommand?.Execute(cards);
            }
            else if (obj is List<BankCardFormPersonTagModel> persons)
            {
                viewModel.AddTagsCommand?.Execute(persons);
            }
            else if (obj is Grid grid)
            {
                // The element sits inside a row's visual tree, so walking up to the GridViewRow
                // gives the row's data. That one model is wrapped in a one-element list, giving
                // AddTagsCommand the same list shape as the other branches.
                GridViewRow rowItem = grid.ParentOfType<GridViewRow>();
                if (rowItem != null && rowItem.DataContext != null)
                {
                    var model = rowItem.DataContext as BankCardStaticModel;
                    if (model != null)
                    {
                        viewModel.AddTagsCommand?.Execute(new List<BankCardStaticModel>() { model });
                        return;
                    }
                }
            }
            else if (obj is StackPanel stackPanel)
            {
                // Same lookup as the Grid branch, for cell templates that use a StackPanel.
                GridViewRow rowItem = stackPanel.ParentOfType<GridViewRow>();
                if (rowItem != null && rowItem.DataContext != null)
                {
                    var model = rowItem.DataContext as BankCardStaticModel;
                    if (model != null)
                    {
                        viewModel.AddTagsCommand?.Execute(new List<BankCardStaticModel>() { model });
                        return;
                    }
                }
            }
            // This is a separate if, not part of the else-if chain, and is tested after those
            // branches. An empty selection is ignored; otherwise the SelectedItems collection
            // itself is handed over.
            if (obj is HGridView grdCard)
            {
                if (!grdCard.SelectedItems.Any())
                {
                    return;
                }
                viewModel.AddTagsCommand?.Execute(grdCard.SelectedItems);
            }
        }

        /// <summary>
        /// 内部添加标签的命令（GridView 单元格）
        /// </summary>
        public ICommand InnerAddTagsCommand
        {
            get { return (ICommand)GetValue(InnerAddTagsCommandProperty); }
            set { SetValue(InnerAddTagsCommandProperty, value); }
        }

        /// <summary>
        /// Defaults to null; the constructor assigns the real command.
        /// </summary>
        public static readonly DependencyProperty InnerAddTagsCommandProperty =
            DependencyProperty.Register("InnerAddTagsCommand", typeof(ICommand),
                typeof(CapitalFastInOutView), new PropertyMetadata(null));

        /// <summary>
        /// Uses e.Source and only sets IsSelected on the row under the pointer. It does not clear
        /// rows that were already selected.
        /// </summary>
        private void RadGridView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement src = e.Source as FrameworkElement;
            if (src == null)
            { return; }
            GridViewRow gvr = src.ParentOfType<GridViewRow>();
            if (gvr == null)
            { return; }
            gvr.IsSelected = true;
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {

        }

        // 处理右键点击，确保右键时会选中对应的行
        private void GridView_PreviewMouseDown2(object sender, MouseButtonEventArgs e)
        {
            // 确保右键点击的是 GridView 的某一行
            var gridView = sender as HGridView;
            if (gridView == null)
            {
                return;
            }
            // OriginalSource is the innermost element hit, such as a text block in a cell. Walking
            // up from it finds the row even when the click lands on nested content.
            var src = e.OriginalSource as FrameworkElement;
            if (src == null)
            {
                return;
            }
            GridViewRow gvr = src.ParentOfType<GridViewRow>();
            if (gvr == null)
            {
                return;
            }
            // A row that is already selected is left alone, so a right-click inside an existing
            // multi-row selection keeps it. Otherwise SelectedItem is cleared first, then the
            // clicked row is selected.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (!gvr.IsSelected)
                {
                    gridView.SelectedItem = null;
                    gvr.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Runs when a grid gets a new DataContext. Only a BankCardStaticModel with at least one
        /// child triggers a tag lookup; any other context, or an empty or null Children list,
        /// returns at once.
        /// </summary>
        private void HGridView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            var gridView = sender as HGridView;
            if (gridView == null)
            {
                return;
            }
            var viewModel = gridView.DataContext as BankCardStaticModel;
            if (viewModel == null)
            {
                return;
            }
            var details = viewModel.Children;
            if (details == null || details.Count <= 0)
            {
                return;
            }
            // The lookup runs on a thread-pool task so the UI thread is not held up. The first
            // child's TaskId is used for the whole batch. Example: for children with Ids A, B and
            // C, if tags come back only for A and C, then A and C get TagValue set to their own Id
            // and a TagObject with those tags, while B is left untouched.
            Task.Factory.StartNew(() =>
            {
                var model = details.FirstOrDefault();
                if (model != null)
                {
                    string taskId = model.TaskId;
                    var tags = CustomTagClient.Instance.GetTagsByTagValues(taskId, details.Select(t => t.Id).ToList());
                    if (tags != null && tags.Count > 0)
                    {
                        foreach (var item in details)
                        {
                            var tag = tags.FirstOrDefault(t => t.tagValue == item.Id);
                            if (tag != null)
                            {
                                item.TagValue = item.Id;
                                item.TagObject = new TagsModel() { Tags = new System.Collections.ObjectModel.ObservableCollection<CustomTagModel>(tag.Tags) };
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Any exception in this handler is logged and swallowed, so a failed menu setup does not
        /// end the mouse event with an error.
        /// </summary>
        private void GridView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var gridView = sender as HGridView;
                if (gridView == null)
                {
                    return;
                }
                // Only right-button presses are handled. Every other press leaves selection and
                // menu state as they were.
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    if (!(e.OriginalSource is FrameworkElement src))
                    {
                        return;
                    }

                    // Two lookups are used: the row comes from the visual parents of the clicked
                    // element, and the cell comes from a hit test at the pointer position relative
                    // to this view.
                    var pos = e.GetPosition(this);
                    var row = src.ParentOfType<GridViewRow>();
                    var cell = this.HitTestFirstItem<GridViewCell>(pos);
                    if (row != null)
                    {
                        // The grid is taken from the clicked element's parents rather than from
                        // sender, so a grid nested inside a row is the one whose selection is
                        // changed. Clearing it first makes the clicked row the only selection,
                        // unless that row was already selected.
                        var grid = src.ParentOfType<HGridView>();
                        if (!row.IsSelected)
                        {
                            grid.SelectedItems.Clear();
                            row.IsSelected = true;
                        }
                    }
                    else
                    {
                        // A click outside any row, such as on a header or empty space, hides every
                        // menu item while the menu is visible.
                        if (gridView.ContextMenu.Visibility == Visibility.Visible)
                        {
                            foreach (var item in gridView.ContextMenu.Items)
                            {
                                var menuItem = item as MenuItem;
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    if (gridView.ContextMenu == null)
                    {
                        return;
                    }
                    // The header text picks a rule. Each named column shows only "添加对象标签", and
                    // only when the clicked row's relevant value is present. That item's parameter
                    // is built from all selected rows that are BankCardFormDetailsModel, skipping
                    // rows of other types.
                    if (cell != null && cell.Column != null)
                    {
                        var item = cell.DataContext as BankCardFormDetailsModel;
                        switch (cell.Column.Header as string)
                        {
                            // Every item is first made visible, then each one except "添加对象标签" is
                            // hidden again. With an empty MasterAccount that item is hidden too,
                            // so the menu ends up empty.
                            case "本方账卡号":
                                if (item == null)
                                    break;
                                foreach (var subItem in gridView.ContextMenu.Items)
                                {
                                    var menuItem = subItem as MenuItem;
                                    menuItem.Visibility = Visibility.Visible;
                                    if (menuItem.Header.ToString() == "添加对象标签" && !string.IsNullOrEmpty(item.MasterAccount))
                                    {
                                        var selectItems = gridView.SelectedItems;
                                        if (selectItems != null && selectItems.Count() > 0)
                                        {
                                            List<BankCardFormCardTagModel> cards = new List<BankCardFormCardTagModel>();
                                            foreach (var o in selectItems)
                                            {
                                                BankCardFormDetailsModel model = o as BankCardFormDetailsModel;
                                                if (model == null)
                                                    continue;
                                                cards.Add(model.MasterBankCardTagModel);
                                            }
                                            // With no selected rows, CommandParameter is not
                                            // reassigned here.
                                            menuItem.CommandParameter = cards;
                                        }
                                    }
                                    else
                                    {
                                        menuItem.Visibility = Visibility.Collapsed;
                                    }
                                }
                                break;
                            // The clicked row must have a PersonTagModel with a non-empty Id. The
                            // parameter collects each selected row's PersonTagModel.
                            case "账户名称":
                                if (item == null)
                                    break;

                                foreach (var subItem in gridView.ContextMenu.Items)
                                {
                                    var menuItem = subItem as MenuItem;
                                    if (menuItem.Header.ToString() == "添加对象标签" && item.PersonTagModel != null && !string.IsNullOrEmpty(item.PersonTagModel.Id))
                                    {
                                        menuItem.Visibility = Visibility.Visible;
                                        var selectItems = gridView.SelectedItems;
                                        if (selectItems != null && selectItems.Count() > 0)
                                        {
                                            List<BankCardFormPersonTagModel> persons = new List<BankCardFormPersonTagModel>();
                                            foreach (var o in selectItems)
                                            {
                                                BankCardFormDetailsModel model = o as BankCardFormDetailsModel;
                                                if (model == null)
                                                    continue;
                                                persons.Add(model.PersonTagModel);
                                            }
                                            menuItem.CommandParameter = persons;
                                        }
                                    }
                                    else
                                    {
                                        menuItem.Visibility = Visibility.Collapsed;
                                    }
                                }
                                break;
                            // Same pattern as the first column, keyed on OtherAccountNumber and
                            // collecting OtherBankCardTagModel from each selected row.
                            case "交易对手账卡号":
                                if (item == null)
                                    break;

                                foreach (var subItem in gridView.ContextMenu.Items)
                                {
                                    var menuItem = subItem as MenuItem;
                                    if (menuItem.Header.ToString() == "添加对象标签" && !string.IsNullOrEmpty(item.OtherAccountNumber))
                                    {
                                        menuItem.Visibility = Visibility.Visible;
                                        var selectItems = gridView.SelectedItems;
                                        if (selectItems != null && selectItems.Count() > 0)
                                        {
                                            List<BankCardFormCardTagModel> cards = new List<BankCardFormCardTagModel>();
                                            foreach (var o in selectItems)
                                            {
                                                BankCardFormDetailsModel model = o as BankCardFormDetailsModel;
                                                if (model == null)
                                                    continue;
                                                cards.Add(model.OtherBankCardTagModel);
                                            }
                                            menuItem.CommandParameter = cards;
                                        }
                                    }
                                    else
                                    {
                                        menuItem.Visibility = Visibility.Collapsed;
                                    }
                                }
                                break;
                            // Any other header hides "添加对象标签" and shows every other menu item.
                            default:
                                foreach (var subItem in gridView.ContextMenu.Items)
                                {
                                    var menuItem = subItem as MenuItem;
                                    if (menuItem.Header.ToString() == "添加对象标签")
                                    {
                                        menuItem.Visibility = Visibility.Collapsed;
                                        continue;
                                    }
                                    menuItem.Visibility = Visibility.Visible;
                                }
                                break;
                        }
                        // A second pass for rows bound to BankCardStaticModel. For such rows the
                        // switch above saw no BankCardFormDetailsModel. For "交易对手账卡号" its case
                        // just broke; for "交易账卡号" the default case ran and showed the other items.
                        // This pass then sets the final visibilities, showing only "添加对象标签" when
                        // the row has an Id.
                        var lineItem = cell.DataContext as BankCardStaticModel;
                        if (lineItem != null && cell.Column.Header.ToString() == "交易对手账卡号")
                        {
                            foreach (var subItem in gridView.ContextMenu.Items)
                            {
                                var menuItem = subItem as MenuItem;
                                if (menuItem.Header.ToString() == "添加对象标签" && !string.IsNullOrEmpty(lineItem.Id))
                                {
                                    menuItem.Visibility = Visibility.Visible;
                                    var selectItems = gridView.SelectedItems;
                                    if (selectItems != null && selectItems.Count() > 0)
                                    {
                                        List<BankCardFormCardTagModel> items = new List<BankCardFormCardTagModel>();
                                        foreach (var o in selectItems)
                                        {
                                            BankCardStaticModel model = o as BankCardStaticModel;
                                            if (model != null)
                                            {
                                                // The tag model is built from the summary row
                                                // itself: Id and TagValue both take the row's Id,
                                                // with the row's account number and TaskId.
                                                items.Add(new BankCardFormCardTagModel()
                                                {
                                                    Id = model.Id,
                                                    Account = model.AccountNumber,
                                                    TagValue = model.Id,
                                                    TaskId = model.TaskId
                                                });
                                            }
                                        }
                                        menuItem.CommandParameter = items;
                                    }
                                }
                                else
                                {
                                    menuItem.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        else if (lineItem != null && cell.Column.Header.ToString() == "交易账卡号")
                        {
                            foreach (var subItem in gridView.ContextMenu.Items)
                            {
                                var menuItem = subItem as MenuItem;
                                if (menuItem.Header.ToString() == "添加对象标签" && !string.IsNullOrEmpty(lineItem.Id))
                                {
                                    menuItem.Visibility = Visibility.Visible;
                                    var selectItems = gridView.SelectedItems;
                                    if (selectItems != null && selectItems.Count() > 0)
                                    {
                                        List<BankCardFormCardTagModel> items = new List<BankCardFormCardTagModel>();
                                        foreach (var o in selectItems)
                                        {
                                            BankCardStaticModel model = o as BankCardStaticModel;
                                            if (model != null)
                                            {
                                                items.Add(new BankCardFormCardTagModel()
                                                {
                                                    Id = model.Id,
                                                    Account = model.AccountNumber,
                                                    TagValue = model.Id,
                                                    TaskId = model.TaskId
                                                });
                                            }
                                        }
                                        menuItem.CommandParameter = items;
                                    }
                                }
                                else
                                {
                                    menuItem.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the hit test finds no cell, every menu item is hidden while the
                        // menu is visible, as for clicks outside a row.
                        if (gridView.ContextMenu.Visibility == Visibility.Visible)
                        {
                            foreach (var item in gridView.ContextMenu.Items)
                            {
                                var menuItem = item as MenuItem;
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Hands the exception to the shared helper so the failure is recorded instead of
                // escaping the event handler.
                ExceptionHelper.CatchAndLog(ex);
            }
        }
    }
}
