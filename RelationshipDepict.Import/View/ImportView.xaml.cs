/*
 * Code-behind for a file-import grid: removes the selected rows after the user confirms, then
 * recounts totals on the ImportViewModel, and on Ctrl+A selects every row whose match state equals
 * that of the current row.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// ImportView.xaml 的交互逻辑
    /// </summary>
    public partial class ImportView : UserControl
    {
        public ImportView()
        {
            InitializeComponent();
        }

        #region 事件

        /// <summary>
        /// 删除文件按钮事件
        /// </summary>
        private void VSvgBtnRemove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // An empty grid or an empty selection only shows a notice; nothing is removed and the
            // counts are left as they are.
            if (this.grdView.Items.Count == 0 || this.grdView.SelectedItems == null || this.grdView.SelectedItems.Count == 0)
            {
                ToolDialog.ShowInfo("请选择要删除的文件！");
                return;
            }

            if (!ToolDialog.ShowConfirm("确定要删除所选文件？"))
                return;

            // The selection is copied into an array first, because removing rows from Items
            // changes SelectedItems while it is being walked.
            var temp = new object[this.grdView.SelectedItems.Count];
            this.grdView.SelectedItems.CopyTo(temp, 0);
            foreach (var item in temp)
            {
                this.grdView.Items.Remove(item);
            }

            if (this.DataContext is ImportViewModel model)
            {
                // Both counts are recomputed from model.Files, not from the grid rows; for
                // example, 5 files with 3 in state 识别成功 give 3 and 5.
                model.SucessFilesCount = model.Files.Where(a => a.FileMatchState == FileMatchState.识别成功).Count();
                model.TotalFilesCount = model.Files.Count;
            }
        }

        #endregion

        #region 禁止grdView切换选中行
        private void GrdView_SelectionChanging(object sender, Telerik.Windows.Controls.SelectionChangingEventArgs e)
        {
            if (this.grdView.Items.Count == 0)
            { return; }

            IList items = this.grdView.SelectedItems;
            if (items == null)
                return;
        }
        #endregion

        #region 快捷键ctrl+A
        private void GrdView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Either Ctrl key and A must be held down while the grid receives the key press.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.A))
                {
                    //选择同一状态文件
                    try
                    {
                        if (!(sender is HGridView grid))
                            return;

                        // With no current row the method returns early, so Handled stays false and
                        // the grid's own Ctrl+A handling still runs.
                        if (!(grid.SelectedItem is ImportFileViewModel file))
                            return;

                        var state = file.FileMatchState;

                        var items = grid.Items;
                        if (items != null)
                        {
                            // The parallel query is ordered, so FirstOrDefault and LastOrDefault
                            // return the first and last rows in grid order with the current row's
                            // state.
                            var es = items.OfType<ImportFileViewModel>().AsParallel().AsOrdered();
                            var e1 = es.FirstOrDefault(a => a.FileMatchState == state);
                            var e2 = es.LastOrDefault(a => a.FileMatchState == state);
                            // Both are null only when no row has the state; the selection is then
                            // left as it is, but the key is still marked handled.
                            if (e1 != null && e2 != null)
                            {
                                // Only rows with the current row's state are selected; rows with
                                // another state that lie between e1 and e2 are left out.
                                grid.SelectedItems.Clear();
                                // ToList collects the matches before SelectedItems is changed, so
                                // the query is not enumerated while rows are being added.
                                foreach (var match in es.Where(a => a.FileMatchState == state).ToList())
                                    grid.SelectedItems.Add(match);
                            }
                        }
                        e.Handled = true;
                    }
                    catch (Exception ex)
                    {
                        // After an exception Handled stays false, so the key press passes on to
                        // later handlers.
                        ExceptionHelper.Show(ex);
                    }
                }
            }
        }
        #endregion
    }
}
