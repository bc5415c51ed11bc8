/*
 * Supports the main diagram view with resizable side panels, text boxes that commit their edits,
 * and drag-and-drop reordering of a list. Splitter drags change the width of the splitter's parent
 * Grid, limited by that Grid's MinWidth and MaxWidth. Each text box handler runs the ICommand
 * stored in the box's Tag, with the argument true. Dropping one list item onto another moves it
 * inside MainViewModel.DiagramList, sets every item's Sort to its new index, and passes the
 * reordered list to DropCommand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using ICommand = System.Windows.Input.ICommand;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resizes the Grid that directly contains the splitter, so the splitter has to sit inside
        /// the Grid whose width it controls.
        /// </summary>
        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // An exception here is swallowed, so a sender that is not a GridSplitter inside a Grid
            // just makes the drag do nothing.
            try
            {
                GridSplitter hSpltiter = sender as GridSplitter;
                Grid targetGrid = hSpltiter.Parent as Grid;
                double targetWidth = targetGrid.Width;


                // A left-aligned splitter shrinks the grid as it moves right: with a width of 300
                // and a HorizontalChange of 20, the new width is 280. A right-aligned splitter
                // grows it by the same amount, and any other alignment leaves the width unchanged.
                if (hSpltiter.HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
                {
                    targetWidth -= (double)e.HorizontalChange;

                }
                else if (hSpltiter.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
                {
                    targetWidth += (double)e.HorizontalChange;
                }

                // The result is clamped, so a drag past either limit sets the width to MinWidth or
                // MaxWidth.
                if (targetWidth < targetGrid.MinWidth)
                {
                    targetGrid.Width = targetGrid.MinWidth;
                }
                else if (targetWidth > targetGrid.MaxWidth)
                {
                    targetGrid.Width = targetGrid.MaxWidth;
                }
                else
                {
                    targetGrid.Width = targetWidth;
                }

            }
            catch (Exception)
            {



            }

        }

        /// <summary>
        /// The handlers below let the box commit its value through the Tag command when it loses
        /// focus or Enter is pressed. A box whose Tag is not an ICommand does nothing.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ICommand command = (sender as TextBox).Tag as ICommand;
            if (command != null)
            {
                command.Execute(true);
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits without moving focus, so the value can be committed again when focus
            // later leaves.
            if (e.Key == Key.Return)
            {
                ICommand command = (sender as TextBox).Tag as ICommand;
                if (command != null)
                {
                    command.Execute(true);
                }
            }
        }

        private void TextBox_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void TextBox_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when keyboard focus is lost (NewValue false), not when it is gained.
            if (!(bool)e.NewValue)
            {
                ICommand command = (sender as TextBox).Tag as ICommand;
                if (command != null)
                {
                    command.Execute(true);
                }
            }



        }


        /// <summary>
        /// Double clicks and presses that come from a Button inside the item start no drag.
        /// </summary>
        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                return;
            }
            if (e.Source is Button)
            {
                return;
            }
            ListBoxItem list = sender as ListBoxItem;
            // WPF's DoDragDrop blocks until the drag ends, so the item is selected only after the
            // drop or cancel.
            DragDrop.DoDragDrop(list, list.DataContext, DragDropEffects.Move);
            list.IsSelected = true;
        }

        /// <summary>
        /// The dropped ChartItem and the item under the pointer are both looked up by reference in
        /// DiagramList. Nothing happens unless the view model, the list and both items exist.
        /// </summary>
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {

            //图表对象
            ChartItem source = e.Data.GetData(typeof(ChartItem)) as ChartItem;
            //拖动的最终位置目标
            ChartItem target = (sender as ListBoxItem).DataContext as ChartItem;
            //主视图模型
            MainViewModel mainView = (MainViewModel)this.DataContext;
            //对象集合
            var dataSource = mainView?.DiagramList;
            if (dataSource != null && source != null && target != null)
            {
                var sourceNum = dataSource.IndexOf(source);
                var targetNum = dataSource.IndexOf(target);
                List<ChartItem> neworderIndex;
                // When dragging down, the source goes in after the target, then its old slot is
                // removed. Its index is still valid because the source comes earlier. For example,
                // in [A,B,C,D], dropping A on C gives [A,B,C,A,D] and then [B,C,A,D].
                if (targetNum > sourceNum)
                {
                    //插入的数据
                    dataSource.Insert(targetNum + 1, source);
                    //移除拖动的数据
                    dataSource.RemoveAt(sourceNum);
                }
                else
                {
                    // When dragging up, inserting at the target pushes the source to sourceNum +
                    // 1, and that slot is removed. Dropping D on B in [A,B,C,D] gives [A,D,B,C,D]
                    // and then [A,D,B,C]. Dropping an item on itself leaves the order unchanged.
                    var newNum = (sourceNum + 1);
                    if (dataSource.Count + 1 > newNum)
                    {
                        dataSource.Insert(targetNum, source);
                        dataSource.RemoveAt(newNum);
                    }
                }
                neworderIndex = new List<ChartItem>();
                // Every item gets its position as its Sort value and is passed to DropCommand.
                for (int i = 0; i < dataSource.Count; i++)
                {
                    dataSource[i].Sort = i;
                    neworderIndex.Add(dataSource[i]);
                }
                // DropCommand gets the complete new order, not only the moved item.
                mainView?.DropCommand.Execute(neworderIndex);
            }

        }

        private void del_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from bubbling to ancestor handlers that do not
            // ask for handled events.
            e.Handled = true;
        }
    }
}
