/*
 * Shared engine for paged list screens over one BaseManageModel type. The constructor binds every
 * command to a handler here. Searching, paging and resetting all reload through RefreshDoWork,
 * which calls the subclass's GetItemSourceByCondition on a worker thread and replaces ItemSource
 * with the result. Add, edit, single and multi delete, and import pass the chosen rows to abstract
 * hooks after their checks. Copy and export read the RadGridView passed as the command parameter.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace RelationshipDepict
{
    public abstract class BaseManageViewModel<TModel> : DataPageBaseViewModel where TModel : BaseManageModel
    {
        private ObservableCollection<TModel> itemSource;

        public ObservableCollection<TModel> ItemSource
        {
            get
            {
                return itemSource;
            }
            set
            {
                itemSource = value;
                OnPropertyChanged("ItemSource");
            }
        }

        public BaseManageViewModel()
        {
            EditCommand = new DelegateCommand(EditCommandExecuted);
            AddCommand = new DelegateCommand(AddCommandExecuted);
            SearchCommand = new DelegateCommand(SearchCommandExecuted);
            DeleteCommand = new DelegateCommand(DeleteCommandExecuted);
            MutilDeleteCommand = new DelegateCommand(MutilDeleteCommandExecuted);
            ResetCommand = new DelegateCommand(ResetCommandExecuted);
            ImportCommand = new DelegateCommand(ImportCommandExecuted);
            PageChangedCommand = new DelegateCommand(PageChangedCommandExecuted);
            CopyingCommand = new DelegateCommand(CopyingCommandExecuted);
        }

        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void CopyingCommandExecuted(object obj)
        {
            // Writes one line per selected row using each model's ToString, so the row format is
            // set by the model. Two area codes give "A1,North,\r\nB2,South,\r\n" with a trailing
            // newline. Clipboard errors are logged, not shown.
            try
            {
                RadGridView radGridView = obj as RadGridView;
                if (radGridView == null)
                    return;
                if (radGridView.SelectedItems == null)
                    return;
                if (radGridView.SelectedItems.Count == 0)
                    return;
                DataObject keysDataObject = new DataObject();
                ObservableCollection<object> items = radGridView.SelectedItems;
                StringBuilder sbText = new StringBuilder();
                for (int i = 0; i < items.Count; i++)
                {
                    sbText.Append(items[i].ToString()).Append(Environment.NewLine);
                }
                Clipboard.SetText(sbText.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        private string _keyword;

        /// <summary>
        /// 关键词
        /// </summary>
        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                _keyword = value;
                OnPropertyChanged("Keyword");
            }
        }

        public abstract string HintText { get; set; }

        /// <summary>
        /// 控制是否允许导入
        /// </summary>
        public bool IsImportEnable
        {
            get
            {
                // Always true, so the import action is never disabled by this property.
                return true;
            }
        }

        /// <summary>
        /// 当前基础信息枚举类型
        /// </summary>
        public abstract BaseInfoEnum CurrentBaseInfoEnum { get; }

        /// <summary>
        /// 编辑命令
        /// </summary>
        public DelegateCommand EditCommand { get; private set; }

        /// <summary>
        /// 添加命令
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand SearchCommand { get; private set; }

        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 批量删除
        /// </summary>
        public DelegateCommand MutilDeleteCommand { get; protected set; }

        /// <summary>
        ///  重置
        /// </summary>
        public DelegateCommand ResetCommand { get; private set; }

        /// <summary>
        /// 批量导入
        /// </summary>
        public DelegateCommand ImportCommand { get; private set; }

        //权限 true有权限  false无权限
        private readonly bool HashManage = true;

        private void ImportCommandExecuted(object obj)
        {
            try
            {
                if (!HashManage)
                {
                    ToolDialog.ShowInfo("权限被锁定,不可导入");
                    return;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
                IsBusy = false;
                return;
            }
            // Called outside the try, so an exception from the subclass's import view reaches the
            // command caller instead of being logged here.
            OpenImportView();
        }

        private void PageChangedCommandExecuted(object obj)
        {
            // Reloads the page now in CurrentPageIndex without resetting it, so the total count is
            // refreshed only when that page is the first.
            RefreshByCondition();
        }

        private void ResetCommandExecuted(object obj)
        {
            // A null Keyword also differs from "", so it too is cleared and a first-page search
            // runs; an already empty keyword does nothing.
            if (Keyword != "")
            {
                Keyword = "";
                SearchCommand?.Execute(null);
            }
        }

        private void DeleteCommandExecuted(object obj)
        {
            try
            {
                if (!HashManage)
                {
                    ToolDialog.ShowInfo("权限被锁定,不可删除");
                    return;
                }
                // The command parameter must be the row model; anything else, including null,
                // shows a selection prompt. Unlike multi-delete, no confirmation is asked before
                // DeleteModel is called.
                TModel model = obj as TModel;
                if (model == null)
                {
                    ToolDialog.ShowInfo("请选择要删除的数据");
                    return;
                }
                DeleteModel(model);
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
                ToolDialog.ShowInfo("删除失败！" + ex.Message);
            }
        }

        private void MutilDeleteCommandExecuted(object obj)
        {
            try
            {
                if (!HashManage)
                {
                    ToolDialog.ShowInfo("权限被锁定,不可删除");
                    return;
                }
                // The parameter is expected to be the grid's SelectedItems collection; another
                // type counts as an empty selection.
                ObservableCollection<object> models = obj as ObservableCollection<object>;
                if (models == null || models.Count == 0)
                {
                    ToolDialog.ShowInfo("请选择要删除的数据");
                    return;

                }
                if (ToolDialog.ShowConfirm("是否要删除所选项？"))
                {
                    // Busy is cleared here only when something throws; on success, clearing it is
                    // left to MutilDeleteModels.
                    IsBusy = true;
                    // A row that is not a TModel makes the Id lookup throw, which the catch below
                    // reports as a failed delete.
                    List<string> ids = models.Select(a => (a as TModel).Id).ToList();
                    MutilDeleteModels(ids);
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                LoggerHelper.ShowLocalError(ex);
                ToolDialog.ShowInfo("删除失败！" + ex.Message);
            }
        }

        private void SearchCommandExecuted(object obj)
        {
            // Going back to page 1 lets RefreshDoWork update CurrentTotalCount, which it only does
            // on the first page.
            CurrentPageIndex = 1;
            // The task is not awaited; errors inside it are logged by RefreshDoWork.
            var task = RefreshByCondition();
        }

        public Task RefreshByCondition()
        {
            return RefreshDoWork();
        }

        private void AddCommandExecuted(object obj)
        {
            try
            {
                AddModel();
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void EditCommandExecuted(object obj)
        {
            try
            {
                if (!HashManage)
                {
                    ToolDialog.ShowInfo("权限被锁定,不可编辑");
                    return;
                }
                TModel model = obj as TModel;
                if (model == null)
                    return;
                EditModel(model);
                // The edited row is flagged as selected once EditModel returns without throwing.
                model.IsSelected = true;
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected abstract void OpenImportView();

        public override void ExportGridViewDataExecute(object obj)
        {
            RadGridView gridView = obj as RadGridView;
            // Stops with a message when the parameter is not a RadGridView or has no items source;
            // otherwise GridViewExportExcel writes CSV for TModel.
            if (gridView == null || gridView.ItemsSource == null)
            {
                ToolDialog.ShowInfo("无数据可导出");
                return;
            }
            GridViewExportExcel.ExportCsv<TModel>(gridView);

        }

        protected abstract List<TModel> GetItemSourceByCondition(out int totalCount);

        protected abstract void AddModel();

        protected abstract void EditModel(TModel model);

        protected abstract void DeleteModel(TModel model);

        protected abstract void MutilDeleteModels(List<string> ids);

        private Task RefreshDoWork()
        {
            // Set on the caller's thread before the worker starts, so the busy indicator shows at
            // once.
            IsBusy = true;
            BusyContent = "正在查询，请稍候...";
            // The query runs on the thread pool; its exceptions are logged and the busy flag
            // cleared inside the task.
            return Task.Run(() =>
            {
                try
                {
                    int totalCount;
                    var lst = GetItemSourceByCondition(out totalCount);
                    // The total is taken only from first-page queries. On page 3, a result total
                    // of 40 against a stored 35 leaves 35 until a search returns to page 1.
                    if (CurrentPageIndex == 1 && CurrentTotalCount != totalCount)
                        CurrentTotalCount = totalCount;
                    // If any current row is missing from the new list, as judged by Contains and
                    // so by the model's Equals, ItemSource is first set to null. That raises an
                    // extra change so the grid drops the old collection. When every old row is
                    // still present, the collection is swapped directly.
                    if (itemSource != null && !itemSource.ToList().All(lst.Contains))
                        ItemSource = null;
                    ItemSource = new ObservableCollection<TModel>(lst);
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    LoggerHelper.ShowLocalError(ex);
                }
            }).ContinueWith((t) =>
            {
                // Runs whatever the task's outcome, on the context captured when RefreshDoWork was
                // called. FromCurrentSynchronizationContext throws without one, so RefreshDoWork
                // must be called from a thread with a SynchronizationContext, such as the UI
                // thread.
                IsBusy = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
