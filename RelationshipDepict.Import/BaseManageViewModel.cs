/*
 * Base for list-management screens. Each command goes to a private handler that checks the
 * HashManage flag, calls an abstract hook supplied by a derived view model, and then reloads the
 * list. Reloading runs on a background task that asks GetItemSourceByCondition for the current
 * page and the total, then replaces ItemSource. The constructor also starts a background load of
 * the templates for CurrentTemplateType into maps. Both background tasks set and clear the shared
 * IsBusy flag.
 */
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.Controls;
using RelationshipDepict.Import.ServiceProxy;
using RelationshipDepict.Import.View;
using RelationshipDepict.Interface;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Import
{
    public abstract class BaseManageViewModel<TModel, TSearchModel> : DataPageBaseViewModel
         where TModel : BaseManageModel
        where TSearchModel : BaseManageModel
    {
        #region 数据属性
        /// <summary>
        /// The list is replaced as a whole on each refresh rather than edited in place, so the
        /// setter's change notice is what updates bindings.
        /// </summary>
        private ObservableCollection<TModel> itemSource;
        /// <summary>
        /// 列表绑定的数据源
        /// </summary>
        public ObservableCollection<TModel> ItemSource
        {
            get { return itemSource; }
            set
            {
                itemSource = value;
                OnPropertyChanged("ItemSource");
            }
        }

        private TSearchModel searchModel;
        public TSearchModel SearchModel
        {
            get { return searchModel; }
            set
            {
                searchModel = value;
                OnPropertyChanged("SearchModel");
            }
        }


        /// <summary>
        /// Always true here, so binding to it never disables import.
        /// </summary>
        public bool IsImportEnable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 当前模板类型
        /// </summary>
        public abstract TemplateTypes CurrentTemplateType { get; }
        #endregion

        #region Command



        /// <summary>
        /// 查看属性值
        /// </summary>
        public DelegateCommand ViewCommand { get; private set; }

        /// <summary>
        /// 编辑属性值
        /// </summary>
        public DelegateCommand EditCommand { get; private set; }

        /// <summary>
        /// 新增属性值
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 查询属性
        /// </summary>
        public DelegateCommand SearchCommand { get; private set; }

        /// <summary>
        /// 删除属性值
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 批量删除属性值
        /// </summary>
        public DelegateCommand MutilDeleteCommand { get; private set; }

        /// <summary>
        /// 重置查询参数
        /// </summary>
        public DelegateCommand RestCommand { get; private set; }

        /// <summary>
        /// 导入csv
        /// </summary>
        public DelegateCommand ImportCommand { get; private set; }


        /// <summary>
        /// Filled by LoadDefaultTemplate on a worker task, with the templates from the service
        /// first and the default map last; cleared on Dispose.
        /// </summary>
        protected List<MapTemplate> maps = new List<MapTemplate>();
        #endregion
        /// <summary>
        /// LoadDefaultTemplate runs from here, so CurrentTemplateType must already be usable when
        /// the object is built; the derived override is the one read.
        /// </summary>
        public BaseManageViewModel()
        {
            ViewCommand = new DelegateCommand(ViewCommandExecuted);
            EditCommand = new DelegateCommand(EditCommandExecuted);
            AddCommand = new DelegateCommand(AddCommandExecuted);
            SearchCommand = new DelegateCommand(SearchCommandExecuted);
            DeleteCommand = new DelegateCommand(DeleteCommandExecuted);
            MutilDeleteCommand = new DelegateCommand(MutilDeleteCommandExecuted);
            RestCommand = new DelegateCommand(RestCommandExecuted);
            ImportCommand = new DelegateCommand(ImportCommandExecuted);
            PageChangedCommand = new DelegateCommand(PageChangedCommandExecuted);
            LoadDefaultTemplate();

        }
        /// <summary>
        /// Set to true here. When it is false, import, edit, delete and multi-delete show a locked
        /// message and stop, while add and view are not gated.
        /// </summary>
        private bool HashManage = true;
        private void ImportCommandExecuted(object obj)
        {
            // Only the permission check sits in the try; exceptions from OpenImportView or the
            // refresh after it are not caught here.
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
            // The list is reloaded as soon as OpenImportView returns.
            OpenImportView();
            RefreshByCondition();
        }

        /// <summary>
        ///  打开导入页面
        /// </summary>
        protected abstract void OpenImportView();

        /// <summary>
        /// Keeps CurrentPageIndex as the pager set it, unlike search and reset, which return to the
        /// first page.
        /// </summary>
        private void PageChangedCommandExecuted(object obj)
        {
            RefreshByCondition();
        }

        /// <summary>
        /// Going back to page 0 also lets RefreshDoWork update CurrentTotalCount, which it does
        /// only on the first page.
        /// </summary>
        private void RestCommandExecuted(object obj)
        {
            RestSearchCondition();
            CurrentPageIndex = 0;
            RefreshByCondition();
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
                // Anything that is not a TModel, null included, gets the prompt to select data; a
                // single delete asks for no confirmation.
                TModel model = obj as TModel;
                if (model == null)
                {
                    ToolDialog.ShowInfo("请选择要删除的数据");
                    return;
                }
                DeleteModel(model);
                RefreshByCondition();
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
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
                // The selection must arrive as an ObservableCollection<object>; any other type is
                // treated as no selection.
                ObservableCollection<object> items = obj as ObservableCollection<object>;
                if (items == null || items.Count == 0)
                {
                    ToolDialog.ShowInfo("请选择要删除的数据");
                    return;
                }
                if (ToolDialog.ShowConfirm("是否要删除所选项？"))
                {
                    //执行删除
                    List<string> ids = items.Select(m => (m as TModel).Id).ToList();
                    MutilDeleteModels(ids);
                    RefreshByCondition();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }



        protected abstract void RestSearchCondition();

        /// <summary>
        /// A new search starts again from the first page, so the total count is taken again as
        /// well.
        /// </summary>
        private void SearchCommandExecuted(object obj)
        {
            CurrentPageIndex = 0;
            RefreshByCondition();
        }

        /// <summary>
        /// Returns at once, before the query finishes, because RefreshDoWork runs the query on a
        /// task.
        /// </summary>
        public void RefreshByCondition()
        {
            RefreshDoWork();
        }


        private void AddCommandExecuted(object obj)
        {
            try
            {
                AddModel();
                RefreshByCondition();
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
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
                // A null or non-TModel argument is ignored without a message, unlike delete.
                TModel model = obj as TModel;
                if (model == null)
                {
                    return;
                }
                EditModel(model);
                RefreshByCondition();
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }

        private void ViewCommandExecuted(object obj)
        {
            TModel model = obj as TModel;
            if (model == null)
            {
                return;
            }
            ViewModel(model);
        }


        /// <summary>
        /// The grid arrives as the command parameter; a missing grid or items source shows a
        /// no-data message instead of exporting.
        /// </summary>
        public override void ExportGridViewDataExecute(object obj)
        {
            RadGridView radGridView = obj as RadGridView;
            if (radGridView == null || radGridView.ItemsSource == null)
            {
                ToolDialog.ShowInfo("无数据可导出");
                return;
            }
            GridViewExportExcel.ExportCsv<TModel>(radGridView);

        }

        #region 方法



        /// <summary>
        /// 根据当前条件加载数据
        /// </summary>
        protected abstract List<TModel> GetItemSourceByCondition(out int totalCount);

        /// <summary>
        /// 新增数据
        /// </summary>
        protected abstract void AddModel();

        /// <summary>
        /// 修改数据
        /// </summary>
        protected abstract void EditModel(TModel model);

        /// <summary>
        /// 查看数据明细
        /// </summary>
        protected abstract void ViewModel(TModel model);

        /// <summary>
        /// 删除单个数据
        /// </summary>
        protected abstract void DeleteModel(TModel model);

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="ids">id集合</param>
        protected abstract void MutilDeleteModels(List<string> ids);



        #endregion

        //加载数据
        private void LoadDefaultTemplate()
        {
            // IsBusy is shared with RefreshDoWork, so whichever task ends first clears the busy
            // state.
            IsBusy = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // If the service call throws or returns null, the catch runs and the default
                    // map below is not added either.
                    List<DataTemplateDto> dataTemplateDtos = ImportTemplateServiceProxy.Instance.GetAllTemplates(CurrentTemplateType);
                    //里面加载所有
                    if (dataTemplateDtos.Count() > 0)
                    {
                        foreach (DataTemplateDto map in dataTemplateDtos)
                        {
                            MapTemplate mapTemplate = ImportHelper.MapTemplateConverter(map);
                            maps.Add(mapTemplate);
                        }
                    }

                    // The default map goes last, after every stored template, so maps is not empty
                    // once this block completes.
                    MapTemplate mapTemplateInit = ImportHelper.GetDefaultMap(CurrentTemplateType);
                    maps.Add(mapTemplateInit);

                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    LoggerHelper.ShowLocalError(ex);
                }
            });
            
        }



        #region 数据查询
        /// <summary>
        /// 数据查询处理
        /// </summary>
        /// 
        private void RefreshDoWork()
        {
            IsBusy = true;
            BusyContent = "正在查询，请稍候...";
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Clearing first empties the grid while the query runs; if the query throws,
                    // ItemSource stays null.
                    ItemSource = null;
                    int totalCount;
                    List<TModel> models = GetItemSourceByCondition(out totalCount);
                    // The total is taken only on the first page. Example: page 0 reports 250 rows,
                    // so CurrentTotalCount becomes 250; a later page that reports 240 leaves it at
                    // 250.
                    if (CurrentPageIndex == 0 && CurrentTotalCount != totalCount)
                    {
                        CurrentTotalCount = totalCount;
                    }
                    ItemSource = new ObservableCollection<TModel>(models);
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    LoggerHelper.ShowLocalError(ex);
                }
            });
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // The loaded templates are dropped before the base class disposes.
            maps.Clear();
            base.Dispose(disposing);
        }
    }
}
