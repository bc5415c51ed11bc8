/*
 * Turns mouse actions on the phone tree into check-state changes on the TargetModel nodes owned by
 * the TargetPhoneViewModel in DataContext, then asks that view model to filter its cached call
 * records down to the checked numbers. A left press toggles either the "全部" checkbox or the node
 * under the pointer, and keeps the all-checked flag in step with the leaves. Opening the context
 * menu checks the right-clicked node and shows the relation item only for a single unused number.
 * Menu clicks hand the current checked numbers to the view model's delete and bind methods, and
 * every handler returns early when DataContext is not that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Collections.Generic;
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// TargetPhoneView.xaml 的交互逻辑
    /// </summary>
    public partial class TargetPhoneView : UserControl
    {

        public TargetPhoneView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The node under the pointer is checked and selected before the menu shows, so Delete and
        /// Relation act on it; setting e.Handled when no tree item or TargetModel is found keeps
        /// the menu from opening over empty space.
        /// </summary>
        private void TreePhone_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var viewmodel = this.DataContext as TargetPhoneViewModel;
            if (viewmodel == null)
                return;
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                e.Handled = true;
                return;
            }
            //记录右键菜单实际的数据源
           var treeitem = element.ParentOfType<RadTreeViewItem>();
            if (treeitem == null)
            {
                e.Handled = true;
                return;
            }

            var target = treeitem.DataContext as TargetModel;
            if (target == null)
            {
                e.Handled = true;
                return;
            }

            target.IsChecked = true;
            treeitem.IsSelected = true;

            mtRelation.Visibility = Visibility.Visible;
            viewmodel.GetPhoneDetails(viewmodel.GetSelectedPhones());
            // Counts checked leaves across all groups, e.g. one checked number in each of two
            // groups gives 2, which hides the relation item because binding uses only the first
            // checked number.
            int selectedCount = viewmodel.PhoneTargetList.Sum(T => T.Children.Count(C => C.IsChecked));
            if (target.IsUsed || selectedCount > 1)
                this.mtRelation.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Handled in the preview phase so this code owns the check state; marking checkbox presses
        /// handled stops the checkbox from toggling itself a second time.
        /// </summary>
        private void TreePhone_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewmodel = this.DataContext as TargetPhoneViewModel;
            if (viewmodel != null)
            {
                var element = e.OriginalSource as FrameworkElement;
                if (element == null)
                {
                    e.Handled = true;
                    return;
                }
                var checkbox = element.ParentOfType<CheckBox>();
                if (checkbox != null)
                {
                    e.Handled = true;
                    if (checkbox.Content != null && checkbox.Content.ToString() == "全部")
                    {
                        // The new flag is copied onto each top-level group, and the detail list is
                        // then rebuilt from whatever leaves read as checked.
                        viewmodel.IsAllChecked = !viewmodel.IsAllChecked;
                        foreach (var item in viewmodel.PhoneTargetList)
                        {
                            item.IsChecked = viewmodel.IsAllChecked;
                        }
                        viewmodel.GetPhoneDetails(viewmodel.GetSelectedPhones());
                        return;
                    }
                }
                else
                {
                    // Presses on the expander toggle or a scrollbar thumb return unhandled so
                    // expanding and scrolling keep working; presses on any other checkbox fall
                    // through and toggle their node below.
                    if (element.ParentOfType<ToggleButton>() != null
                       || element.ParentOfType<Thumb>() != null)
                    {
                        return;
                    }
                }
                var treeitem = element.ParentOfType<RadTreeViewItem>();
                if (treeitem == null)
                {
                    e.Handled = true;
                    return;
                }

                var target = treeitem.DataContext as TargetModel;
                if (target == null)
                {
                    e.Handled = true;
                    return;
                }

                target.IsChecked = !target.IsChecked;
                this.treePhone.BringItemIntoView(this.treePhone.SelectedItem, new System.Windows.Point(0, 50));

                // Total leaf count, e.g. groups holding 2, 1 and 4 numbers give 7; checking the
                // seventh makes the phone list match and turns the all box on.
                int count = viewmodel.PhoneTargetList.SelectMany(T => T.Children).Count();

                List<string> phones = viewmodel.GetSelectedPhones();

                //处理全选；
                if (phones != null && phones.Count == count)
                {
                    viewmodel.IsAllChecked = true;
                }
                else
                {
                    viewmodel.IsAllChecked = false;
                }
                viewmodel.GetPhoneDetails(phones);
            }
        }

        private void MtDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewmodel = this.DataContext as TargetPhoneViewModel;
            if (viewmodel == null)
                return;
            // Sends every checked number; the view model alerts when the list is empty.
            viewmodel.DeletePhoneDetailsCommandExecute(viewmodel.GetSelectedPhones());
           
        }

        private void MtRelation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewmodel = this.DataContext as TargetPhoneViewModel;
            if (viewmodel == null)
                return;
            // Only the first checked leaf, in tree order, is bound.
            viewmodel.BindingPersonFromPhone(viewmodel.GetSelectedTargetModel());
        }

        private void Border_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Once loaded, keeps the tree 10 pixels narrower than its border.
            if (this.IsLoaded)
            {
                this.treePhone.Width = e.NewSize.Width - 10;
            }
        }

    }
}
