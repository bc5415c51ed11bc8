/*
 * Loads a list of bill records into a resizable window and lets the user tag selected rows.
 * InitParm copies caller parameters (mode, task, people, account numbers, date and amount bounds,
 * direction) into properties. Initialized then reads those values, so it relies on InitParm having
 * run first. It builds a WXBillSearchDto according to Type, queries RelationshipServiceProxy, maps
 * the results to WXBillModel and publishes them in WXBillList ordered by TradeDate. AddTagsCommand
 * turns the selected rows into tag requests, opens AddTagBox, and sends the chosen titles through
 * CustomTagClient when the box confirms.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;
namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 查看
    /// </summary>
    [RegisterViewModelUrl(typeof(ShowWXBillDetailView), "ShowWXBillDetailViewModel", isStatic: false)]
    public class ShowWXBillDetailViewModel : RsWindowBase
    {
        /// <summary>
        /// Sets the default 800 by 730 window size, allows maximizing, and wires both commands to
        /// their handlers.
        /// </summary>
        public ShowWXBillDetailViewModel()
        {
            this.Width = 800.00;
            this.Height = 730.00;
            CanMaxBox = true;
            CancelCommand = new DelegateCommand(CancelExecute);
            AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
        }

        /// <summary>
        /// Expects the command parameter to be the selected rows as an IEnumerable&lt;object&gt;. A
        /// null or non-enumerable parameter does nothing, and so does a list in which no row yields
        /// a request.
        /// </summary>
        private void AddTagsCommandExecute(object obj)
        {
            if (obj == null)
                return;
            var list = obj as IEnumerable<object>;
            if (list == null)
                return;
            // One request is built per recognised row with a non-empty Id. Its TitleNames stays
            // empty until the tag box confirms.
            var TagApplyModels = new List<ModifyApplyCustomTagModel>();

            Dictionary<string, List<string>> ExitDictionary = new Dictionary<string, List<string>>();

            foreach (var row in list)
            {
                // Each row's runtime type sets the request codes: WXBillModel gives TitleType "2"
                // and ObjectType 1. A row whose Id is null or empty is skipped.
                var wx = row as WXBillModel;
                if (wx != null && !string.IsNullOrEmpty(wx.Id))
                {
                    var item = new ModifyApplyCustomTagModel();
                    item.TagValue = wx.Id;
                    item.TitleNames = new List<string>();
                    item.TitleType = "2";
                    item.ObjectType = 1;
                    TagApplyModels.Add(item);

                    var tag = wx.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (string.IsNullOrEmpty(wx.TagValue) == false && tag != null && !ExitDictionary.ContainsKey(wx.TagValue))
                        ExitDictionary.Add(wx.TagValue, tag);
                }

                // Each row is tested against all three types independently. WXAccountTagModel rows
                // give TitleType "1" and ObjectType 4.
                var payAccount = row as WXAccountTagModel;
                if (payAccount != null && !string.IsNullOrEmpty(payAccount.Id))
                {
                    var item = new ModifyApplyCustomTagModel();
                    item.TagValue = payAccount.Id;
                    item.TitleNames = new List<string>();
                    item.TitleType = "1";
                    item.ObjectType = 4;
                    TagApplyModels.Add(item);
                }

                // BankCardFormPersonTagModel rows give TitleType "3" and ObjectType 6. Rows of any
                // other type add no request.
                var personAccount = row as BankCardFormPersonTagModel;
                if (personAccount != null && !string.IsNullOrEmpty(personAccount.Id))
                {
                    var item = new ModifyApplyCustomTagModel();
                    item.TagValue = personAccount.Id;
                    item.TitleNames = new List<string>();
                    item.TitleType = "3";
                    item.ObjectType = 6;
                    TagApplyModels.Add(item);

                    var tag = personAccount.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (string.IsNullOrEmpty(personAccount.TagValue) == false && tag != null && !ExitDictionary.ContainsKey(personAccount.TagValue))
                        ExitDictionary.Add(personAccount.TagValue, tag);
                }
            }

            // The tag box opens only when at least one request was built. The current TaskId goes
            // into the query string, and the request list is passed along as the window parameter.
            if (TagApplyModels.Count > 0)
                NavigationService.OpenWindow<Miverio.IA.Client.Controls.Tag.View.AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type=2&taskId={this.TaskId}"), para =>
                {
                    // If the created view model is not an AddTagBoxModel, no confirm callback is
                    // attached and nothing is saved.
                    var library = para as AddTagBoxModel;
                    if (library != null)
                    {
                        library.ConfirmComplated = data =>
                        {
                            // The same confirmed title list replaces the empty TitleNames on every
                            // request. For example, three selected rows all receive identical
                            // titles.
                            TagApplyModels.ForEach(c => c.TitleNames = data);
                            try
                            {
                                // All requests are sent in one call scoped to the task. A failure
                                // is only logged, with no message to the user, unlike load errors
                                // in Initialized.
                                CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, this.TaskId);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };
                    }
                }, TagApplyModels, false, false);
        }

        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 任务id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 人员id
        /// </summary>
        public string PersonID_0 { get; set; }

        /// <summary>
        /// 人员id
        /// </summary>
        public string PersonID_1 { get; set; }

        /// <summary>
        /// 银行卡号
        /// </summary>
        public string BankCardNO_0 { get; set; }

        /// <summary>
        /// 银行卡号
        /// </summary>
        public string BankCardNO_1 { get; set; }

        /// <summary>
        /// Backing store for WXBillList. Initialized replaces the whole collection rather than
        /// editing it, so the setter raises the change notification and the binding picks up the
        /// new instance.
        /// </summary>
        private ObservableCollection<WXBillModel> _BankCardDetailsList = new ObservableCollection<WXBillModel>();
        public ObservableCollection<WXBillModel> WXBillList
        {
            get
            {
                return _BankCardDetailsList;
            }
            set
            {
                _BankCardDetailsList = value;
                this.OnPropertyChanged("WXBillList");
            }
        }

        /// <summary>
        /// Optional query bounds filled by InitParm. Null means no bound is applied in the filter.
        /// </summary>
        private DateTime? BeginDate { get; set; }
        private DateTime? EndDate { get; set; }
        private decimal? StartMoney { get; set; }
        private decimal? EndMoney { get; set; }
        private int? Direction { get; set; }
        /// <summary>
        /// Keys are matched exactly and in lower case. A missing key leaves the property at its
        /// default, so an absent "type" keeps Type at 0. A "type" value that is not an integer
        /// makes int.Parse throw.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            this.Name = "微信交易明细";
            if (param != null)
            {
                if (param.ContainsKey("type"))
                    Type = int.Parse(param["type"].ToString());
                if (param.ContainsKey("taskid"))
                    TaskId = param["taskid"].ToString();
                if (param.ContainsKey("personid0"))
                    PersonID_0 = param["personid0"].ToString();
                if (param.ContainsKey("personid1"))
                {
                    PersonID_1 = param["personid1"].ToString();
                }

                if (param.ContainsKey("bankcard0"))
                    BankCardNO_0 = param["bankcard0"].ToString();
                // An empty "bankcard1" is ignored, leaving BankCardNO_1 null instead of an empty
                // string.
                if (param.ContainsKey("bankcard1") && param["bankcard1"].ToString() != "")
                {
                    BankCardNO_1 = param["bankcard1"].ToString();
                }

                if (param.ContainsKey("begindate"))
                {
                    // Convert.ToDateTime yields DateTime.MinValue for a null value. That result,
                    // or an explicit MinValue, is turned back into "no lower bound".
                    BeginDate = Convert.ToDateTime(param["begindate"]);
                    if (BeginDate == DateTime.MinValue)
                        BeginDate = null;
                }
                if (param.ContainsKey("enddate"))
                {
                    EndDate = Convert.ToDateTime(param["enddate"]);
                    if (EndDate == DateTime.MinValue)
                        EndDate = null;
                }
                // Only the exact text "0" means "no bound". For example, "0" leaves StartMoney
                // null, while "0.00" sets a lower bound of 0.
                if (param.ContainsKey("startmoney") && param["startmoney"].ToString() != "0")
                {
                    StartMoney = Convert.ToDecimal(param["startmoney"]);
                }
                if (param.ContainsKey("endmoney") && param["endmoney"].ToString() != "0")
                {
                    EndMoney = Convert.ToDecimal(param["endmoney"]);
                }
                if (param.ContainsKey("direction"))
                {
                    // Direction is used only by the Type 3 query.
                    Direction = Convert.ToInt32(param["direction"]);
                }
            }
        }

        /// <summary>
        /// Type selects one of four queries, 0 to 3. Any other value runs none of them and leaves
        /// WXBillList unchanged.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            try
            {
                // IsBusy is cleared at the end of the try block. If a query throws, IsBusy is
                // cleared and the error is shown.
                IsBusy = true;
                // Type 0 queries the single account BankCardNO_0 with ShowPersonSource set. It
                // ignores the date, amount and direction bounds.
                if (Type == 0)
                {
                    var filter = new WXBillSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = new List<string> { BankCardNO_0 },
                        ShowPersonSource = true
                    };
                    var list = RelationshipServiceProxy.Instance.GetWXBillListByFilter(filter)
                        .OrderBy(t => t.TradeDate).ToList();
                    var tempEntity = AutoMapperHelper.MapToList<WXBillModel>(list);
                    WXBillList = new ObservableCollection<WXBillModel>(tempEntity);
                }

                if (Type == 1)
                {
                    // Both people are fetched by id. The numbers derived from them form the two
                    // sides of the search.
                    var peron0 = RelationshipServiceProxy.Instance.GetPerson(PersonID_0);
                    var peron1 = RelationshipServiceProxy.Instance.GetPerson(PersonID_1);
                    // Each person's accounts are taken to be the values of their PHONE
                    // elements. A person with no such elements gives an empty list.
                    var numberlist1 = peron0.ElementList
                        .Where(p => p.EType == ElementTypeEnum.PHONE.ToString())
                        .Select(p => p.EValue).ToList();
                    var numberlist2 = peron1.ElementList
                        .Where(p => p.EType == ElementTypeEnum.PHONE.ToString())
                        .Select(p => p.EValue).ToList();
                    // AccountList holds the first person's numbers and OtherNumberList the
                    // second's, with the optional date and amount bounds applied.
                    var filter = new WXBillSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = numberlist1,
                        OtherNumberList = numberlist2,
                        BeginDate = this.BeginDate,
                        EndDate = this.EndDate,
                        StartMoney = this.StartMoney,
                        EndMoney = this.EndMoney,
                    };
                    var list = RelationshipServiceProxy.Instance.GetWXBillListByFilter(filter)
                        .OrderBy(t => t.TradeDate).ToList();
                    var tempEntity = AutoMapperHelper.MapToList<WXBillModel>(list);
                    WXBillList = new ObservableCollection<WXBillModel>(tempEntity);
                }

                if (Type == 2)
                {
                    // Type 2 matches the first person's phone values against the single
                    // counterpart BankCardNO_1. If "bankcard1" was empty, that list holds one null
                    // entry.
                    var numberlist1 = RelationshipServiceProxy.Instance.GetPerson(PersonID_0).ElementList
                    .Where(p => p.EType == ElementTypeEnum.PHONE.ToString())
                    .Select(p => p.EValue).ToList();
                    var numberlist2 = new List<string> { BankCardNO_1 };
                    var filter = new WXBillSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = numberlist1,
                        OtherNumberList = numberlist2,
                        BeginDate = this.BeginDate,
                        EndDate = this.EndDate,
                        StartMoney = this.StartMoney,
                        EndMoney = this.EndMoney,
                    };
                    var list = RelationshipServiceProxy.Instance.GetWXBillListByFilter(filter)
                        .OrderBy(t => t.TradeDate).ToList();
                    var tempEntity = AutoMapperHelper.MapToList<WXBillModel>(list);
                    WXBillList = new ObservableCollection<WXBillModel>(tempEntity);
                }

                if (Type == 3)
                {
                    // Type 3 searches between the two account numbers directly.
                    var numberlist1 = new List<string> { BankCardNO_0 };
                    var numberlist2 = new List<string> { BankCardNO_1 };
                    var filter = new WXBillSearchDto
                    {
                        TaskId = TaskId,
                        AccountList = numberlist1,
                        OtherNumberList = numberlist2,
                        BeginDate = this.BeginDate,
                        EndDate = this.EndDate,
                        StartMoney = this.StartMoney,
                        EndMoney = this.EndMoney,
                    };
                    var list = RelationshipServiceProxy.Instance.GetWXBillListByFilter(filter);
                    // Direction is judged from BankCardNO_0's side: TradeDirection is read against
                    // whichever column holds that account. A Direction other than 0 or 1 keeps
                    // every record.
                    if (Direction != null)
                    {
                        if (Direction == 1)
                        {
                            // With Direction 1, a record with AccountNumber equal to BankCardNO_0
                            // and TradeDirection true is kept. A record where BankCardNO_0 is the
                            // other account is kept only if TradeDirection is false.
                            list = list.Where(t => (t.TradeDirection && t.AccountNumber == BankCardNO_0) || (!t.TradeDirection && t.OtherAccountNumber == BankCardNO_0)).ToList();
                        }
                        else if (Direction == 0)
                        {
                            // Direction 0 is the mirror case: the same record with TradeDirection
                            // true is dropped here, because each test uses the opposite flag.
                            list = list.Where(t => (!t.TradeDirection && t.AccountNumber == BankCardNO_0) || (t.TradeDirection && t.OtherAccountNumber == BankCardNO_0)).ToList();
                        }
                    }

                    // Sorting happens after the direction filter, so only the kept records are
                    // ordered by TradeDate.
                    var tempEntity = AutoMapperHelper.MapToList<WXBillModel>(list.OrderBy(t => t.TradeDate));
                    WXBillList = new ObservableCollection<WXBillModel>(tempEntity);
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // Load errors are shown to the user, and the list keeps its previous contents.
                ExceptionHelper.Show(ex, null);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// 添加标签
        /// </summary>
        public DelegateCommand AddTagsCommand { get; set; }

        private void ConfirmExecute(object obj)
        {
            this.Windowbase.Close();
        }
        /// <summary>
        /// Bound to CancelCommand. It closes the hosting window through Windowbase.
        /// </summary>
        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
    }
}
