/*
 * Pairs a UserControl code-behind with the view model registered for it, which manages
 * international area codes. The view model loads one page of area codes from
 * RelationshipDepictProxy, passing 2 as the list type where the national page passes 1, and
 * converts each record with AreaCodeModel.MapToModel into ItemSource. Adding, single deletes and
 * id-based batch deletes call the proxy and then reload with RefreshByCondition. A confirmed edit
 * instead swaps the changed entry in ItemSource on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using RelationshipDepict.ServiceProxy;
using RelationshipDepict.Interface;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.View
{
    /// <summary>
    /// ManageInternationalAreaCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class ManageInternationalAreaCodeView : UserControl
    {
        public ManageInternationalAreaCodeView()
        {
            InitializeComponent();
        }
    }

    [RegisterViewModelUrl(typeof(ManageInternationalAreaCodeView), "analysis/home/ManageInternationalAreaCodeViewModel", false)]
    public class ManageInternationalAreaCodeViewModel : BaseManageViewModel<AreaCodeModel>
    {
        /// <summary>
        /// Search box placeholder. As an auto-property, it raises no change notification when set.
        /// </summary>
        public override string HintText { get; set; } = "请输入区号、国家、描述查询";

        public ManageInternationalAreaCodeViewModel()
        {
            this.ItemSource = new System.Collections.ObjectModel.ObservableCollection<AreaCodeModel>();

        }

        public override void Initialized()
        {
            base.Initialized();
            // Loads the first page once base initialization has run, and the returned task is not
            // awaited.
            RefreshByCondition();
        }


        public override BaseInfoEnum CurrentBaseInfoEnum
        {
            get { return BaseInfoEnum.InternationalAreaCode; }
        }


        protected override void AddModel()
        {
            this.PopupWindow("AddInternationalAreaCodeViewModel", "添加国际区号", null, null, (callback) =>
            {
                AddInternationalAreaCodeViewModel vm = callback as AddInternationalAreaCodeViewModel;
                if (vm != null)
                {
                    // The list reloads only when the add dialog reports success.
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

        protected override void DeleteModel(AreaCodeModel model)
        {
            var rtn = ToolDialog.ShowConfirm("确定要删除？");
            if (rtn)
            {
                // The page reloads after the delete whether or not it succeeded, so a failure
                // shows its message and then the unchanged data.
                var isSucc = RelationshipDepictProxy.Instance.DeleteAreaCodeInfo(model?.Id);
                if (!isSucc)
                {
                    ToolDialog.ShowInfo("删除失败！");
                }
                RefreshByCondition();
            }
        }

        protected override void EditModel(AreaCodeModel model)
        {
            try
            {
                // The popup is given the record Id. Exceptions raised while opening it, such as a
                // null model, are logged.
                PopupWindow("AddInternationalAreaCodeViewModel", "编辑国际区号", model.Id, null, (callback) =>
                {
                    AddInternationalAreaCodeViewModel vm = callback as AddInternationalAreaCodeViewModel;
                    if (vm != null)
                    {
                        vm.PageModel = model;
                        vm.IsEditMode = true;
                        vm.ConfirmComplated = ((rst) =>
                        {
                            if (rst)
                            {
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    CurrentPageIndex = 1;
                                    // Finds the entry by Id. When Equals reports that the edited
                                    // object differs, it takes the old one's index so the row
                                    // keeps its position.
                                    var oldModel = ItemSource.FirstOrDefault(t => t.Id == vm.PageModel.Id);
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
                LoggerHelper.ShowLocalError(ex, "加载国际区号失败");
            }
        }

        protected override List<AreaCodeModel> GetItemSourceByCondition(out int totalCount)
        {
            totalCount = 0;
            // The 1-based CurrentPageIndex becomes a 0-based page for the proxy, so page 2 becomes
            // 1, along with the current page size. totalCount is then the row count of that page.
            var rst = RelationshipDepictProxy.Instance.GetAreaCodeInfoList(this.Keyword, this.CurrentPageIndex - 1, this.CurrentPageSize, 2);
            totalCount = rst.Count;
            var result=rst.ConvertAll<AreaCodeModel>(t => AreaCodeModel.MapToModel(t));
            return result;
        }

        protected override void MutilDeleteModels(List<string> ids)
        {
            // Deletes from the last id to the first and stops at the first failure. It then
            // reloads in any case.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                string id = ids[i];
                var isSucc = RelationshipDepictProxy.Instance.DeleteAreaCodeInfo(id);
                if (!isSucc)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
            }
            // Runs on the UI context, clears IsBusy and rethrows a faulted reload.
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
