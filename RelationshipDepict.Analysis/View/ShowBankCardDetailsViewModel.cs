/*
 * Loads bank card transaction rows for one of five search kinds and lets the user tag selected
 * rows. InitParm copies a string-keyed parameter dictionary into properties. Initialized reads
 * those properties and builds a BankCardDetailsSearchDto from them. It queries
 * RelationshipServiceProxy, sorts the rows by TradeDate and maps them to BankCardFormDetailsModel,
 * then replaces BankCardDetailsList. The search therefore reflects whatever InitParm stored before
 * Initialized runs. AddTagsCommand turns the selected rows into tag models and opens a tag box.
 * The tag box's confirm callback writes the chosen titles through CustomTagClient.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrl(typeof(ShowBankCardDetailsView), "ShowBankCardDetailsViewModel", false)]
    public class ShowBankCardDetailsViewModel : RsWindowBase
    {
        #region ---表达式---
        /// <summary>
        /// Starts as an empty collection, so the bound list is never null, and it stays empty when
        /// Type matches no branch.
        /// </summary>
        private ObservableCollection<BankCardFormDetailsModel> _BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>();

        #endregion ---表达式---
        #region ---构造函数---
        /// <summary>
        /// Fixes the window at 800 by 730 with maximize allowed, and creates both commands here so
        /// they exist before any binding reads them.
        /// </summary>
        public ShowBankCardDetailsViewModel()
        {
            Width = 800;
            Height = 730;
            CanMaxBox = true;
            CancelCommand = new DelegateCommand(this.CancelExecute);
            AddTagsCommand = new DelegateCommand(this.AddTagsCommandExecute);
        }

        #endregion ---构造函数---

        #region ---实现方法---
        /// <summary>
        /// Every key is optional, and a missing key leaves its property unchanged. A null
        /// dictionary sets only the title. int.Parse throws on a non-numeric "type", and there is
        /// no try here, so the exception reaches the caller.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Set before the null check, so the title is applied even when no parameters are
            // passed.
            Name = "资金交易明细";
            if (param != null)
            {
                if (param.ContainsKey("type"))
                {
                    Type = int.Parse(param["type"].ToString());
                }
                if (param.ContainsKey("taskid"))
                {
                    TaskId = param["taskid"].ToString();
                }
                if (param.ContainsKey("personid0"))
                {
                    PersonID_0 = param["personid0"].ToString();
                }
                if (param.ContainsKey("personid1"))
                {
                    PersonID_1 = param["personid1"].ToString();
                }
                if (param.ContainsKey("bankcard0"))
                {
                    BankCardNO_0 = param["bankcard0"].ToString();
                }
                if (param.ContainsKey("bankcard1"))
                {
                    BankCardNO_1 = param["bankcard1"].ToString();
                }
                if (param.ContainsKey("begindate"))
                {
                    // Convert.ToDateTime returns DateTime.MinValue for a null value. Mapping
                    // MinValue back to null means a missing or null date leaves the search
                    // unbounded on that side.
                    BeginDate = Convert.ToDateTime(param["begindate"]);
                    if (BeginDate == DateTime.MinValue)
                    {
                        BeginDate = null;
                    }
                }
                if (param.ContainsKey("enddate"))
                {
                    EndDate = Convert.ToDateTime(param["enddate"]);
                    if (EndDate == DateTime.MinValue)
                    {
                        EndDate = null;
                    }
                }
                if (param.ContainsKey("startmoney"))
                {
                    // Convert.ToDecimal turns a null value into 0, so unlike the dates, a null
                    // amount becomes a bound of 0 rather than no bound.
                    StartMoney = Convert.ToDecimal(param["startmoney"]);
                }
                if (param.ContainsKey("endmoney"))
                {
                    EndMoney = Convert.ToDecimal(param["endmoney"]);
                }
                if (param.ContainsKey("direction"))
                {
                    // Only the type 3 and 4 branches read Direction.
                    Direction = Convert.ToInt32(param["direction"]);
                }
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            // All loading sits inside this try, so IsBusy is cleared on both success and failure.
            try
            {
                IsBusy = true;

                // Type picks the search: 0 for one card, 1 for person to person, 2 for person to
                // card, 3 for card to card, 4 for the money into or out of some cards. No other
                // value loads any rows.
                if (Type == 0)
                {
                    var dto = new BankCardDetailsSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = new List<string> { BankCardNO_0 },
                        ShowPersonSource = true
                    };
                    // The single-card search passes no date or amount bounds and asks for person
                    // source data. Rows are sorted by ascending TradeDate before mapping.
                    var list = AutoMapperHelper.MapToList<BankCardFormDetailsModel>(RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(dto).OrderBy(t => t.TradeDate));
                    BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(list);
                }

                if (Type == 1)
                {
                    // Both people are fetched, and their card numbers are taken from ElementList
                    // entries whose EType equals the ACCOUNT enum name. The first person's cards
                    // are the accounts searched, and the second's are the counterparts.
                    var person = RelationshipServiceProxy.Instance.GetPerson(PersonID_0);
                    var person2 = RelationshipServiceProxy.Instance.GetPerson(PersonID_1);

                    var sourceCardList = person.ElementList.Where(p => p.EType == ElementTypeEnum.ACCOUNT.ToString()).Select(p => p.EValue).ToList();
                    var targetCardList = person2.ElementList.Where(p => p.EType == ElementTypeEnum.ACCOUNT.ToString()).Select(p => p.EValue).ToList();

                    var dto = new BankCardDetailsSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = sourceCardList,
                        OtherNumberList = targetCardList,
                        BeginDate = BeginDate,
                        EndDate = EndDate,
                        StartMoney = StartMoney,
                        EndMoney = EndMoney
                    };
                    var list = AutoMapperHelper.MapToList<BankCardFormDetailsModel>(RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(dto).OrderBy(t=>t.TradeDate));
                    BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(list);
                }
                if (Type == 2)
                {
                    // The source cards come from the person's ACCOUNT elements, and the
                    // counterpart is the single card BankCardNO_1.
                    var sourceCardList = RelationshipServiceProxy.Instance.GetPerson(PersonID_0).ElementList.Where(p => p.EType == ElementTypeEnum.ACCOUNT.ToString()).Select(p => p.EValue).ToList();
                    var targetCardList = new List<string> { BankCardNO_1 };

                    var dto = new BankCardDetailsSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = sourceCardList,
                        OtherNumberList = targetCardList,
                        BeginDate = BeginDate,
                        EndDate = EndDate,
                        StartMoney = StartMoney,
                        EndMoney = EndMoney
                    };
                    var list = AutoMapperHelper.MapToList<BankCardFormDetailsModel>(RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(dto).OrderBy(t => t.TradeDate));
                    BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(list);
                }
                if (Type == 3 || Type == 4)
                {
                    // Type 4: BankCardNO_0 holds the cards of a merged row comma-joined, and
                    // BankCardNO_1, when given, is the counterpart.
                    var sourceCardList = BankCardNO_0.Split(',').ToList();
                    // Example: BankCardNO_0 "A,B" gives sources ["A","B"]. Type 3 always puts
                    // BankCardNO_1 in the counterpart list, even when it is empty. Type 4 with no
                    // BankCardNO_1 sends an empty list, which leaves the counterpart open. A null
                    // BankCardNO_0 throws on Split, and the catch below reports it.
                    var targetCardList = Type == 4 && string.IsNullOrEmpty(BankCardNO_1) ? new List<string>() : new List<string> { BankCardNO_1 };

                    var dto = new BankCardDetailsSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = sourceCardList,
                        OtherNumberList = targetCardList,
                        BeginDate = BeginDate,
                        EndDate = EndDate,
                        StartMoney = StartMoney,
                        EndMoney = EndMoney
                    };

                    // Kept unsorted and unmapped here so the direction filter can read raw
                    // MasterAccount, OtherAccountNumber and TradeDirection values.
                    var list = RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(dto);

                    // Types 3 and 4 filter by direction, and do so after the service call, so
                    // the filter works on the full list the service returns.
                    if (Direction != null)
                    {
                        if (Direction == 1)
                        {
                            // Direction 1 keeps rows where money flows out of the BankCardNO_0 cards, seen
                            // from either side. Example: a row with MasterAccount = BankCardNO_1,
                            // TradeDirection 0 and OtherAccountNumber = BankCardNO_0 is kept here.
                            list = list.Where(t => (t.TradeDirection == 1 && sourceCardList.Contains(t.MasterAccount)) || (t.TradeDirection == 0 && sourceCardList.Contains(t.OtherAccountNumber))).ToList();
                        }
                        else if (Direction == 0)
                        {
                            // Direction 0 keeps rows where money flows into the BankCardNO_0 cards: their
                            // own incoming rows plus rows recorded on the other side as outgoing
                            // to them.
                            list = list.Where(t =>(t.TradeDirection==0&& sourceCardList.Contains(t.MasterAccount))||( t.TradeDirection == 1 && sourceCardList.Contains(t.OtherAccountNumber))).ToList();
                        }
                    }

                    // Sorting happens after filtering, so the displayed rows are both filtered and
                    // in ascending TradeDate order.
                    var dataList = AutoMapperHelper.MapToList<BankCardFormDetailsModel>(list.OrderBy(t => t.TradeDate));
                    BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(dataList);
                }

                // Reached only when no branch threw.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // On failure the user sees the error, and BankCardDetailsList keeps whatever it
                // held before.
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// Selects the search branch in Initialized: 0 to 4 load rows, and any other value leaves
        /// the list unchanged.
        /// </summary>
        public int Type { get; set; }

        public string TaskId { get; set; }

        public string PersonID_0 { get; set; }

        public string PersonID_1 { get; set; }

        public string BankCardNO_0 { get; set; }
        public string BankCardNO_1 { get; set; }

        /// <summary>
        /// The setter swaps the whole collection and raises a change notice, so the view rebinds to
        /// the new rows instead of receiving per-item updates.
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
                OnPropertyChanged("BankCardDetailsList");
            }
        }

        /// <summary>
        /// Set only through InitParm. Null means the search has no lower date bound.
        /// </summary>
        private DateTime? BeginDate { get; set; }

        private DateTime? EndDate { get; set; }

        private decimal? StartMoney { get; set; }

        private decimal? EndMoney { get; set; }

        /// <summary>
        /// Null, or any value other than 0 or 1, means no direction filter is applied.
        /// </summary>
        private int? Direction { get; set; }

        #endregion ---实现方法---

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand AddTagsCommand { get; set; }

        /// <summary>
        /// obj is the set of selected rows. A null or non-enumerable argument does nothing. Only
        /// BankCardFormDetailsModel items with a non-empty Id become tag models.
        /// </summary>
        private void AddTagsCommandExecute(object obj)
        {
            if (obj == null) return;
            var list = obj as IEnumerable<object>;
            if (list == null) return;
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
            Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
            foreach (object t in list)
            {
                BankCardFormDetailsModel bankCardModel = t as BankCardFormDetailsModel;
                if (bankCardModel != null && !string.IsNullOrEmpty(bankCardModel.Id))
                {
                    // Each model tags the row by its Id as a detail tag on a bank card object.
                    // TitleNames stays empty until the user confirms titles in the tag box.
                    ModifyApplyCustomTagModel customTagModel = new ModifyApplyCustomTagModel();
                    customTagModel.TagValue = bankCardModel.Id;
                    customTagModel.TitleNames = new List<string>();
                    customTagModel.TitleType = ((int)TagTypeEnum.Detail).ToString();
                    customTagModel.ObjectType = (int)CardObjectTypeEnum.BankCard;
                    TagApplyModels.Add(customTagModel);
                    //获取已经添加的标签
                    var titleList = bankCardModel.TagObject?.Tags?.Select(tag => tag.Title).ToList();
                    if (!string.IsNullOrEmpty(bankCardModel.TagValue) && titleList != null && !dic.ContainsKey(bankCardModel.TagValue))
                    {
                        dic.Add(bankCardModel.TagValue, titleList);
                    }
                }
            }
            // No tag box opens when no selected row qualified.
            if (TagApplyModels.Count > 0)
            {
                // Opens the tag box with type=2 and the current task id in the URI, and passes the
                // prepared models along. The callback below is attached only if the created model
                // is an AddTagBoxModel.
                this.NavigationService.OpenWindow<AddTagBox>(new Uri("tortavio://AddTagBoxModel?type=2&taskId=" + TaskId), model =>
                {
                    var vm = model as AddTagBoxModel;
                    if (vm != null)
                    {
                        // On confirm, every model receives the same chosen title list, and all
                        // models are sent in one CreateOrUpdateTags call. A failure is logged
                        // rather than shown to the user.
                        vm.ConfirmComplated = (data) =>
                        {
                            TagApplyModels.ForEach(c => { c.TitleNames = data; });
                            try
                            {
                                CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, TaskId);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };
                    }
                }, TagApplyModels, false);
            }
        }

        private void ConfirmExecute(object obj)
        {
            this.Windowbase.Close();
        }

        /// <summary>
        /// Closes the hosting window without changing any data.
        /// </summary>
        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
    }
}
