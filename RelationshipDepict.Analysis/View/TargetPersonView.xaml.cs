/*
 * Code-behind for a view of bank card grids that turns right clicks and tag commands into calls on
 * TargetPersonViewModel.AddTagsCommand. The mouse-down handlers select the row under a right
 * click. They then show or hide context menu items by the clicked column and store a list of tag
 * models for the selected rows as the CommandParameter of the "添加对象标签" item. InnerAddTagsCommand
 * accepts those lists, or a grid, panel or cell element, and forwards them to the view model. When
 * a nested grid is bound to a BankCardStaticModel, the tags of its child rows are fetched in a
 * task and attached to each child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Collections.ObjectModel;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using RelationshipDepict.Dto;
using System.Threading.Tasks;
using RelationshipDepict.Interface;
using RelationshipDepict.Analysis.Utils;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// TargetPersonView.xaml 的交互逻辑
    /// </summary>
    public partial class TargetPersonView : UserControl
    {
        /// <summary>
        /// Backing dependency property of InnerAddTagsCommand; the constructor sets it to a
        /// DelegateCommand, so any value set later replaces that command.
        /// </summary>
        public static readonly DependencyProperty InnerAddTagsCommandProperty = DependencyProperty.Register("InnerAddTagsCommand", typeof(ICommand), typeof(TargetPersonView), new PropertyMetadata(null));
        public TargetPersonView()
        {
            InitializeComponent();
            InnerAddTagsCommand = new DelegateCommand(OnInnerAddTagsCommandExecute);
        }

        /// <summary>
        /// Forwards to the DataContext's AddTagsCommand, choosing by parameter type. Card or person
        /// tag lists are passed on unchanged. A Grid or StackPanel inside a grid row sends that
        /// row's BankCardStaticModel as a one-item list. An HGridView sends its SelectedItems. A
        /// null parameter, a DataContext that is not a TargetPersonViewModel, any other type, or an
        /// empty selection does nothing.
        /// </summary>
        private void OnInnerAddTagsCommandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var model = DataContext as TargetPersonViewModel;
            if (model == null)
            {
                return;
            }
            //根据Tag自定义泛型，选择执行类型
            if (obj is List<BankCardFormCardTagModel> ModelCardTags)
            {
                model.AddTagsCommand?.Execute(ModelCardTags);
            }
            else if (obj is List<BankCardFormPersonTagModel> ModelPersonTags)
            {
                model.AddTagsCommand?.Execute(ModelPersonTags);
            }
            else if (obj is Grid i)
            {
                // The element must sit inside a GridViewRow whose DataContext is a
                // BankCardStaticModel; rows holding other data send nothing.
                var element = i.ParentOfType<GridViewRow>();
                if (element != null && element.DataContext != null)
                {
                    if (element.DataContext is BankCardStaticModel ModelCards)
                    {
                        model.AddTagsCommand?.Execute(new List<BankCardStaticModel>() { ModelCards });
                    }
                }
            }
            else if (obj is StackPanel sp)
            {
                var sElement = sp.ParentOfType<GridViewRow>();
                if (sElement != null && sElement.DataContext != null)
                {
                    if (sElement.DataContext is BankCardStaticModel ModelCards)
                    {
                        model.AddTagsCommand?.Execute(new List<BankCardStaticModel>() { ModelCards });
                    }
                }
            }
            else if (obj is HGridView gridView)
            {
                if (gridView.SelectedItems.Any() == false)
                {
                    return;
                }

                // The grid's own SelectedItems collection is passed by reference, so the command
                // sees the selection as it is when it executes.
                model.AddTagsCommand?.Execute(gridView.SelectedItems);
            }
        }

        public ICommand InnerAddTagsCommand
        {
            get { return (ICommand)GetValue(InnerAddTagsCommandProperty); }
            set { SetValue(InnerAddTagsCommandProperty, value); }
        }

        /// <summary>
        /// Finds the row from e.Source rather than e.OriginalSource and selects it, so a context
        /// menu opened by this click refers to that row.
        /// </summary>
        private void RadGridView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = e.Source as FrameworkElement;
            if (element == null)
                return;

            GridViewRow row = element.ParentOfType<GridViewRow>();
            if (row == null)
                return;

            row.IsSelected = true;
        }

        /// <summary>
        /// Sends the current selection of gridAssets to AddTagsCommand. Nothing happens without a
        /// selection or when the DataContext is not a TargetPersonViewModel.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!gridAssets.SelectedItems.Any())
            {
                return;
            }
            var context = DataContext as TargetPersonViewModel;
            context?.AddTagsCommand?.Execute(gridAssets.SelectedItems);
        }

        /// <summary>
        /// On a right click over an unselected row, SelectedItem is set to null before the row is
        /// selected. A right click on a row that is already selected leaves a multi-row selection
        /// untouched, and left clicks change nothing here.
        /// </summary>
        private void GridView_PreviewMouseDown2(object sender, MouseButtonEventArgs e)
        {
            var gridview = sender as HGridView;
            if (gridview == null)
            {
                return;
            }
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return;
            }
            GridViewRow row = element.ParentOfType<GridViewRow>();
            if (row == null)
            {
                return;
            }
            if (e.RightButton == MouseButtonState.Pressed && row.IsSelected.Equals(false))
            {
                gridview.SelectedItem = null;
                row.IsSelected = true;
            }
        }

        /// <summary>
        /// Runs only when the grid is bound to a BankCardStaticModel whose Children list exists and
        /// is not empty; every earlier check returns quietly.
        /// </summary>
        private void HGridView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            var grid = sender as HGridView;
            if (grid == null)
            {
                return;
            }

            var cardModel = grid.DataContext as BankCardStaticModel;
            if (cardModel == null)
            {
                return;
            }

            var detailModelList = cardModel.Children;
            if (detailModelList == null)
            {
                return;
            }

            if (detailModelList.Any() == false)
            {
                return;
            }

            // Started with Task.Factory.StartNew, so the handler returns before the tags arrive;
            // the children are updated from inside that task.
            Task.Factory.StartNew(() =>
            {
                var firstDetail = detailModelList.FirstOrDefault();
                if (firstDetail == null)
                {
                    return;
                }
                // All child Ids are sent as tag values under the first child's TaskId, so one
                // lookup covers every child.
                var tempTaskId = firstDetail.TaskId;
                var tempTagList = detailModelList.Select(t => t.Id).ToList();
                var taglistresult = Miverio.IA.Client.Controls.CustomTagClient.Instance.GetTagsByTagValues(tempTaskId, tempTagList);
                if (taglistresult != null && taglistresult.Count > 0)
                {

                    // Each child is matched to a result whose tagValue equals its Id. For children
                    // A, B and C with results for A and C, A and C get TagValue and a TagObject
                    // built from that result's tags, while B keeps what it had. When there are no
                    // results, no child is touched.
                    foreach (var model in detailModelList)
                    {
                        //标签添加备注
                        var newcardmodel = taglistresult.FirstOrDefault(t => t.tagValue == model.Id);

                        if (newcardmodel != null)
                        {
                            model.TagValue = model.Id;
                            model.TagObject = new Miverio.IA.Client.Controls.TagsModel
                            {
                                Tags = new ObservableCollection<Miverio.IA.Client.Controls.CustomTagModel>(newcardmodel.Tags)
                            };
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Prepares the context menu for a right click. It selects the clicked row, then uses the
        /// column header and row data to decide which MenuItems show and what "添加对象标签" carries.
        /// Other buttons do nothing, and any exception is logged through ExceptionHelper instead of
        /// leaving the handler.
        /// </summary>
        private void GridView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var gridview = sender as HGridView;
                if (gridview == null)
                {
                    return;
                }

                if (e.RightButton == MouseButtonState.Pressed)
                {
                    if (!(e.OriginalSource is FrameworkElement))
                    {
                        return;
                    }
                    // The point is relative to this UserControl, which is also the root passed to
                    // PhoneTestHelper.HitTestFirstItem to find the GridViewCell under the pointer.
                    Point pt = e.GetPosition(this);

                    FrameworkElement element = e.OriginalSource as FrameworkElement;
                    if (element == null)
                    {
                        return;
                    }
                    GridViewRow row = element.ParentOfType<GridViewRow>();

                    GridViewCell cell = PhoneTestHelper.HitTestFirstItem<GridViewCell>(this, pt);

                    if (row != null)
                    {
                        // An unselected row replaces the whole selection of the HGridView found
                        // above the clicked element. A row that is already selected keeps a
                        // multi-row selection, so the tag list built below covers all of its rows.
                        if (row.IsSelected.Equals(false))
                        {
                            element.ParentOfType<HGridView>().SelectedItems.Clear();
                            row.IsSelected = true;
                        }
                    }
                    else
                    {
                        // A click outside any row collapses every menu item while the menu is
                        // visible, so the menu that opens is empty.
                        if (gridview.ContextMenu.Visibility == Visibility.Visible)
                        {

                            foreach (var item in gridview.ContextMenu.Items)
                            {
                                if (item is MenuItem)
                                {
                                    (item as MenuItem).Visibility = Visibility.Collapsed;
                                }
                            }


                        }
                    }
                    // The steps below need a ContextMenu; without one the handler stops before
                    // looking at the cell.
                    if (gridview.ContextMenu == null)
                    {
                        return;
                    }
                    // The header text of the clicked cell's column picks the case. The three named
                    // cases need a BankCardFormDetailsModel row and return once the menu is set;
                    // any other row type falls through to the BankCardStaticModel block after the
                    // switch.
                    if (cell != null && cell.Column != null)
                    {
                        BankCardFormDetailsModel selectedDetailsModel = (cell.DataContext as BankCardFormDetailsModel);
                        switch (cell.Column.Header as string)
                        {
                            case "本方账卡号":
                                if (selectedDetailsModel != null)
                                {
                                    foreach (var item in gridview.ContextMenu.Items)
                                    {
                                        if (item is MenuItem)
                                        {
                                            var menuItemModel = (item as MenuItem);

                                            menuItemModel.Visibility = Visibility.Visible;

                                            // Every item was just made visible and is collapsed
                                            // again unless it is "添加对象标签" and the row has a
                                            // MasterAccount, so at most that one item stays. The
                                            // list holds the MasterBankCardTagModel of each
                                            // selected BankCardFormDetailsModel row; selected rows
                                            // of other types are skipped.
                                            if (menuItemModel.Header.ToString() == "添加对象标签" && !string.IsNullOrEmpty(selectedDetailsModel.MasterAccount))
                                            {
                                                //选中多行
                                                var rows = gridview.SelectedItems as IEnumerable<object>;
                                                if (rows != null && rows.Count() > 0)
                                                {
                                                    var result = new List<BankCardFormCardTagModel>();
                                                    foreach (var rowItem in rows)
                                                    {
                                                        var _selectedDetailsModel = (rowItem as BankCardFormDetailsModel);
                                                        if (_selectedDetailsModel != null)
                                                        {
                                                            result.Add(_selectedDetailsModel.MasterBankCardTagModel);
                                                        }
                                                    }

                                                    // With nothing selected, CommandParameter is not
                                                    // reassigned and keeps the list from an earlier
                                                    // right click.
                                                    menuItemModel.CommandParameter = result;
                                                }
                                            }
                                            else
                                            {
                                                menuItemModel.Visibility = Visibility.Collapsed;
                                            }
                                        }
                                    }
                                    return;
                                }
                                break;
                            case "账户名称":
                                if (selectedDetailsModel != null)
                                {
                                    foreach (var item in gridview.ContextMenu.Items)
                                    {
                                        if (item is MenuItem)
                                        {
                                            var MasterPersonMenuItem = (item as MenuItem);
                                            // Here the tag item shows only when the row's
                                            // PersonTagModel exists with a non-empty Id. The list
                                            // collects the PersonTagModel of each selected detail
                                            // row, which is the person tag list type that
                                            // OnInnerAddTagsCommandExecute forwards.
                                            if (MasterPersonMenuItem.Header.ToString() == "添加对象标签" && selectedDetailsModel.PersonTagModel != null && !string.IsNullOrEmpty(selectedDetailsModel.PersonTagModel.Id))
                                            {
                                                MasterPersonMenuItem.Visibility = Visibility.Visible;

                                                //选中多行
                                                var rows = gridview.SelectedItems as IEnumerable<object>;
                                                if (rows != null && rows.Count() > 0)
                                                {
                                                    var result = new List<BankCardFormPersonTagModel>();
                                                    foreach (var rowItem in rows)
                                                    {
                                                        var _selectedDetailsModel = (rowItem as BankCardFormDetailsModel);
                                                        if (_selectedDetailsModel != null)
                                                        {
                                                            result.Add(_selectedDetailsModel.PersonTagModel);
                                                        }
                                                    }

                                                    MasterPersonMenuItem.CommandParameter = result;
                                                }
                                            }
                                            else
                                            {
                                                MasterPersonMenuItem.Visibility = Visibility.Collapsed;
                                            }
                                        }
                                    }

                                    return;
                                }
                                break;
                            case "交易对手账卡号":
                                if (selectedDetailsModel != null)
                                {
                                    foreach (var item in gridview.ContextMenu.Items)
                                    {
                                        if (item is MenuItem)
                                        {
                                            var menuItemModel = (item as MenuItem);
                                            // Works like the own-account case, but the tag item
                                            // depends on OtherAccountNumber and the list collects
                                            // each selected row's OtherBankCardTagModel.
                                            if (menuItemModel.Header.ToString() == "添加对象标签" && !string.IsNullOrEmpty(selectedDetailsModel.OtherAccountNumber))
                                            {
                                                menuItemModel.Visibility = Visibility.Visible;

                                                //选中多行
                                                var rows = gridview.SelectedItems as IEnumerable<object>;
                                                if (rows != null && rows.Count() > 0)
                                                {

                                                    var result = new List<BankCardFormCardTagModel>();
                                                    foreach (var rowItem in rows)
                                                    {
                                                        var _selectedDetailsModel = (rowItem as BankCardFormDetailsModel);
                                                        if (_selectedDetailsModel != null)
                                                        {
                                                            result.Add(_selectedDetailsModel.OtherBankCardTagModel);
                                                        }
                                                    }

                                                    menuItemModel.CommandParameter = result;
                                                }
                                            }
                                            else
                                            {
                                                menuItemModel.Visibility = Visibility.Collapsed;
                                            }
                                        }
                                    }
                                    return;
                                }
                                break;
                            default:
                                // For any other column the tag item is hidden and every other item
                                // is shown. Each item is cast to MenuItem before its Header is
                                // read.
                                for (int i = 0; i < gridview.ContextMenu.Items.Count; i++)
                                {
                                    var menuItemModel = (gridview.ContextMenu.Items[i] as MenuItem);
                                    //移除其他右键操作功能。放置非法右键执行命令无效
                                    if (menuItemModel.Header.ToString() == "添加对象标签")
                                    {
                                        menuItemModel.Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        menuItemModel.Visibility = Visibility.Visible;
                                    }
                                }
                                break;
                        }

                        {
                            // Reached for the default case, or when a named column's row is not a
                            // BankCardFormDetailsModel. For a BankCardStaticModel under "交易对手账卡号",
                            // the tag item shows when the card has a non-empty Id.
                            var cardModel = (cell.DataContext as BankCardStaticModel);
                            if (cardModel != null && (cell.Column.Header).ToString() == "交易对手账卡号")
                            {
                                foreach (var item in gridview.ContextMenu.Items)
                                {
                                    if (item is MenuItem)
                                    {
                                        var menuItemModel = (item as MenuItem);
                                        if (menuItemModel.Header.ToString() == "添加对象标签" && !string.IsNullOrEmpty(cardModel.Id))
                                        {
                                            menuItemModel.Visibility = Visibility.Visible;

                                            //选中多行
                                            var rows = gridview.SelectedItems as IEnumerable<object>;
                                            if (rows != null && rows.Count() > 0)
                                            {
                                                var result = new List<BankCardFormCardTagModel>();
                                                foreach (var item2 in rows)
                                                {
                                                    var _selectedDetailsModel = (item2 as BankCardStaticModel);
                                                    if (_selectedDetailsModel != null)
                                                    {
                                                        // Each selected BankCardStaticModel becomes a new
                                                        // BankCardFormCardTagModel. Its Id and TagValue are
                                                        // both the card Id, and it carries the card's
                                                        // AccountNumber and TaskId.
                                                        result.Add(new BankCardFormCardTagModel()
                                                        {
                                                            Id = _selectedDetailsModel.Id,
                                                            //主账卡号
                                                            Account = _selectedDetailsModel.AccountNumber,
                                                            TagValue = _selectedDetailsModel.Id,
                                                            TaskId = _selectedDetailsModel.TaskId
                                                        });
                                                    }
                                                }
                                                menuItemModel.CommandParameter = result;
                                            }
                                        }
                                        else
                                        {
                                            menuItemModel.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no cell under the pointer, every menu item is collapsed while the
                        // menu is visible.
                        if (gridview.ContextMenu.Visibility == Visibility.Visible)
                        {
                            foreach (var item in gridview.ContextMenu.Items)
                            {
                                if (item is MenuItem)
                                {
                                    (item as MenuItem).Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

    }
}
