/*
 * Shows the cash deposit and withdrawal flows of one bank account in a grid and lets the user tag
 * selected rows. InitParm stores the task id and account number from the navigation parameters.
 * Initialized then fetches the flows on a background task through RelationshipServiceProxy, maps
 * them to BankCardFormDetailsModel rows and replaces BankCardDetailsList. The add-tags command
 * turns the selected rows into ModifyApplyCustomTagModel entries, opens a tag dialog, and saves
 * the chosen titles through CustomTagClient once the dialog is confirmed. The grid-loaded command
 * makes one column with a fixed header visible.
 */
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AccountportaitCashInOutlView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountportaitCashInOutlView : System.Windows.Controls.UserControl
    {
        public AccountportaitCashInOutlView()
        {
            InitializeComponent();
        }
    }

    [RegisterViewModelUrlAttribute(typeof(AccountportaitCashInOutlView))]
    public class AccountportaitCashInOutlViewModel : TViewModelBase
    {
        public DelegateCommand AddTagsCommand { get; set; }
        public DelegateCommand TradeGridViewLoadedCommand { get; set; }

        public string TaskId
        {
            get; set;
        }
        /// <summary>
        /// Account number read from the "bankcard0" parameter; Initialized searches flows for this
        /// account only.
        /// </summary>
        public string BankCardNO_0 { get; set; }
        private ObservableCollection<BankCardFormDetailsModel> _BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>();
        /// <summary>
        /// Initialized replaces this collection as a whole rather than adding items, so the
        /// setter's change notification is what refreshes the bound grid.
        /// </summary>
        public ObservableCollection<BankCardFormDetailsModel> BankCardDetailsList
        {
            get
            {
                return _BankCardDetailsList;
            }
            set
            {
                _BankCardDetailsList = value;
                this.OnPropertyChanged("BankCardDetailsList");
            }
        }
        private DateTime? BeginDate { get; set; }
        private DateTime? EndDate { get; set; }
        private decimal? StartMoney { get; set; }
        private decimal? EndMoney { get; set; }
        private int? Direction { get; set; }
        public bool ShowCashInOutColumn { get; set; } = true;
        public AccountportaitCashInOutlViewModel()
        {
            AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
            TradeGridViewLoadedCommand = new DelegateCommand(TradeGridViewLoadedCommandExecute);
        }

        /// <summary>
        /// Builds one tag request for each selected row that has a non-empty Id, and takes the tag
        /// kind from the row type: detail rows become Normal, card-tag rows Trade, person-tag rows
        /// PersonInformation. Each request starts with an empty TitleNames that is filled only when
        /// the dialog is confirmed.
        /// </summary>
        private void AddTagsCommandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }

            // A null parameter, or one that is not a sequence (for example a single row instead of
            // the selection list), does nothing.
            if (!(obj is IEnumerable<object> items))
            {
                return;
            }
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
            Dictionary<string, List<string>> types = new Dictionary<string, List<string>>();
            foreach (var item in items)
            {
                // Rows with a null or empty Id are skipped, so a selection made up only of such
                // rows opens no dialog.
                if (item is BankCardFormDetailsModel giRowModel && !string.IsNullOrEmpty(giRowModel.Id))
                {
                    var tag = new ModifyApplyCustomTagModel
                    {
                        TagValue = giRowModel.Id,
                        TitleNames = new List<string>(),
                        TitleType = ((int)TabTitleType.Normal).ToString(),
                        ObjectType = ((int)TabTitleType.Normal),
                    };
                    TagApplyModels.Add(tag);
                    List<string> selectTitles = giRowModel.TagObject?.Tags?.Select(t => { return t.Title; }).ToList();
                    if (!string.IsNullOrEmpty(giRowModel.TagValue) && selectTitles != null && !types.ContainsKey(giRowModel.TagValue))
                    {
                        types.Add(giRowModel.TagValue, selectTitles);
                    }
                }
                if (item is BankCardFormCardTagModel giFlowModel && !string.IsNullOrEmpty(giFlowModel.Id))
                {
                    var tag = new ModifyApplyCustomTagModel
                    {
                        TagValue = giFlowModel.Id,
                        TitleNames = new List<string>(),
                        TitleType = ((int)TabTitleType.Trade).ToString(),
                        ObjectType = ((int)TabTitleType.Trade),
                    };
                    TagApplyModels.Add(tag);
                    List<string> selectTitles = giFlowModel.TagObject?.Tags?.Select(t => { return t.Title; }).ToList();
                    if (!string.IsNullOrEmpty(giFlowModel.TagValue) && selectTitles != null && !types.ContainsKey(giFlowModel.TagValue))
                    {
                        types.Add(giFlowModel.TagValue, selectTitles);
                    }
                }
                if (item is BankCardFormPersonTagModel giPersonModel && !string.IsNullOrEmpty(giPersonModel.Id))
                {
                    var tag = new ModifyApplyCustomTagModel
                    {
                        TagValue = giPersonModel.Id,
                        TitleNames = new List<string>(),
                        TitleType = ((int)TabTitleType.PersonInformation).ToString(),
                        ObjectType = ((int)TabTitleType.PersonInformation),
                    };
                    TagApplyModels.Add(tag);
                    List<string> selectTitles = giPersonModel.TagObject?.Tags?.Select(t => { return t.Title; }).ToList();
                    if (!string.IsNullOrEmpty(giPersonModel.TagValue) && selectTitles != null && !types.ContainsKey(giPersonModel.TagValue))
                    {
                        types.Add(giPersonModel.TagValue, selectTitles);
                    }
                }
            }
            // With no qualifying rows nothing is opened or saved.
            if (TagApplyModels.Count > 0)
            {
                // The callback receives the dialog's model, and TagApplyModels is also passed as
                // the last argument to OpenWindow.
                NavigationService.OpenWindow<AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type={2}&taskId={TaskId}"), (para) =>
                {
                    if (para is AddTagBoxModel addTagBoxModel)
                    {
                        // Saving is wired only to the dialog's confirm handler; no other path in
                        // this method calls CreateOrUpdateTags.
                        addTagBoxModel.ConfirmComplated = data =>
                        {
                            // Every request gets the same chosen title list, replacing the empty
                            // lists set above, so all selected rows end up with identical titles.
                            TagApplyModels.ForEach(c => c.TitleNames = data);
                            try
                            {
                                // A save failure is logged and not rethrown.
                                CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, TaskId);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };
                    }

                }, TagApplyModels);

            }
        }

        /// <summary>
        /// Runs when the grid loads. It picks the first column whose header text equals the fixed
        /// label, comparing a null header as empty, and makes it visible. A non-grid parameter or a
        /// missing column changes nothing, and any exception is logged.
        /// </summary>
        private void TradeGridViewLoadedCommandExecute(object obj)
        {
            try
            {
                if (obj is RadGridView gridView)
                {
                    var column = gridView.Columns.Cast<Telerik.Windows.Controls.GridViewColumn>()?.FirstOrDefault(a => ((a.Header?.ToString() ?? "") == "存取现"));
                    if (column != null)
                        column.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }


        /// <summary>
        /// Reads "taskid" and "bankcard0" only when present; a null dictionary or a missing key
        /// keeps the previous value, which Initialized then uses as it is. The view name is set
        /// even without parameters.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            Name = "存取现明细";
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    TaskId = param["taskid"].ToString();
                }
                if (param.ContainsKey("bankcard0"))
                {
                    BankCardNO_0 = param["bankcard0"].ToString();
                }
            }
        }
        /// <summary>
        /// Uses TaskId and BankCardNO_0, so InitParm has to set them before this runs.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            // The task is started on the default scheduler so the remote search does not block the
            // calling thread. IsBusy covers the whole search, and the finally block clears it even
            // when the search or the mapping fails.
            Task searchingTradFlowTask = new Task(() =>
            {
                try
                {
                    IsBusy = true;
                    List<BankCardDetailsDto> BankCardSummarys = new List<BankCardDetailsDto>();
                    // The account list has one element, so the search covers only the account from
                    // InitParm, with person source information requested.
                    BankCardDetailsSearchDto bankCardDetailsSearchDto = new BankCardDetailsSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = new List<string>() { BankCardNO_0},
                        ShowPersonSource = true
                    };

                    var result = RelationshipServiceProxy.Instance.GetCashInOutBankFlowList(bankCardDetailsSearchDto);

                    // The result is mapped in one step and wrapped in a new collection, and that
                    // collection is assigned to BankCardDetailsList from the background task.
                    List<BankCardFormDetailsModel> convertList = AutoMapperHelper.MapToList<BankCardFormDetailsModel>(result);
                    BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(convertList);
                }
                catch (Exception e)
                {
                    // Unlike the command handlers, which only log, search errors are shown.
                    ExceptionHelper.Show(e);
                }
                finally
                {
                    IsBusy = false;
                }
            });
            searchingTradFlowTask.Start();

        }
    }
}
