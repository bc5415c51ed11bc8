/*
 * Code-behind for the special-service-number management view, plus the view model that lists,
 * adds, edits, deletes and imports those numbers through BaseManageViewModel's paging flow. Pages
 * come from the RelationshipDepict proxy, filtered by Keyword, and every change ends by reloading
 * through RefreshByCondition. Adding and editing use the AddTeFuHaoInfoViewModel popup and react
 * through its ConfirmComplated callback. Deletes go one id at a time and stop at the first
 * failure.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using RelationshipDepict.ServiceProxy;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// ManageTeFuHaoView.xaml 的交互逻辑
    /// </summary>
    public partial class ManageTeFuHaoView
    {
        public ManageTeFuHaoView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Registers this view model under its navigation URL and binds it to ManageTeFuHaoView.
    /// </summary>
    [RegisterViewModelUrl(typeof(ManageTeFuHaoView), "analysis/home/ManageTeFuHaoViewModel", false)]
    public class ManageTeFuHaoViewModel : BaseManageViewModel<TeFuHaoModel>
    {
        /// <summary>
        /// Plain auto-property, so replacing the hint after binding raises no change notification.
        /// </summary>
        public override string HintText { get; set; } = "请输入特服号、名称查询";

        public ManageTeFuHaoViewModel()
        {
            ItemSource = new ObservableCollection<TeFuHaoModel>();
        }

        /// <summary>
        /// Runs the base initialization and then loads the first page without awaiting the returned
        /// Task.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();

            RefreshByCondition();
        }

        public override BaseInfoEnum CurrentBaseInfoEnum => BaseInfoEnum.TeFuHao;

        protected override void AddModel()
        {
            PopupWindow(nameof(AddTeFuHaoInfoViewModel), $"添加特服号", null, null, callback =>
            {
                var vm = callback as AddTeFuHaoInfoViewModel;
                if (vm != null)
                {
                    vm.ConfirmComplated = (rst) =>
                    {
                        // Reloads only when the popup reports success, so a cancelled add leaves
                        // the list untouched.
                        if (rst)
                        {
                            RefreshByCondition();
                        }
                    };
                }
            }, null, true, true);
        }

        protected override void DeleteModel(TeFuHaoModel model)
        {
            if (ToolDialog.ShowConfirm("确定要删除？") == true)
            {
                // A null model sends a null id to the proxy; the list is reloaded whether or not
                // the delete succeeded.
                if (RelationshipDepictProxy.Instance.DeleteTeFuHaoInfo(model?.Id) == false)
                {
                    ToolDialog.ShowInfo("删除失败！");
                }
                RefreshByCondition();
            }
        }

        protected override void EditModel(TeFuHaoModel model)
        {
            try
            {
                // Opens the popup in edit mode on the listed model instance; on success it resets
                // to page 1 and replaces the row with the matching Id at its old index when the
                // two models are no longer equal.
                PopupWindow(nameof(AddTeFuHaoInfoViewModel), $"编辑特服号", model.Id, null, callback =>
                {
                    var vm = callback as AddTeFuHaoInfoViewModel;
                    if (vm != null)
                    {
                        vm.PageModel = model;
                        vm.IsEditMode = true;
                        vm.ConfirmComplated = (rst) =>
                        {
                            if (rst)
                            {
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    CurrentPageIndex = 1;
                                    TeFuHaoModel oldModel = ItemSource.FirstOrDefault(t => t.Id == vm.PageModel.Id);
                                    int index = ItemSource.IndexOf(oldModel);
                                    if (!oldModel.Equals(vm.PageModel))
                                    {
                                        ItemSource.Remove(oldModel);
                                        ItemSource.Insert(index, vm.PageModel);
                                    }
                                });
                            }
                        };
                    }
                }, null, true, true);
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "加载国内区号失败");
            }
        }

        protected override List<TeFuHaoModel> GetItemSourceByCondition(out int totalCount)
        {
            totalCount = 0;
            // Converts the 1-based CurrentPageIndex to the proxy's 0-based page and passes 1 as
            // the last argument; totalCount becomes the number of rows in this page.
            var dto = RelationshipDepictProxy.Instance.GetTeFuHaoInfoList(Keyword, CurrentPageIndex - 1, CurrentPageSize, 1);
            totalCount = dto.Count;
            return dto.ConvertAll(t => TeFuHaoModel.MapToModel(t));
        }

        protected override void MutilDeleteModels(List<string> ids)
        {
            // Deletes from the last id to the first and stops at the first failure, so ids before
            // the failing one stay in place; with ids [a, b, c] and b failing, c is gone while a
            // and b remain.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                string id = ids[i];
                if (RelationshipDepictProxy.Instance.DeleteTeFuHaoInfo(id) == false)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
            }
            // Reloads the list, then clears IsBusy on the UI context and rethrows any refresh
            // failure inside the continuation.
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
            Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object>();
            // 特服号码模板
            param.Add("TemplateType", TemplateTypes.特服号模板);
            // Opens the import window with the special-service-number template, then reloads,
            // resets to page 1 and clears the keyword.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://dataimport/importviewmodel"), null, param, false, true);
            RefreshByCondition();
            CurrentPageIndex = 1;
            Keyword = "";
        }
    }
}
