/*
 * Code-behind for a view that lists WX bills for accounts chosen in a tree of TargetModel items.
 * Each handler reads a TargetWXBillViewModel from DataContext and does nothing if there isn't one.
 * Left clicks toggle an item's check state, keep the view model's all-checked flag in step, and
 * reload bills for the checked accounts. A right click checks and selects the item, reloads bills,
 * and decides whether the relation menu item is offered. The delete and relation menu clicks then
 * pass the current selection to the view model.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// TargetWXBillView.xaml 的交互逻辑
    /// </summary>
    public partial class TargetWXBillView : UserControl
    {

        public TargetWXBillView()
        {
            InitializeComponent();
            // Removing before adding means the handler is attached at most once.
            IsVisibleChanged -= TargetWXBillView_IsVisibleChanged;
            IsVisibleChanged += TargetWXBillView_IsVisibleChanged;

        }


        private void TargetWXBillView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext as TargetWXBillViewModel;
            if (viewModel == null)
                return;

            // Tests the control's own Visibility property rather than the new IsVisible value, so
            // the view model is notified whenever this control is not itself hidden.
            if (Visibility == Visibility.Visible)
            {
                viewModel.IsVisibleChanged();
            }
        }

        #region EVENT
        //加载右键事件
        private void treeBank_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var viewModel = DataContext as TargetWXBillViewModel;
            if (viewModel == null)
                return;

            var fe = e.OriginalSource as FrameworkElement;
            if (fe == null)
            {
                // Marking the event handled suppresses the context menu when the click did not
                // land inside a tree item bound to a TargetModel.
                e.Handled = true;
                return;
            }

            var treeViewItem = fe.ParentOfType<RadTreeViewItem>();
            if (treeViewItem == null)
            {
                e.Handled = true;
                return;
            }

            var model = treeViewItem.DataContext as TargetModel;

            if (model == null)
            {
                e.Handled = true;
                return;
            }

            // A right click only ever checks the item and never unchecks it, then reloads bills so
            // the menu acts on the updated selection.
            model.IsChecked = true;
            treeViewItem.IsSelected = true;

            viewModel.GetWXBillList(viewModel.GetSelectedWXAccounts());
            // The relation item stays visible only when the model is not used and at most one
            // child is checked across all groups. For example, two checked accounts give a sum of
            // 2, which is greater than 1, so the item is hidden.
            mtRelation.Visibility = Visibility.Visible;
            if(model.IsUsed)
            {
                mtRelation.Visibility = Visibility.Collapsed;
            }
            else if(viewModel.WXTargetList.Sum(T=>T.Children.Count(C => C.IsChecked)) > 1)
            {
                mtRelation.Visibility = Visibility.Collapsed;
            }

        }

        //鼠标事件
        private void TreeBank_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as TargetWXBillViewModel;
            if (viewModel != null)
            {
                var fe = e.OriginalSource as FrameworkElement;
                if (fe == null)
                {
                    e.Handled = true;
                    return;
                }

                var checkBox = fe.ParentOfType<CheckBox>();
                if (checkBox != null)
                {
                    // Handling the click stops the checkbox's own toggle. Only the checkbox whose
                    // content is "全部" is processed here; clicks on any other checkbox fall through
                    // to the tree item toggle below.
                    e.Handled = true;
                    if (checkBox.Content != null && checkBox.Content.ToString() == "全部")
                    {
                        viewModel.IsAllChecked = !viewModel.IsAllChecked;

                        foreach (var item in viewModel.WXTargetList)
                        {
                            item.IsChecked = viewModel.IsAllChecked;
                        }

                        // Reloads with null rather than an account list after flipping every
                        // top-level item.
                        viewModel.GetWXBillList(null);

                        return;
                    }
                }
                else
                {
                    // Clicks on an expander toggle button or a scroll thumb keep their default
                    // behaviour.
                    if (fe.ParentOfType<System.Windows.Controls.Primitives.ToggleButton>() != null)
                        return;

                    if (fe.ParentOfType<System.Windows.Controls.Primitives.Thumb>() != null)
                        return;
                }

                var treeViewItem = fe.ParentOfType<RadTreeViewItem>();
                if (treeViewItem == null)
                {
                    e.Handled = true;
                    return;
                }

                var model = treeViewItem.DataContext as TargetModel;
                if (model == null)
                {
                    e.Handled = true;
                    return;
                }

                model.IsChecked = !model.IsChecked;

                //滚动到到节点可见
                treeBank.BringItemIntoView(treeBank.SelectedItem, new Point(0, 50));

                // Counts the children of every group. If 2, 1 and 4 children give 7 and seven
                // accounts are selected, the all-checked flag turns on; otherwise it turns off.
                int count = viewModel.WXTargetList.SelectMany(T => T.Children).Count();
                var lstAccounts = viewModel.GetSelectedWXAccounts();
                if (lstAccounts != null && lstAccounts.Count == count)
                {
                    viewModel.IsAllChecked = true;
                }
                else
                {
                    viewModel.IsAllChecked = false;
                }

                viewModel.GetWXBillList(lstAccounts);
            }
        }
        //删除
        private void MtDelete_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as TargetWXBillViewModel;
            if (viewModel == null)
                return;

            // Deletes bills for the currently checked accounts.
            viewModel.DeleteWXBillListCommandExecute(viewModel.GetSelectedWXAccounts());
        }

        //绑定关系人
        private void MtRelation_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as TargetWXBillViewModel;
            if (viewModel == null)
                return;

            // Binds a person using the selected tree model.
            viewModel.BindingPersonFromWXAccount(viewModel.GetSelectedTargetModel());
        }


        #endregion

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizes only after load, keeping the tree 10 units narrower than the border, so 410
            // gives 400.
            if (IsLoaded != false)
            {
                treeBank.Width = e.NewSize.Width - 10;
            }
        }
    }

}
