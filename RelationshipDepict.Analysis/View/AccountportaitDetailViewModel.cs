/*
 * A view model for a window that lists bank-card transaction rows and lets the user tag them.
 * InitParm copies navigation parameters (query type, task id, person ids, card numbers, date and
 * amount bounds) into properties. Initialized then uses Type to build one of four search requests,
 * calls RelationshipServiceProxy, and maps the rows, sorted by trade date, into
 * BankCardDetailsList. AddTagsCommand turns the selected rows into tag requests and opens
 * AddTagBox. When the user confirms, it writes the chosen tag names onto every request and saves
 * them in one CustomTagClient call. Initialized reads the values InitParm stores, so parameters
 * must be applied before the view finishes initializing.
 */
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
    [RegisterViewModelUrlAttribute(typeof(AccountportaitDetailView))]
    public class AccountportaitDetailViewModel : TViewModelBase
    {
        #region 【命令】

        /// <summary>
        /// 添加标签命令（批量）
        /// </summary>
        public DelegateCommand AddTagsCommand { get; set; }

        /// <summary>
        /// 添加标签命令
        /// </summary>
        private void AddTagsCommandExecute(object obj)
        {
            // The command parameter is expected to be the selected rows; a null parameter does
            // nothing.
            if (obj == null)
            {
                return;
            }

            // Anything that is not a sequence of reference-type items is ignored. A list of row
            // models passes this check through IEnumerable covariance.
            if (!(obj is IEnumerable<object> items))
            {
                return;
            }

            // One request is added per accepted row. Each starts with an empty TitleNames list
            // that is replaced only when the user confirms in the tag window.
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();

            // Keyed by each row's TagValue and holding that row's current tag titles. The first
            // row seen for a TagValue wins; later rows with the same key are skipped rather than
            // added, so Add never throws on duplicates.
            Dictionary<string, List<string>> TagAllOfPerson = new Dictionary<string, List<string>>();

            #region 遍历选中对象

            foreach (var c in items)
            {
                // Rows without an Id are skipped entirely. Detail rows are tagged as bank-card
                // objects with the account manual tag type.
                if (c is BankCardFormDetailsModel bankCardFormDetailsModel && !string.IsNullOrEmpty(bankCardFormDetailsModel.Id))
                {
                    ModifyApplyCustomTagModel tagApplyModel = new ModifyApplyCustomTagModel();
                    tagApplyModel.TagValue = bankCardFormDetailsModel.Id;
                    tagApplyModel.TitleNames = new List<string>();
                    tagApplyModel.TitleType = ((int)TagType.AccountManualTag).ToString();
                    tagApplyModel.ObjectType = (int)ObjectType.BankCard;
                    TagApplyModels.Add(tagApplyModel);
                    // If the row has no TagObject or no Tags, v_Tag is null. The row then still
                    // gets a request but is not recorded in the dictionary.
                    List<string> v_Tag = bankCardFormDetailsModel.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (!string.IsNullOrEmpty(bankCardFormDetailsModel.TagValue) && v_Tag != null && !TagAllOfPerson.ContainsKey(bankCardFormDetailsModel.TagValue))
                    {
                        TagAllOfPerson.Add(bankCardFormDetailsModel.TagValue, v_Tag);
                    }
                }

                // Handled exactly like detail rows: bank-card object, account manual tag type.
                if (c is BankCardFormCardTagModel bankCardFormPersonModel && !string.IsNullOrEmpty(bankCardFormPersonModel.Id))
                {
                    ModifyApplyCustomTagModel tagApplyModel = new ModifyApplyCustomTagModel();
                    tagApplyModel.TagValue = bankCardFormPersonModel.Id;
                    tagApplyModel.TitleNames = new List<string>();
                    tagApplyModel.TitleType = ((int)TagType.AccountManualTag).ToString();
                    tagApplyModel.ObjectType = (int)ObjectType.BankCard;
                    TagApplyModels.Add(tagApplyModel);
                    List<string> v_Tag = bankCardFormPersonModel.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (!string.IsNullOrEmpty(bankCardFormPersonModel.TagValue) && v_Tag != null && !TagAllOfPerson.ContainsKey(bankCardFormPersonModel.TagValue))
                    {
                        TagAllOfPerson.Add(bankCardFormPersonModel.TagValue, v_Tag);
                    }
                }

                // These rows differ from the two kinds above: they are tagged as person objects
                // with the fund person tag type.
                if (c is BankCardFormPersonTagModel bankCardFormFundHabitModel && !string.IsNullOrEmpty(bankCardFormFundHabitModel.Id))
                {
                    ModifyApplyCustomTagModel tagApplyModel = new ModifyApplyCustomTagModel();
                    tagApplyModel.TagValue = bankCardFormFundHabitModel.Id;
                    tagApplyModel.TitleNames = new List<string>();
                    tagApplyModel.TitleType = ((int)TagType.FundPersonTag).ToString();
                    tagApplyModel.ObjectType = (int)ObjectType.Person;
                    TagApplyModels.Add(tagApplyModel);
                    List<string> v_Tag = bankCardFormFundHabitModel.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (!string.IsNullOrEmpty(bankCardFormFundHabitModel.TagValue) && v_Tag != null && !TagAllOfPerson.ContainsKey(bankCardFormFundHabitModel.TagValue))
                    {
                        TagAllOfPerson.Add(bankCardFormFundHabitModel.TagValue, v_Tag);
                    }
                }
            }

            #endregion 遍历选中对象

            // The tag window opens only when at least one selected row had a non-empty Id.
            if (TagApplyModels.Count > 0)
            {

                // The URL carries type=2 and the current task id. The action receives the window's
                // view model after it is created, which is where the confirm handler gets
                // attached.
                NavigationService.OpenWindow<AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type=2&taskId={this.TaskId}"),
                        new Action<HViewModelBase>(para =>
                        {
                            if (para is AddTagBoxModel addTagBoxModel)
                            {
                                // Every request is given the same list instance returned by the
                                // dialog. For example, three selected rows and tags A and B give
                                // three requests that all reference one two-item list.
                                addTagBoxModel.ConfirmComplated = data =>
                                {
                                    TagApplyModels.ForEach(c =>
                                    {
                                        c.TitleNames = data;
                                    });

                                    // All requests are sent in a single call scoped to the task
                                    // id.
                                    try
                                    {
                                        // A failed save is logged and shown to the user.
                                        CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, this.TaskId);
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionHelper.CatchAndLog(ex);
                                        ExceptionHelper.Show(ex);
                                    }
                                };
                            }
                        }), TagApplyModels, false);

            }
        }

        #endregion 【命令】

        /// <summary>
        /// Starts as an empty collection, so bindings see an empty list rather than null before
        /// Initialized loads data.
        /// </summary>
        private ObservableCollection<BankCardFormDetailsModel> _BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>();

        public AccountportaitDetailViewModel()
        {
            this.AddTagsCommand = new DelegateCommand(this.AddTagsCommandExecute);
        }

        #region 【属性集合】

        /// <summary>
        /// Selects the query shape in Initialized: 0, 1, 2 or 3. Any other value runs no query and
        /// shows an empty list.
        /// </summary>
        public int Type { get; set; }

        public string TaskId { get; set; }

        public string PersonID_0 { get; set; }

        public string PersonID_1 { get; set; }

        public string BankCardNO_0 { get; set; }

        public string BankCardNO_1 { get; set; }

        /// <summary>
        /// 银行卡明细
        /// </summary>
        public ObservableCollection<BankCardFormDetailsModel> BankCardDetailsList
        {
            get { return _BankCardDetailsList; }
            set
            {
                _BankCardDetailsList = value;
                // The setter raises change notification because Initialized replaces the whole
                // collection instead of editing it in place.
                OnPropertyChanged("BankCardDetailsList");
            }
        }

        /// <summary>
        /// Filter bounds are private and set only from parameters. They are used by query types 1
        /// to 3, not by type 0.
        /// </summary>
        private DateTime? BeginDate { get; set; }

        private DateTime? EndDate { get; set; }

        private decimal? StartMoney { get; set; }

        private decimal? EndMoney { get; set; }

        private int? Direction { get; set; }

        #endregion 【属性集合】

        #region 【赋值取值】

        /// <summary>
        /// Parameter keys are lowercase, and a missing key leaves the property unchanged. A
        /// non-numeric "type" value makes int.Parse throw here, outside any try block.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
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
                    // DateTime.MinValue is treated as no bound. For example, a value of 0001-01-01
                    // ends up as null, so the search is unbounded on that side.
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
                    // Convert.ToDecimal returns 0 for a null object, so a present but null key
                    // gives a zero bound rather than no bound.
                    StartMoney = Convert.ToDecimal(param["startmoney"]);
                }

                if (param.ContainsKey("endmoney"))
                {
                    EndMoney = Convert.ToDecimal(param["endmoney"]);
                }

                if (param.ContainsKey("direction"))
                {
                    Direction = Convert.ToInt32(param["direction"]);
                }
            }
        }

        /// <summary>
        /// 界面初始化完成
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();

            try
            {
                // The busy flag is raised for the duration of the service calls below.
                this.IsBusy = true;

                List<BankCardDetailsDto> dtoList = new List<BankCardDetailsDto>();

                // Type 0 queries one card (BankCardNO_0) with person source shown. It applies no
                // date or amount filters.
                if (this.Type == 0)
                {
                    var pra = new BankCardDetailsSearchDto()
                    {
                        TaskId = this.TaskId,
                        AccountList = new List<string>() { BankCardNO_0 },
                        ShowPersonSource = true,
                    };

                    var list = RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(pra);
                    dtoList.AddRange(list);
                }

                if (this.Type == 1)
                {
                    // Type 1 compares every account of person 0 against every account of person 1,
                    // used as counterparty numbers.
                    var pr = RelationshipServiceProxy.Instance.GetPerson(this.PersonID_0);
                    var pr2 = RelationshipServiceProxy.Instance.GetPerson(this.PersonID_1);

                    // Only elements whose EType equals the ACCOUNT enum name are kept, and their
                    // EValue gives the account numbers.
                    var list2 = pr.ElementList.Where(p => p.EType == ElementTypeEnum.ACCOUNT.ToString()).Select(p => p.EValue).ToList();
                    var list3 = pr2.ElementList.Where(p => p.EType == ElementTypeEnum.ACCOUNT.ToString()).Select(p => p.EValue).ToList();

                    var pra = new BankCardDetailsSearchDto()
                    {
                        TaskId = this.TaskId,
                        AccountList = list2,
                        OtherNumberList = list3,

                        BeginDate = BeginDate,
                        EndDate = EndDate,
                        StartMoney = StartMoney,
                        EndMoney = EndMoney,
                    };

                    var list = RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(pra);
                    dtoList.AddRange(list);
                }

                if (this.Type == 2)
                {
                    // Type 2 compares all accounts of person 0 against the single card
                    // BankCardNO_1.
                    var pr = RelationshipServiceProxy.Instance.GetPerson(this.PersonID_0);

                    var list1 = pr.ElementList.Where(p => p.EType == ElementTypeEnum.ACCOUNT.ToString()).Select(p => p.EValue).ToList();
                    var list3 = new List<string>() { BankCardNO_1 };

                    var pra = new BankCardDetailsSearchDto()
                    {
                        TaskId = this.TaskId,
                        AccountList = list1,
                        OtherNumberList = list3,

                        BeginDate = BeginDate,
                        EndDate = EndDate,
                        StartMoney = StartMoney,
                        EndMoney = EndMoney,
                    };

                    var list = RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(pra);
                    dtoList.AddRange(list);
                }

                if (this.Type == 3)
                {
                    // Type 3 compares card BankCardNO_0 directly against card BankCardNO_1.
                    var list1 = new List<string>() { BankCardNO_0 };
                    var list3 = new List<string>() { BankCardNO_1 };

                    var pra = new BankCardDetailsSearchDto()
                    {
                        TaskId = this.TaskId,
                        AccountList = list1,
                        OtherNumberList = list3,

                        BeginDate = BeginDate,
                        EndDate = EndDate,
                        StartMoney = StartMoney,
                        EndMoney = EndMoney,
                    };

                    var list = RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(pra);
                    dtoList.AddRange(list);
                }

                // Rows are sorted ascending by TradeDate before mapping, and each mapped row is
                // stamped with the task id.
                var res = AutoMapperHelper.MapToList<BankCardFormDetailsModel>(dtoList.OrderBy(t => t.TradeDate));
                res.ForEach(t => { t.TaskId = TaskId; });
                BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(res);

                // IsBusy is cleared on success; when a call throws, the exception is shown
                // and the busy state is cleared as well.
                this.IsBusy = false;
            }
            catch (Exception ex)
            {
                // On any failure, the busy flag is cleared and the error shown.
                // BankCardDetailsList keeps whatever it held before the call.
                this.IsBusy = false;
                ExceptionHelper.Show(ex);
            }
        }

        #endregion 【赋值取值】
    }
}
