/*
 * Backs a paged list of bank account-opening records: each page is loaded from
 * RelationshipDepictProxy, mapped to BankAccountInfoModel and put into ItemSource. Add and edit
 * run through an AddOpenAccountViewModel popup, whose ConfirmComplated callback either reloads the
 * page or patches the edited row. Deletion removes ids in batches through the proxy. It then looks
 * up bank cards that share the deleted records' account or card numbers and writes those records
 * to a file per task before reloading. Paging state (CurrentPageIndex, CurrentPageSize, Keyword),
 * IsBusy and RefreshByCondition come from BaseManageViewModel and are shared by every operation
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using RelationshipDepict.ServiceProxy;
using System.Collections.ObjectModel;
using Miverio.IA.Client.Controls.Attachment;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// Pairs this view model with ManageBankAccountInfoView under the given route string.
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(ManageBankAccountInfoView), "analysis/home/ManageBankAccountInfoViewModel")]
    public class ManageBankAccountInfoViewModel : BaseManageViewModel<BankAccountInfoModel>
    {
        /// <summary>
        /// Placeholder for the search box; it names the fields a keyword is meant to match:
        /// account, card number, account name, ID number and remark.
        /// </summary>
        public override string HintText
        {
            get; set;
        } = "请输入账号、卡号、账户名称、证件号、备注进行查询";

        
        public ManageBankAccountInfoViewModel()
        {
            // ItemSource starts empty so bindings and the edit and delete code have a collection
            // before the first page arrives.
            ItemSource = new ObservableCollection<BankAccountInfoModel>();
        }

        public override BaseInfoEnum CurrentBaseInfoEnum
        {
            get
            {
                return BaseInfoEnum.BankAccountInfo;
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            // Loads the first page right after base initialization; the returned task is not
            // awaited.
            this.RefreshByCondition();
        }

        protected override void AddModel()
        {
            // The callback gets the popup's view model once it is created; only when the cast
            // succeeds is ConfirmComplated hooked, and a true result reloads the current page.
            this.PopupWindow("AddOpenAccountViewModel", "添加银行开户信息",
        popupWindowInitializedCallback: (r => {
            AddOpenAccountViewModel vm = r as AddOpenAccountViewModel;
            if (vm != null)
            {
                vm.ConfirmComplated = (rst =>
                {
                    if (rst)
                    { this.RefreshByCondition(); }
                });
            }
        })
     );
        }

        protected override void DeleteModel(BankAccountInfoModel model)
        {
            if (ToolDialog.ShowConfirm("确定要删除？"))
            {
                this.MutilDeleteModels(new List<string> { model.Id });
            }
        }

        protected override void EditModel(BankAccountInfoModel model)
        {
            try
            {
                this.PopupWindow("AddOpenAccountViewModel", "编辑银行开户信息资料", model.Id,
                popupWindowInitializedCallback: ( r =>
                {
                    AddOpenAccountViewModel vm = r as AddOpenAccountViewModel;
                    if (vm != null)
                    {
                        // The popup is handed the same model instance that sits in the list and
                        // switched to edit mode; model.Id is also passed to PopupWindow.
                        vm.PageModel = model;
                        vm.IsEditMode = true;
                        vm.ConfirmComplated = (rst =>
                        {
                            if (rst)
                            {
                                // On a successful save the list is patched on the UI thread: the
                                // page index goes to 1, the old row is found by Id and, if it is
                                // not Equal to the popup's PageModel, replaced at the same index
                                // so the row keeps its position.
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    CurrentPageIndex = 1;
                                    BankAccountInfoModel oldModel = ItemSource.ToList().Find(t => t.Id == vm.PageModel.Id);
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
                    // This refresh runs when the popup is initialized, not when the edit is
                    // confirmed.
                    this.RefreshByCondition();
                }));
                
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "文件打开失败");
            }
        }

        protected override List<BankAccountInfoModel> GetItemSourceByCondition(out int totalCount)
        {
            totalCount = 0;
            // CurrentPageIndex is 1-based in the UI and sent 0-based: page 3 with a page size of
            // 50 reaches the proxy as index 2 and size 50.
            var allinfos = RelationshipDepictProxy.Instance.GetBankAccountInfoList(Keyword, "", CurrentPageIndex - 1, CurrentPageSize);

            // totalCount receives the number of rows on the returned page, not a server-side
            // total.
            totalCount = allinfos.Count;
            return allinfos.ConvertAll(t => t.MapTo<BankAccountInfoModel>());

        }

        protected override void MutilDeleteModels(List<string> ids)
        {
            // Ids go out in batches of at most 2000: 4500 ids give Math.Ceiling(2.25) = 3 batches
            // of 2000, 2000 and 500. A failed batch shows a message and skips the later batches,
            // while the export and reload below still run.
            decimal count = Math.Ceiling((decimal)ids.Count() / 2000);
            for (int i = 0; i < count; i++)
            {
                List<string> tempIds = ids.Skip(i * 2000).Take(2000).ToList();
                bool suc = RelationshipDepictProxy.Instance.DeleteBankAccountInfos(tempIds);
                if (!suc)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
            }
            // The deleted rows are taken from ItemSource before the reload replaces it, so only
            // ids present on the current page reach the export.
            List<BankAccountInfoModel> delinfos = ItemSource.Where(t => ids.Contains(t.Id)).Select(t=>t).ToList();
            try
            {
                //判断是否还有账号信息
                var openInfodto = delinfos.MapToList<OpenAccountDataDto>();
                var accounts = openInfodto.Where(t => !t.Account.IsNullOrEmptyOrWhiteSpace()).Select(t => t.Account).ToList();
                var cardNumbers = openInfodto.Where(t => !t.BankCardNumber.IsNullOrEmptyOrWhiteSpace()).Select(t => t.BankCardNumber).ToList();
                // Account and card numbers are merged and de-duplicated, then looked up 1000 at a
                // time; 2300 numbers give three calls of 1000, 1000 and 300.
                var allNumbers = accounts.Concat(cardNumbers).Distinct().ToList();
                double count2 = Math.Ceiling(allNumbers .Count / 1000.0);
                List<BankCardDto> result = new List<BankCardDto>();
                for (int i = 0; i < count2; i++)
                {
                    List<string> tempIds = allNumbers.Skip(i * 1000).Take(1000).ToList();
                    var bankcard = RelationshipDepictProxy.Instance.GetBankCardByAccountNumber(tempIds);
                    if(bankcard!=null&& bankcard.Any())
                    {
                        result.AddRange(bankcard);
                    }
                }
                // Found bank cards are grouped by TaskId. For each task, the deleted records whose
                // Account or BankCardNumber matches one of that task's AccountNumbers are written
                // under that task key.
                var dic = result.GroupBy(t => t.TaskId).ToDictionary(T => T.Key, V => V);
                foreach (var item in dic)
                {
                    // A repeated AccountNumber within one task is kept once.
                    var accountdic = item.Value.GroupBy(T => T.AccountNumber).ToDictionary(T => T.Key, V => V.First());
                    DataToFileHelper.Write<OpenAccountDataDto>(openInfodto.Where(t=>(t.Account != null && accountdic.ContainsKey(t.Account))||(t.BankCardNumber != null && accountdic.ContainsKey(t.BankCardNumber))).ToList(), "OpenAccount", "deleteopenaccount", item.Key);
                }
            }
            catch (Exception ex)
            {
                // A failure in the lookup or the file writing is only logged, so the reload below
                // still happens.
                ex.CatchAndLog(ex.Message);
            }
            

            // The continuation runs on the captured synchronization context, clears IsBusy and
            // rethrows a faulted reload there.
            this.RefreshByCondition().ContinueWith(t => {
                this.IsBusy = false;
                if (t.IsFaulted)
                    throw t.Exception;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OpenImportView()
        {
            var dic = new Dictionary<string, object>();
            dic.Add("TemplateType", TemplateTypes.开户信息模板);
            // The import window receives the template type as a parameter; afterwards the list is
            // reloaded, then the page index and keyword are reset, in that order.
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://dataimport/importviewmodel"), null, dic);
            this.RefreshByCondition();
            //自动跳转到第1页
            CurrentPageIndex = 1;
            Keyword = "";
        }
    }
}
