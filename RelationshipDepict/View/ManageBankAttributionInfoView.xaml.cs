/*
 * Defines the view for bank-attribution records and its view model. The view model loads pages of
 * BankAttributionModel from RelationshipDepictProxy into ItemSource and exposes the server's total
 * in AllCount. Adding and editing go through an AddBankAttributionViewModel popup, whose
 * ConfirmComplated callback reloads the page or swaps the edited row in place. Deleting uses one
 * proxy call per id. Paging state, IsBusy and RefreshByCondition come from BaseManageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Controls;
using Miverio.IA.Infrastructure.Core;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RelationshipDepict.ServiceProxy;

namespace RelationshipDepict.View
{
    public partial class ManageBankAttributionInfoView : UserControl
    {
        public ManageBankAttributionInfoView()
        {
            // Builds the control tree declared in the paired XAML.
            InitializeComponent();
        }
    }

    /// <summary>
    /// Pairs this view model with ManageBankAttributionInfoView under the given route string.
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(ManageBankAttributionInfoView), "analysis/home/ManageBankAttributionInfoViewModel")]
    public class ManageBankAttributionInfoViewModel : BaseManageViewModel<BankAttributionModel>
    {
        public override string HintText
        {
            get; set;
        } = "请输入账号、卡号进行查询";

        public ManageBankAttributionInfoViewModel()
        {
            ItemSource = new ObservableCollection<BankAttributionModel>();
        }

        public override BaseInfoEnum CurrentBaseInfoEnum
        {
            get
            {
                return BaseInfoEnum.BankAttribution;
            }
        }

        /// <summary>
        /// Backing store for AllCount; the public setter raises PropertyChanged so bindings see the
        /// total set on each page load.
        /// </summary>
        private int _AllCount { get; set; }
        public int AllCount
        {
            get { return _AllCount; }
            set { _AllCount = value; this.OnPropertyChanged("AllCount"); }

        }

        public override void Initialized()
        {
            base.Initialized();
            // Loads the first page right after base initialization; the task is not awaited.
            this.RefreshByCondition();
        }

        protected override void AddModel()
        {
            this.PopupWindow("AddBankAttributionViewModel", "添加银行归属地信息",
        popupWindowInitializedCallback: (r => {
            AddBankAttributionViewModel vm = r as AddBankAttributionViewModel;
            if (vm != null)
            {
                // A true result from the add popup reloads the current page.
                vm.ConfirmComplated = (rst =>
                {
                    if (rst)
                    { this.RefreshByCondition(); }
                });
            }
        })
     );
        }

        protected override void DeleteModel(BankAttributionModel model)
        {
            if (ToolDialog.ShowConfirm("确定要删除？"))
            {
                // A null model passes a null id. Only on success is the row removed from
                // ItemSource directly, without reloading the page.
                var result = RelationshipDepictProxy.Instance.DeleteBankAttribution(model?.Id);
                if (!result)
                {
                    ToolDialog.ShowInfo("删除失败！");
                }
                else
                {
                    ItemSource.Remove(model);
                }
            }
        }

        protected override void EditModel(BankAttributionModel model)
        {
            try
            {
                this.PopupWindow("AddBankAttributionViewModel", "编辑银行归属地信息", model.Id,
                popupWindowInitializedCallback: ( r =>
                {
                    AddBankAttributionViewModel vm = r as AddBankAttributionViewModel;
                    if (vm != null)
                    {
                        // On confirm, the page index goes to 1 and the edited row replaces the old
                        // one at its index if they differ by Equals; unlike the add path, nothing
                        // is reloaded here.
                        vm.PageModel = model;
                        vm.IsEditMode = true;
                        vm.ConfirmComplated = (rst =>
                        {
                            if (rst)
                            {
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    CurrentPageIndex = 1;
                                    BankAttributionModel oldModel = ItemSource.ToList().Find(t => t.Id == vm.PageModel.Id);
                                    int indexold = ItemSource.IndexOf(oldModel);

                                    if (!oldModel.Equals(vm.PageModel))
                                    {
                                        ItemSource.Remove(oldModel);
                                        ItemSource.Insert(indexold, vm.PageModel);
                                    }
                                });
                            }
                        });
                    }
                }));
                
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "编辑银行归属地出错");
            }
        }

        protected override List<BankAttributionModel> GetItemSourceByCondition(out int totalCount)
        {
            totalCount = 0;
            // The page size is fixed at 2000 rather than taken from CurrentPageSize. totalCount
            // gets the rows on this page and AllCount the server's TotalCount; if the server
            // returns a full first page of a 4100-row result, they become 2000 and 4100.
            var list = RelationshipDepictProxy.Instance.GetBankAttributionList(Keyword, CurrentPageIndex-1,2000);
            totalCount = list.bankAttrListDto.Count;
            AllCount = list.TotalCount;
            return list.bankAttrListDto.ConvertAll(t => t.MapTo<BankAttributionModel>());
        }


        protected override void MutilDeleteModels(List<string> ids)
        {
            // Each id is deleted with its own call, walking from last to first; the first failure
            // shows a message and skips the remaining ids.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                var id = ids[i];
                var result = RelationshipDepictProxy.Instance.DeleteBankAttribution(id);
                if (!result)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
            }
            // The continuation runs on the captured synchronization context, clears IsBusy and
            // rethrows a faulted reload there.
            RefreshByCondition().ContinueWith(t => {
                this.IsBusy = false;
                if (t.IsFaulted)
                    throw t.Exception;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OpenImportView()
        {
            ToolDialog.ShowInfo("导入功能暂未实现！");
        }
    }
}
