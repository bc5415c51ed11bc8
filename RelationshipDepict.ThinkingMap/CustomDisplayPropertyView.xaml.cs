/*
 * Backs a property panel that lists display items with check boxes, lets the user reorder them by
 * dragging, and picks the side an image docks to. Changes go out through bound commands: tick
 * changes to CustomDisplayChangeCommand, the renumbered list after a drop to
 * ShapeDynamicSortChangeCommand, and a chosen dock to ImgDockOrientationChangeCommand. Setting
 * DynamicLayoutItems or ImgDockOrientationSelected refreshes the list box or combo box through
 * property callbacks. Two flags gate events: LoadDockOrientationComplated blocks dock commands
 * while a callback sets the combo box, and the static IsFirstLoad lets the first check change
 * after a load or callback be swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Telerik.Windows.Controls;
using static RelationshipDepict.ThinkingMap.CustomDisplayPropertyView;
using Miverio.IA.Client.Windows;


namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// CustomDisplayPropertyView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDisplayPropertyView : UserControl
    {
        /// <summary>
        /// Gate read by ImgDockOrientationCommandExecute; it is false only while
        /// ImgDockOrientationChangedCallback runs, so selections that callback makes are not
        /// forwarded as user changes.
        /// </summary>
        public bool LoadDockOrientationComplated = true;
        /// <summary>
        /// Static, so every instance shares one flag: loading any instance or check box re-arms it,
        /// and the first Checked or Unchecked handled anywhere consumes it.
        /// </summary>
        private static bool IsFirstLoad = true;
        public CustomDisplayPropertyView()
        {
            // Assigned before InitializeComponent so the command exists when the XAML is built;
            // the property raises no change notification, so a later reassignment would not reach
            // bindings.
            ImgDockOrientationCommand = new HCommand(ImgDockOrientationCommandExecute);
            InitializeComponent();
        }

        /// <summary>
        /// 是否显示图片
        /// </summary>
        private bool _IsShowImage = true;
        public bool IsShowImage
        {
            get { return _IsShowImage; }

            set
            {
                _IsShowImage = value;
            }
        }

        /// <summary>
        /// 动态布局项
        /// </summary>
        public List<CustomDisplayItem> DynamicLayoutItems
        {
            get { return (List<CustomDisplayItem>)GetValue(DynamicLayoutItemsProperty); }
            set { SetValue(DynamicLayoutItemsProperty, value); }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty DynamicLayoutItemsProperty = DependencyProperty.Register(
            "DynamicLayoutItems",
            typeof(List<CustomDisplayItem>),
            typeof(CustomDisplayPropertyView),
            new PropertyMetadata(null, new PropertyChangedCallback(DynamicLayoutItemsChangedCallback))
        );

        /// <summary>
        /// 动态布局项CustomDisplay改变命令
        /// </summary>
        public ICommand CustomDisplayChangeCommand
        {
            get { return (ICommand)GetValue(CustomDisplayChangeCommandProperty); }
            set { SetValue(CustomDisplayChangeCommandProperty, value); }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty CustomDisplayChangeCommandProperty = DependencyProperty.Register(
            "CustomDisplayChangeCommand",
            typeof(ICommand),
            typeof(CustomDisplayPropertyView),
            new PropertyMetadata(null)
        );

        /// <summary>
        /// 动态布局子项勾选改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // The command gets the check box's Tag rather than its state, and this handler has no
            // first-load gate, unlike CheckBox_Checked.
            CustomDisplayChangeCommand?.Execute(cb.Tag);
        }

        /// <summary>
        /// 动态布局项改变的回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void DynamicLayoutItemsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when a different list reference is set; adding to or reordering the same
            // list does not call it again.
            var view = d as CustomDisplayPropertyView;

            if (view != null)
            {
                if (view.DynamicLayoutItems != null)
                {
                    // Ordered ascending by Sort without touching the source list; for Sort values
                    // 2, 0, 1 the box shows the items in order 0, 1, 2. OrderBy is deferred, so
                    // the box enumerates the query over the current list.
                    var list = view.DynamicLayoutItems.OrderBy(t => t.Sort);
                    view.SortListB.ItemsSource = list;
                    // An empty but non-null list still shows the panel; only null collapses it.
                    view.dataBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    view.SortListB.ItemsSource = null;
                    view.dataBorder.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 改变图片显示位置的命令
        /// </summary>
        public HCommand ImgDockOrientationCommand { get; set; }

        /// <summary>
        /// 改变图片显示位置的命令执行体
        /// </summary>
        public void ImgDockOrientationCommandExecute(object obj)
        {
            // Ignored while ImgDockOrientationChangedCallback is setting the combo box, so
            // restoring a bound value neither publishes a tracking event nor calls the change
            // command.
            if (obj != null && LoadDockOrientationComplated)
            {
                // Any argument that is not an ImgDynamicLayoutModel is dropped without effect.
                var model = obj as ImgDynamicLayoutModel;
                if (model != null)
                {
                    // A tracking event with fixed labels is published before the change is
                    // forwarded, so it is sent even when ImgDockOrientationChangeCommand is
                    // unbound.
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs
                    {
                        Argument = new HCommandTracking
                        {
                            ModuleType = "架构图",
                            EventOpera = "视图",
                            OperaType = "【照片显示位置】",
                        }
                    });
                    ImgDockOrientationChangeCommand?.Execute(model);
                }
            }
        }

        /// <summary>
        ///动态显示图片的Dock方位选中项
        /// </summary>
        public ImgDynamicLayoutModel ImgDockOrientationSelected
        {
            get { return (ImgDynamicLayoutModel)GetValue(ImgDockOrientationSelectedProperty); }
            set { SetValue(ImgDockOrientationSelectedProperty, value); }
        }
        /// <summary>
        /// 动态显示图片的Dock方位依赖属性
        /// </summary>
        public static readonly DependencyProperty ImgDockOrientationSelectedProperty = DependencyProperty.Register(
            "ImgDockOrientationSelected",
            typeof(ImgDynamicLayoutModel),
            typeof(CustomDisplayPropertyView),
            new PropertyMetadata(null, new PropertyChangedCallback(ImgDockOrientationChangedCallback))
        );

        /// <summary>
        /// 图片显示位置的可选项
        /// </summary>
        public List<ImgDynamicLayoutModel> ImgDockOrientationList { get; set; } = new List<ImgDynamicLayoutModel>()
        {new ImgDynamicLayoutModel(){ImgDockOrientation=Dock.Left},new ImgDynamicLayoutModel(){ImgDockOrientation=Dock.Top},new ImgDynamicLayoutModel(){ImgDockOrientation=Dock.Right},new ImgDynamicLayoutModel(){ImgDockOrientation=Dock.Bottom} };

        /// <summary>
        /// 动态显示图片的Dock方位改变的回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ImgDockOrientationChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Also registered for ShapeDynamicSortChangeCommandProperty, so setting that command
            // reruns this refresh from the current ImgDockOrientationSelected.
            var view = d as CustomDisplayPropertyView;

            if (view != null)
            {
                // Lowered for the whole refresh and raised at its end, so any
                // ImgDockOrientationCommandExecute call made during it returns without acting.
                view.LoadDockOrientationComplated = false;
                if (view.ImgDockOrientationSelected != null)
                {
                    view.ImgBorder.Visibility = Visibility.Visible;
                    // Matched by Dock value rather than reference, so a bound model that is a
                    // separate instance still selects one of the list's own entries; the list
                    // covers Left, Top, Right and Bottom, so any defined Dock finds a match.
                    view.ImgComboB.SelectedValue = view.ImgDockOrientationList.FirstOrDefault(t => t.ImgDockOrientation == view.ImgDockOrientationSelected.ImgDockOrientation);
                }
                else
                {
                    // A null selection hides the image section but leaves the combo box selection
                    // as it was.
                    view.ImgBorder.Visibility = Visibility.Collapsed;
                }
                view.LoadDockOrientationComplated = true;
                // Re-arms the first-change swallow, so the next Checked or Unchecked after any
                // refresh is treated as a load-time change.
                IsFirstLoad = true;
            }
        }

        /// <summary>
        /// 静态布局项改变命令
        /// </summary>
        public ICommand ImgDockOrientationChangeCommand
        {
            get { return (ICommand)GetValue(ImgDockOrientationChangeCommandProperty); }
            set { SetValue(ImgDockOrientationChangeCommandProperty, value); }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty ImgDockOrientationChangeCommandProperty = DependencyProperty.Register(
            "ImgDockOrientationChangeCommand",
            typeof(ICommand),
            typeof(CustomDisplayPropertyView),
            new PropertyMetadata(null)
        );


        /// <summary>
        /// 静态布局项拖动排序改变命令的依赖属性
        /// </summary>
        
        public static readonly DependencyProperty ShapeDynamicSortChangeCommandProperty = DependencyProperty.Register(
            "ShapeDynamicSortChangeCommand",
            typeof(ICommand),
            typeof(CustomDisplayPropertyView),
            new PropertyMetadata(null, new PropertyChangedCallback(ImgDockOrientationChangedCallback))
        );

        /// <summary>
        /// 静态布局项拖动排序改变命令
        /// </summary>
        public ICommand ShapeDynamicSortChangeCommand
        {
            get { return (ICommand)GetValue(ShapeDynamicSortChangeCommandProperty); }
            set { SetValue(ShapeDynamicSortChangeCommandProperty, value); }
        }

        /// <summary>
        /// 拖动列表预览事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SortListB_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Starts a drag only with the left button held and only from the item that is already
            // selected, so pressing on an unselected item selects it and the drag begins on a
            // later move.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point pos = e.GetPosition(this.SortListB);
                HitTestResult result = VisualTreeHelper.HitTest(this.SortListB, pos);
                if (result == null)
                    return;
                ListBoxItem item = result.VisualHit.GetVisualParent<ListBoxItem>();
                if (item == null || item.Content != SortListB.SelectedItem)
                    return;
                // The item is stored under its own type as the format, the key SortListB_Drop
                // reads back with GetData(typeof(CustomDisplayItem)); DoDragDrop runs until the
                // drop ends, so the drop handler runs inside this call.
                DataObject dataObj = new DataObject(item.Content as CustomDisplayItem);
                DragDrop.DoDragDrop(SortListB, dataObj, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// 拖动列表中放下的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SortListB_Drop(object sender, DragEventArgs e)
        {
            Point pos = e.GetPosition(SortListB);
            HitTestResult result = VisualTreeHelper.HitTest(SortListB, pos);
            if (result == null)
                return;

            // Data from any other source or format yields null and is ignored.
            CustomDisplayItem sourceData = e.Data.GetData(typeof(CustomDisplayItem)) as CustomDisplayItem;
            if (sourceData == null)
                return;

            ListBoxItem item = result.VisualHit.GetVisualParent<ListBoxItem>();
            if (item == null)
                return;


            CustomDisplayItem destData = item.Content as CustomDisplayItem;
            // Dropping an item on itself leaves the order unchanged and sends no command.
            if (destData == sourceData)
                return;

            List<CustomDisplayItem> ItemList = new List<CustomDisplayItem>();
            // Copies the displayed order, which after the first drop is the list assigned below
            // rather than the sorted query.
            foreach (var listItem in SortListB.ItemsSource)
            {
                ItemList.Add(listItem as CustomDisplayItem);
            }
            ItemList.Remove(sourceData);

            // The source lands just after the target: with A,B,C,D (Sort 0 to 3), dropping A on C
            // removes A to give B,C,D, IndexOf(C)+1 is 2, and A is inserted there giving B,C,A,D;
            // dropping D on C gives index 3, equal to Count, so D is appended and the order is
            // unchanged. No drop places an item first.
            int destIndex = ItemList.IndexOf(destData) + 1;
            if (destIndex >= ItemList.Count)
                ItemList.Add(sourceData);
            else
                ItemList.Insert(destIndex, sourceData);

            // Sort is rewritten as 0 to Count-1 on the same item objects, so the items inside
            // DynamicLayoutItems carry the new order too.
            for (int i = 0; i < ItemList.Count; i++)
            {
                ItemList[i].Sort = i;
            }

            // Only the box's source is replaced; DynamicLayoutItems keeps its old list reference,
            // so its changed callback does not run.
            SortListB.ItemsSource = ItemList;

            // The command receives the new list in its renumbered order.
            ShapeDynamicSortChangeCommand?.Execute(ItemList);

        }

        /// <summary>
        /// 开始拖住列表的画笔边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_DragEnter(object sender, DragEventArgs e)
        {
            // Marks the drop position by turning the PositionBorder among the StackPanel's direct
            // children red; nested borders are not searched.
            foreach (var item in (sender as StackPanel).Children)
            {
                var border = item as Border;
                if (border != null && border.Name == "PositionBorder")
                {
                    border.BorderBrush=Brushes.Red;
                }
            }
        }

        /// <summary>
        /// 结束拖住列表的画笔边框隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_DragLeave(object sender, DragEventArgs e)
        {
            foreach (var item in (sender as StackPanel).Children)
            {
                var border = item as Border;
                if (border != null && border.Name == "PositionBorder")
                {
                    border.BorderBrush = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// 释放拖动列表的画笔边框隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_Drop(object sender, DragEventArgs e)
        {
            // A completed drop raises Drop instead of DragLeave on this element, so the highlight
            // set in Border_DragEnter is cleared here as well.
            foreach (var item in (sender as StackPanel).Children)
            {
                var border = item as Border;
                if (border != null && border.Name == "PositionBorder")
                {
                    border.BorderBrush = Brushes.Transparent;
                }
            }
        }
    
        /// <summary>
        /// 判断是否第一次加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // While IsFirstLoad is set, the flag is consumed and the change swallowed unless the
            // diagram's first selected item has an ImgDynamicLayout style whose IsShowImage is
            // false; in that one case the event still reaches the command. With no
            // OrgDiagramViewModel, no selection or no such style, it is swallowed.
            if (IsFirstLoad)
            {
                var view = DataContext as OrgDiagramViewModel;
                if (view!=null)
                {
                    var team = view.DiagramSource.SelectedItems.FirstOrDefault();
                    if (team != null)
                    {
                        // The style entry is read under the key ImgDynamicLayout, and a value that
                        // is not an ImgDynamicLayoutModel counts as missing.
                        var img = team.Styles["ImgDynamicLayout"] as ImgDynamicLayoutModel;
                        if (img != null)
                        {
                            if (img.IsShowImage == false)
                            {
                                IsFirstLoad = false;
                            }
                            else
                            {
                                IsFirstLoad = false;
                                return;
                            }
                        }
                        else
                        {
                            IsFirstLoad = false;
                            return;
                        }
                    }
                    else
                    {
                        IsFirstLoad = false;
                        return;
                    }
                }
                else
                {
                    IsFirstLoad = false;
                    return;
                }

            }
            CheckBox cb = sender as CheckBox;
            CustomDisplayChangeCommand?.Execute(cb.Tag);
        }

        /// <summary>
        /// 判断是否第一次加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // The first Unchecked after a re-arm is always swallowed, with no check of the
            // selected item's image setting.
            if (IsFirstLoad)
            {
                IsFirstLoad = false;
                return;
            }
            CheckBox cb = sender as CheckBox;
            CustomDisplayChangeCommand?.Execute(cb.Tag);
        }

        /// <summary>
        /// Re-arms the shared flag on load, so the next check change from any instance is handled
        /// as a load-time one.
        /// </summary>
        private void its_Loaded(object sender, RoutedEventArgs e)
        {
            IsFirstLoad = true;
        }

        /// <summary>
        /// Every check box that loads sets the flag again, so a change is swallowed only if no
        /// other change has consumed the flag since the latest load.
        /// </summary>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            IsFirstLoad = true;
        }
    }
}
