/*
 * Code-behind for the telecom base-station-code management view, plus the view model that lists,
 * adds, edits, deletes and imports codes through BaseManageViewModel. Each fetch asks the
 * RelationshipDepict proxy for a fixed 2000-row page filtered by Keyword. It keeps the proxy's
 * overall total in AllCount, apart from the per-page count handed back to the base. Adding and
 * editing go through the AddTelecomBaseStationCodeViewModel popup, and deletes run one id at a
 * time, ending in a reload.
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
    /// ManageTelecomBaseStationCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class ManageTelecomBaseStationCodeView
    {
        public ManageTelecomBaseStationCodeView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Registers this view model under its navigation URL and binds it to
    /// ManageTelecomBaseStationCodeView.
    /// </summary>
    [RegisterViewModelUrl(typeof(ManageTelecomBaseStationCodeView), "analysis/home/ManageTelecomBaseStationCodeViewModel", false)]
    public class ManageTelecomBaseStationCodeViewModel : BaseManageViewModel<BaseStationCodeModel>
    {
        /// <summary>
        /// Auto-property with no change notification, so the prompt text is fixed at construction.
        /// </summary>
        public override string HintText { get; set; } = "请输入基站码、基站名称、小区名称查询";

        public ManageTelecomBaseStationCodeViewModel()
        {
            ItemSource = new ObservableCollection<BaseStationCodeModel>();
        }

        /// <summary>
        /// Runs the base initialization and then loads the first page without awaiting the refresh.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();

            RefreshByCondition();
        }

        public override BaseInfoEnum CurrentBaseInfoEnum => BaseInfoEnum.TelecomBaseStationCode;

        /// <summary>
        /// Holds the total number of matching codes reported by the proxy; its setter raises
        /// PropertyChanged so bindings show the overall count, while totalCount only covers the
        /// current page.
        /// </summary>
        private int _AllCount;
        public int AllCount { get => _AllCount; set { _AllCount = value; OnPropertyChanged(nameof(AllCount)); } }

        protected override void AddModel()
        {
            PopupWindow(nameof(AddTelecomBaseStationCodeViewModel), $"添加基站码", null, null, callback =>
            {
                var vm = callback as AddTelecomBaseStationCodeViewModel;
                if (vm != null)
                {
                    vm.ConfirmComplated = (rst) =>
                    {
                        // Reloads only when the add popup confirms with success.
                        if (rst)
                        {
                            RefreshByCondition();
                        }
                    };
                }
            }, null, true, true);
        }

        protected override void DeleteModel(BaseStationCodeModel model)
        {
            if (ToolDialog.ShowConfirm("确定要删除？") == true)
            {
                // Deletes by model?.Id, so a null model passes a null id; a failure shows a
                // message, and the reload runs either way.
                if (RelationshipDepictProxy.Instance.DeleteBaseStationCode(model?.Id) == false)
                {
                    ToolDialog.ShowInfo("删除失败！");
                }
                RefreshByCondition();
            }
        }

        protected override void EditModel(BaseStationCodeModel model)
        {
            try
            {
                // Gives the popup both the id and the same model instance in edit mode; on success
                // it moves to page 1 and swaps in the popup's model at the matching row's index if
                // they differ.
                PopupWindow(nameof(AddTelecomBaseStationCodeViewModel), $"编辑基站码", model.Id, null, callback =>
                {
                    var vm = callback as AddTelecomBaseStationCodeViewModel;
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
                                    BaseStationCodeModel oldModel = ItemSource.FirstOrDefault(t => t.Id == vm.PageModel.Id);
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
                LoggerHelper.ShowLocalError(ex, "加载基站码失败");
            }
        }

        protected override List<BaseStationCodeModel> GetItemSourceByCondition(out int totalCount)
        {
            totalCount = 0;
            // Requests a page size of 2000 rather than CurrentPageSize, with a 0-based page index
            // of CurrentPageIndex - 1, so page 1 asks for rows 0 to 1999.
            var dto = RelationshipDepictProxy.Instance.GetJzmList(Keyword, CurrentPageIndex - 1, 2000, 1);
            // totalCount counts only the rows returned, for example 2000 on a full page, while
            // AllCount takes the proxy's TotalCount for all matches.
            totalCount = dto.JZMListDto.Count;
            AllCount = dto.TotalCount;
            return dto.JZMListDto.ConvertAll(t => BaseStationCodeModel.MapToModel(t));
        }

        protected override void MutilDeleteModels(List<string> ids)
        {
            // Walks the ids from last to first and stops at the first failed delete, leaving that
            // id and every id before it in place.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                string id = ids[i];
                if (RelationshipDepictProxy.Instance.DeleteBaseStationCode(id) == false)
                {
                    ToolDialog.ShowInfo("删除失败！");
                    break;
                }
            }
            // After the reload, clears IsBusy on the UI context and rethrows any refresh failure
            // inside the continuation.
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
            // 基站码模板
            param.Add("TemplateType", TemplateTypes.基站码模板);
            // Opens the import window with the base-station-code template, then reloads, resets to
            // page 1 and clears the keyword.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://dataimport/importviewmodel"), null, param, false, true);
            RefreshByCondition();
            CurrentPageIndex = 1;
            Keyword = "";
        }
    }
}
