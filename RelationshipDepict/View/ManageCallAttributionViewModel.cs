/*
 * Backs the phone-segment attribution management page. It loads attribution records from
 * RelationshipDepictProxy into ItemSource and handles adding, editing and deleting them through
 * popup dialogs and proxy calls. Adding reloads the list with RefreshByCondition. Single and
 * selection deletes remove entries from ItemSource locally, and a confirmed edit replaces the
 * changed entry in place. Selection deletes run the proxy calls on a background task and apply the
 * results on the UI thread, with IsBusy set for the duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;
using Telerik.Windows.Controls;
using System.Windows;
using Microsoft.Win32;
using System.Security;
using System.Security.AccessControl;
using RelationshipDepict.Interface;

namespace RelationshipDepict.View
{
    [RegisterViewModelUrl(typeof(ManageCallAttributionView), "analysis/home/ManageCallAttributionViewModel", false)]
    public class ManageCallAttributionViewModel : BaseManageViewModel<CallAttributionModel>
    {
        /// <summary>
        /// Holds the server-side total of attribution records from the last query, exposed through
        /// AllCount. It is separate from the row count of the loaded page.
        /// </summary>
        private int _AllCount;   
        private string _hintText = "请输入号段、归属地进行查询";
        public ManageCallAttributionViewModel()
        {
            this.ItemSource = new System.Collections.ObjectModel.ObservableCollection<CallAttributionModel>();
            // Selection deletes take the selected items themselves through
            // MultiDeleteCommandExecute, while the id-based path is the MutilDeleteModels override
            // below.
            this.MutilDeleteCommand = new DelegateCommand(MultiDeleteCommandExecute);
        }

        public override string HintText
        {
            get { return _hintText; }
            set { _hintText = value; OnPropertyChanged("HintText"); }
        }
        public override BaseInfoEnum CurrentBaseInfoEnum
        {
            get { return BaseInfoEnum.CallsAttribution; }
        }

        public int AllCount
        {
            get
            {
                return this._AllCount;
            }
            set
            {
                this._AllCount = value;
                this.OnPropertyChanged("AllCount");
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            RefreshByCondition();
        }

        protected override void AddModel()
        {
            // The callback receives the popup's view model. Hooking ConfirmComplated means the
            // list reloads only when the dialog reports true.
            this.PopupWindow("AddCallAttributionViewModel", "添加归属地信息", null, null, (callback) =>
            {
                AddCallAttributionViewModel vm = callback as AddCallAttributionViewModel;
                if (vm != null)
                {
                    vm.ConfirmComplated = ((rst) =>
                    {
                        if (rst)
                        {
                            RefreshByCondition();
                        }
                    });
                }
            });
        }

        protected override void DeleteModel(CallAttributionModel model)
        {
            var rtn = ToolDialog.ShowConfirm("确定要删除？");
            if (rtn)
            {
                // When model is null, model?.Id passes a null id. On success only the local entry
                // is removed, with no reload, so AllCount keeps its old value.
                var isSucc = RelationshipDepictProxy.Instance.DeleteCallAttribution(model?.Id);
                if (!isSucc)
                {
                    ToolDialog.ShowInfo("删除失败！");
                }
                else
                {
                    ItemSource.Remove(model);
                }

            }
        }

        protected override void EditModel(CallAttributionModel model)
        {
            // Exceptions raised while opening the popup, such as a null model at model.Id, are
            // logged instead of propagated.
            try
            {
                PopupWindow("AddCallAttributionViewModel", "编辑手机用户资料", model.Id, null, (callback) =>
                {
                    AddCallAttributionViewModel vm = callback as AddCallAttributionViewModel;
                    if (vm != null)
                    {
                        // The dialog is given the very instance the row shows, and IsEditMode puts
                        // it in edit mode.
                        vm.PageModel = model;
                        vm.IsEditMode = true;
                        vm.ConfirmComplated = ((rst) =>
                        {
                            if (rst)
                            {
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    CurrentPageIndex = 1;

                                    // Looks up the entry by the edited Id. If Equals reports a
                                    // difference, the entry is removed and the new object is
                                    // inserted at the same index, so an item edited at index 4
                                    // stays at index 4 without a reload.
                                    var oldModel = ItemSource.ToList().Find(t => t.Id == vm.PageModel.Id);
                                    var index = ItemSource.IndexOf(oldModel);
                                    if (!oldModel.Equals(vm.PageModel))
                                    {
                                        ItemSource.Remove(oldModel);
                                        ItemSource.Insert(index, vm.PageModel);
                                    }


                                });
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "文件打开失败");
            }
        }

        protected override List<CallAttributionModel> GetItemSourceByCondition(out int totalCount)
        {
            totalCount = 0;
            // CurrentPageIndex is 1-based but the proxy takes a 0-based page, so page 1 requests
            // page 0. The page size is fixed at 2000 here, not CurrentPageSize.
            var rst = RelationshipDepictProxy.Instance.GetCallAttrList(this.Keyword, this.CurrentPageIndex - 1, 2000);
            // totalCount is the number of rows returned for this page, for example 2000 for a full
            // page, while AllCount takes the server total.
            totalCount = rst.callAttrListDto.Count;
            AllCount = rst.TotalCount;    //统计数据总共多少条
            var result=rst.callAttrListDto.ConvertAll<CallAttributionModel>(t => CallAttributionModel.MapToModel(t));
            return result;
        }
        private void MultiDeleteCommandExecute(object obj)
        {
            try
            {
                // The selection must be an ObservableCollection<object>. Any other type makes the
                // as-cast null, Cast then throws, and the catch below shows the failure message.
                List<CallAttributionModel> lstToRemove = (obj as System.Collections.ObjectModel.ObservableCollection<object>).Cast<CallAttributionModel>().ToList();

                if (lstToRemove == null || lstToRemove.Count == 0)
                {
                    ToolDialog.ShowInfo("请选择要删除的数据");
                    return;
                }
                var rtn = ToolDialog.ShowConfirm("是否要删除所选项？");
                if (rtn)
                {
                    IsBusy = true;

                    // The proxy calls run off the UI thread. A failed delete is recorded instead
                    // of ending the loop, so the remaining items are still attempted, and
                    // lstToRemove is not modified.
                    Task.Run(() =>
                    {
                        List<CallAttributionModel> failedModels = new List<CallAttributionModel>();
                        for (int i = lstToRemove.Count - 1; i >= 0; i--)
                        {
                            string id = lstToRemove[i].Id;
                            var isSucc = RelationshipDepictProxy.Instance.DeleteCallAttribution(id);
                            if (!isSucc)
                            {
                                failedModels.Add(lstToRemove[i]);
                            }
                        }
                        return failedModels;
                    }).ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            // 处理异常  
                            LoggerHelper.LogLocalError(t.Exception);
                            IsBusy = false;
                            return;
                        }
                        var failedModels = t.Result;
                        // Only items whose delete succeeded leave ItemSource, and membership in
                        // failedModels is tested with Equals. For example, 5 selected items with 1
                        // failure removes 4 and lists the failed one's segment and attribution.
                        foreach (var model in lstToRemove)
                        {
                            if (!failedModels.Contains(model))
                            {
                                ItemSource.Remove(model);
                            }
                        }

                        if (failedModels.Count > 0)
                        {
                            string content=string.Join("\r\n", failedModels.Select(x => x.PhoneSegment + "," + x.CallAttribution));
                            ToolDialog.ShowInfo("以下数据删除失败："+System.Environment.NewLine+content);
                        }
                        IsBusy = false;
                    }, TaskScheduler.FromCurrentSynchronizationContext()); // 确保ContinuationTask在当前线程（UI线程）上运行，如果需要操作UI  
                }

            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "");
                ToolDialog.ShowInfo("删除失败！"+ex.Message);
            }
        }

        protected override void MutilDeleteModels(List<string> ids)
        {
            // Deletes from the last id to the first and stops after one message at the first
            // failure, so earlier ids are not attempted. The list reloads either way.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                string id = ids[i];
                var isSucc = RelationshipDepictProxy.Instance.DeleteCallAttribution(id);
                if (!isSucc)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
            }
            // The continuation runs on the captured UI context. It clears IsBusy after the reload
            // and rethrows a reload fault there.
            RefreshByCondition().ContinueWith(t =>
            {
                IsBusy = false;
                if (t.IsFaulted)
                {
                    throw t.Exception;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OpenImportView()
        {
            ToolDialog.ShowInfo("导入功能暂未实现！");
        }
    }

}
