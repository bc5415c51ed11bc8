/*
 * Shows phone-user records page by page from the RelationshipDepict proxy, filtered by Keyword,
 * and adds, edits, deletes and imports them through BaseManageViewModel's paging flow. Adding and
 * editing open the AddPhoneUserInfoViewModel popup and attach a ConfirmComplated handler that
 * updates the list. A single delete goes through the batched multi-delete, which retries the ids
 * left by a failed batch one at a time. Refreshing calls GetItemSourceByCondition to fetch the
 * current page.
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
    [RegisterViewModelUrl(typeof(ManagePhoneUserInfoView), "analysis/home/ManagePhoneUserInfoViewModel", false)]
    public class ManagePhoneUserInfoViewModel : BaseManageViewModel<PhoneUserInfoModel>
    {
        /// <summary>
        /// Backing field for HintText, whose setter raises PropertyChanged so a bound prompt
        /// updates when the hint is replaced.
        /// </summary>
        private string _hintText = "请输入手机号、手机户主查询";

        public ManagePhoneUserInfoViewModel()
        {
            ItemSource = new ObservableCollection<PhoneUserInfoModel>();
        }

        public override BaseInfoEnum CurrentBaseInfoEnum => BaseInfoEnum.PhoneUserInfo;

        public override string HintText
        {
            get { return _hintText; }
            set
            {
                _hintText = value;
                OnPropertyChanged(nameof(HintText));
            }
        }

        /// <summary>
        /// Runs the base initialization first and then loads the first page; the Task returned by
        /// RefreshByCondition is not awaited here.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();

            RefreshByCondition();
        }

        protected override void AddModel()
        {
            // The popup opens with no id; the callback hands back its view model so the confirm
            // handler can be attached, and the list reloads whatever result the popup reports.
            PopupWindow(nameof(AddPhoneUserInfoViewModel), $"添加手机用户资料", null, null, callback =>
            {
                var vm = callback as AddPhoneUserInfoViewModel;
                if (vm != null)
                {
                    vm.ConfirmComplated = (rst) =>
                    {
                        RefreshByCondition();
                    };
                }
            }, null, true, true);
        }

        protected override void EditModel(PhoneUserInfoModel model)
        {
            try
            {
                // Passes model.Id to the popup and also gives it the listed model instance as
                // PageModel in edit mode.
                PopupWindow(nameof(AddPhoneUserInfoViewModel), $"编辑手机用户资料", model.Id, null, callback =>
                {
                    var vm = callback as AddPhoneUserInfoViewModel;
                    if (vm != null)
                    {
                        vm.PageModel = model;
                        vm.IsEditMode = true;
                        vm.ConfirmComplated = (rst) =>
                        {
                            if (rst)
                            {
                                // On success, resets to page 1 and swaps the row with the same Id
                                // in place when it no longer equals the popup's model, so an item
                                // at index 3 is removed and the new model is inserted back at
                                // index 3.
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    CurrentPageIndex = 1;
                                    PhoneUserInfoModel oldModel = ItemSource.FirstOrDefault(t => t.Id == vm.PageModel.Id);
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
                LoggerHelper.ShowLocalError(ex, "文件打开失败");
            }
        }

        protected override void DeleteModel(PhoneUserInfoModel obj)
        {
            // Sends the one id through the batch path, so the failure message and the refresh
            // match a multi-delete.
            if (ToolDialog.ShowConfirm("确定要删除？") == true)
            {
                MutilDeleteModels(new List<string>() { obj.Id });
            }
        }

        protected override List<PhoneUserInfoModel> GetItemSourceByCondition(out int totalCount)
        {
            totalCount = 0;
            // CurrentPageIndex starts at 1 but the proxy expects 0-based pages, so page 1 requests
            // page 0; totalCount becomes the row count of this page.
            var dto = RelationshipDepictProxy.Instance.GetPhoneUserInfoList(Keyword, CurrentPageIndex - 1, CurrentPageSize);
            totalCount = dto.Count;
            return dto.ConvertAll(t => PhoneUserInfoModel.MapToModel(t));
        }

        protected override void OpenImportView()
        {
            Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object>();
            // 手机资料模板
            param.Add("TemplateType", TemplateTypes.手机资料模板);
            // Opens the data-import window with the phone-data template, then reloads, resets to
            // page 1 and clears the keyword.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://dataimport/importviewmodel"), null, param, false, true);
            RefreshByCondition();
            CurrentPageIndex = 1;
            Keyword = "";
        }

        protected override void MutilDeleteModels(List<string> ids)
        {
            // Batches of 2000: 4500 ids give 4500/2000 = 2.25, which rounds up to 3 batches of
            // 2000, 2000 and 500; an empty list gives 0 batches and goes straight to the refresh.
            decimal page = Math.Ceiling(ids.Count() / (decimal)2000);
            int deleted = 0;

            for (decimal i = 0; i < page; i++)
            {
                var temp = ids.Skip((int)i * 2000).Take(2000).ToList();
                if (RelationshipDepictProxy.Instance.DeletePhoneUserInfos(temp) == false)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
                // Counts only ids in successful batches; if the second of three batches fails,
                // deleted stays 2000 and indexes 4499 down to 2000 are retried singly.
                deleted += temp.Count;
            }
            // Walks the ids not deleted in batches from last to first, deleting one at a time, and
            // stops at the first failure.
            for (int i = ids.Count - 1; i >= deleted; i--)
            {
                string id = ids[i];
                if (RelationshipDepictProxy.Instance.DeletePhoneUserInfo(id) == false)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
            }
            // Once the reload finishes, clears IsBusy on the captured UI context and rethrows any
            // refresh failure from inside the continuation.
            RefreshByCondition().ContinueWith(t =>
            {
                IsBusy = false;
                if (t.IsFaulted)
                {
                    throw t.Exception;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
