/*
 * Lets the user choose which bank-card counterparties of a relationship diagram to lay out, with
 * filters by transaction direction, account-name type, date range and amount. InitParm must run
 * first and store the task id, layout models, account models, current diagram nodes and own-side
 * numbers. Initialized then queries the relationship service, merges the results into one row per
 * account model in allBankCardInfoModels, and publishes them to BankCardInfoModelList. Tag toggles
 * narrow the visible rows from the full set or from the last search result in
 * searchedBankCardInfoModels. Confirm hands the layout models of checked rows to ConfirmComplated
 * and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Diagram.Object;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using RelationshipDepict.Analysis;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系分析筛选对象
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(AccountFilterView), null, false)]
    public class AccountFilterViewModel : RsWindowBase
    {
        #region Fields
        /// <summary>
        /// Backing store for the rows the view shows. Filters replace it with a new collection
        /// rather than editing it in place.
        /// </summary>
        private ObservableCollection<EBankCardInfoModel> _BankCardInfoModelList;

        /// <summary>
        /// Value strings of the checked account-name type tags, such as "个人".
        /// TagFlagSelectedCommandExecute maintains this list, and reset and search empty it.
        /// </summary>
        private List<string> fileter_BillAccountNameTypeList = new List<string>();
        /// <summary>
        /// Direction codes of the checked in/out tags: 1 stands for "出账" and 0 for "入账". It holds
        /// at most these two values, without duplicates.
        /// </summary>
        private List<int> fileter_InOutAccountTypeList = new List<int>();
        private ObservableCollection<TagFlag> _InOutAccountTypeList;
        private ObservableCollection<TagFlag> _BillTagList;
        private ObservableCollection<TagFlag> _BillAccountNameTypeList;
        #endregion

        #region Constructor
        public AccountFilterViewModel()
        {
            this.CanMaxBox = true;
            // Each command is bound by the view. All handlers receive the command parameter as an
            // object.
            this.ConfirmCommand = new DelegateCommand(this.ConfirmExecute);
            this.CancelCommand = new DelegateCommand(this.CancelExecute);
            this.ShowBankCardDetailsCommand = new DelegateCommand(this.ShowBankCardDetailsCommandExecute);
            this.IsCheckedAllBankCardCommand = new DelegateCommand(this.IsCheckedAllBankCardCommandExecute);

            TagFlagTypeSelectedCommand = new DelegateCommand(TagFlagSelectedCommandExecute);
            //账单对方过滤
            ResetBillAccountObjectCommand = new DelegateCommand(ResetBillAccountObjectCommandExecute);
            SearchBillAccountObjectCommand = new DelegateCommand(SearchBillAccountObjectCommandExecute);

            ShowBankCardDetailsDirectionInCommand = new DelegateCommand(ShowBankCardDetailsDirectionInCommandExecute);
            ShowBankCardDetailsDirectionOutCommand = new DelegateCommand(ShowBankCardDetailsDirectionOutCommandExecute);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Task id sent with every service call and placed in the detail window URI.
        /// </summary>
        public string TaskID { get; set; }

        public ObservableCollection<EBankCardInfoModel> BankCardInfoModelList
        {
            get => _BankCardInfoModelList;
            set
            {
                _BankCardInfoModelList = value;
                OnPropertyChanged(nameof(BankCardInfoModelList));
            }
        }

        /// <summary>
        /// Account numbers of the bank-card nodes already in the diagram, filled in Initialized. A
        /// card whose number is listed here is shown locked and pre-checked.
        /// </summary>
        public List<string> BankCardNOList { get; set; }

        /// <summary>
        /// Diagram nodes passed in as "currentnode". Person node ids and bank-card account numbers
        /// are taken from it to decide which rows stay selectable.
        /// </summary>
        private List<RelationshipNode> CurrentAccountNodeList
        {
            get;
            set;
        }
        = new List<RelationshipNode>();

        /// <summary>
        /// Own-side numbers sent to the service. When this is null, Initialized builds no rows and
        /// search skips the service query.
        /// </summary>
        private List<string> ThisNos
        {
            get;
            set;
        }
        = new List<string>();

        public ObservableCollection<TagFlag> InOutAccountTypeList
        {
            get => _InOutAccountTypeList;
            set
            {
                _InOutAccountTypeList = value;
                OnPropertyChanged(nameof(InOutAccountTypeList));
            }
        }

        public ObservableCollection<TagFlag> BillTagList
        {
            get => _BillTagList;
            set
            {
                _BillTagList = value;
                OnPropertyChanged(nameof(BillTagList));
            }
        }

        public ObservableCollection<TagFlag> BillAccountNameTypeList
        {
            get => _BillAccountNameTypeList;
            set
            {
                _BillAccountNameTypeList = value;
                OnPropertyChanged(nameof(BillAccountNameTypeList));
            }
        }

        /// <summary>
        /// Lower bound of the transaction date filter. Initialized sets it to the earliest
        /// FirstTradeDate among all rows.
        /// </summary>
        private DateTime? _BillDateBeging;
        public DateTime? BillDateBeging
        {
            get => _BillDateBeging;
            set
            {
                _BillDateBeging = value;
                OnPropertyChanged(nameof(BillDateBeging));
            }
        }
        /// <summary>
        /// Snapshot of the initial date window taken in Initialized. Reset restores the date bounds
        /// from it.
        /// </summary>
        private DateTime? _BillDateBeging_First;
        private DateTime? _BillDateEnd_First;
        private DateTime? _BillDateEnd;
        public DateTime? BillDateEnd
        {
            get => _BillDateEnd;
            set
            {
                _BillDateEnd = value;
                OnPropertyChanged(nameof(BillDateEnd));
            }
        }
        /// <summary>
        /// Lower amount bound. When null it is sent to the service and the detail window as 0.
        /// </summary>
        private decimal? _BillMoneyStart;
        public decimal? BillMoneyStart
        {
            get => _BillMoneyStart;
            set
            {
                _BillMoneyStart = value;
                OnPropertyChanged(nameof(BillMoneyStart));
            }
        }
        /// <summary>
        /// Upper amount bound, defaulting to 0 in the same way when null.
        /// </summary>
        private decimal? _BillMoneyEnd;

        public decimal? BillMoneyEnd
        {
            get => _BillMoneyEnd;
            set
            {
                _BillMoneyEnd = value;
                OnPropertyChanged(nameof(BillMoneyEnd));
            }
        }
        #endregion

        #region Commands
        public DelegateCommand ConfirmCommand
        {
            get;
            set;
        }

        public DelegateCommand CancelCommand
        {
            get;
            set;
        }

        public DelegateCommand ShowBankCardDetailsCommand
        {
            get;
            set;
        }

        public ICommand IsCheckedAllBankCardCommand
        {
            get;
            set;
        }

        public DelegateCommand TagFlagTypeSelectedCommand
        {
            get;
            set;
        }

        public DelegateCommand ResetBillAccountObjectCommand
        {
            get;
            set;
        }

        public DelegateCommand SearchBillAccountObjectCommand
        {
            get;
            set;
        }

        public DelegateCommand ShowBankCardDetailsDirectionInCommand
        {
            get;
            set;
        }

        public DelegateCommand ShowBankCardDetailsDirectionOutCommand
        {
            get;
            set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Account models passed in as "accountdata". Each one becomes exactly one row in
        /// allBankCardInfoModels.
        /// </summary>
        List<BankCardInfoModel> oldModels = new List<BankCardInfoModel>();
        /// <summary>
        /// Layout models passed in as "mapdata". Confirm picks entries from here by AccountId and
        /// ThisNo.
        /// </summary>
        List<AccountanalysisLayoutModel> mapModels = new List<AccountanalysisLayoutModel>();
        List<EPhoneInfoModel> allPhooneInfoList = new List<EPhoneInfoModel>();
        /// <summary>
        /// Full row set built once in Initialized. Confirm, search and filters with no earlier
        /// search all read from it.
        /// </summary>
        List<EBankCardInfoModel> allBankCardInfoModels = new List<EBankCardInfoModel>();
        /// <summary>
        /// Null until the first search runs. After that, tag filters start from this subset instead
        /// of the full set.
        /// </summary>
        List<EBankCardInfoModel> searchedBankCardInfoModels;

        /// <summary>
        /// Copies the known keys out of the navigation parameters; absent keys keep the field
        /// defaults. For "currentnode", a value of the wrong type falls back to an empty list. For
        /// "thisnos", a value that is not a List&lt;string&gt; leaves ThisNos null, so Initialized
        /// loads no rows.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskID = param["taskid"].ToString();
                }
                if (param.ContainsKey("name"))
                {
                    this.Name = param["name"].ToString();
                }
                if (param.ContainsKey("data"))
                {
                    Dictionary<string, object> dataDic = param["data"] as Dictionary<string, object>;
                    if (dataDic != null)
                    {
                        if (dataDic.ContainsKey("mapdata"))
                        {
                            this.mapModels = dataDic["mapdata"] as List<AccountanalysisLayoutModel>;
                        }
                        if (dataDic.ContainsKey("accountdata"))
                        {
                            List<BankCardInfoModel> dataModels = dataDic["accountdata"] as List<BankCardInfoModel>;
                            if (dataModels != null)
                            {
                                this.oldModels = dataModels;
                            }
                        }

                        if (dataDic.ContainsKey("currentnode"))
                        {
                            this.CurrentAccountNodeList = dataDic["currentnode"] as List<RelationshipNode>;
                            if (this.CurrentAccountNodeList == null)
                            {
                                this.CurrentAccountNodeList = new List<RelationshipNode>();
                            }
                        }
                        if (dataDic.ContainsKey("thisnos"))
                        {
                            this.ThisNos = dataDic["thisnos"] as List<string>;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after InitParm. The tag lists are built first so the view has collections to bind
        /// even if loading fails. Any exception is logged and reported in a dialog instead of being
        /// rethrown, so IsBusy is cleared on both paths.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            this.IsBusy = true;
            this.InitTagFlag();
            try
            {
                if (this.ThisNos != null)
                {
                    List<TagFlag> temp_BillTagList = new List<TagFlag>();

                    // Ids of person nodes already drawn. A card owned by one of these people
                    // counts as already present.
                    List<string> personList = this.CurrentAccountNodeList?.Where(r => r.Content is PersonInfoModel).Select(n => n.Id).ToList();
                    this.BankCardNOList = this.CurrentAccountNodeList?.Where(r => r.Content is BankCardInfoModel).Select(n => ((BankCardInfoModel)n.Content).AccountNumber).ToList();
                    // One service call returns transaction details for every own-side number. Each
                    // result is matched to a row by both Id and ThisNo.
                    var dtos = RelationshipServiceProxy.Instance.GetBankCardListByBankCardRelations(this.TaskID, this.ThisNos);

                    foreach (var item in this.oldModels)
                    {
                        // A row is added even when no service result matches it. In that case it
                        // keeps only the values AutoMapper copied from the account model.
                        EBankCardInfoModel eBandCardInfoModel = AutoMapperHelper.MapTo<EBankCardInfoModel>(item);

                        var model = dtos.FirstOrDefault(t => t.Id == eBandCardInfoModel.Id && t.ThisNo == eBandCardInfoModel.ThisNo);
                        if (model != null)
                        {
                            // A row is selectable only if its owner is not a diagram node, its
                            // account number is not a diagram node, and the number is not blank.
                            // If the number is already in BankCardNOList, the row becomes disabled
                            // and checked, so it is locked as selected. If the number is blank,
                            // the row is disabled and unchecked.
                            eBandCardInfoModel.IsEnabled = !personList.Contains(model.PersonID) && !this.BankCardNOList.Contains(model.AccountNumber) && !string.IsNullOrWhiteSpace(model.AccountNumber);
                            eBandCardInfoModel.IsChecked = !eBandCardInfoModel.IsEnabled && !string.IsNullOrWhiteSpace(model.AccountNumber);
                            eBandCardInfoModel.BankCardUser = model.BankCardUser;
                            eBandCardInfoModel.AccountNumber = model.AccountNumber;
                            eBandCardInfoModel.AccountName = model.AccountName;
                            eBandCardInfoModel.TradeNumber = model.TradeNumber;
                            eBandCardInfoModel.TrandInCount = model.TrandInCount;
                            eBandCardInfoModel.TrandOutMoney = model.TrandOutMoney;
                            eBandCardInfoModel.TrandInMoney = model.TrandInMoney;
                            eBandCardInfoModel.TrandOutCount = model.TrandOutCount;
                            eBandCardInfoModel.TrandBalance = model.TrandBalance;
                            eBandCardInfoModel.BankName = model.BankName;
                            eBandCardInfoModel.Remark = model.Remark;
                            eBandCardInfoModel.FirstTradeDate = model.FirstTradeDate;
                            eBandCardInfoModel.LastTradeDate = model.LastTradeDate;
                            if (!string.IsNullOrEmpty(model.TagString))
                            {
                                // Tags may be separated by commas or semicolons. Each distinct
                                // name is collected once across all rows, so "A,B;A" on one row
                                // and "B" on another yield only A and B.
                                string[] tagStringArray = model.TagString.Split(new char[] { ',', ';' });
                                for (int i = 0; i < tagStringArray.Length; i++)
                                {
                                    string s = tagStringArray[i];
                                    TagFlag tagFlag = temp_BillTagList.Where(t => t.Name == s).FirstOrDefault();
                                    if (tagFlag == null)
                                    {
                                        temp_BillTagList.Add(new TagFlag { IsChecked = false, Name = s, TypeName = TagFlagType.账单标签 });
                                    }
                                }
                                eBandCardInfoModel.TagString = model.TagString;

                            }
                        }
                        allBankCardInfoModels.Add(eBandCardInfoModel);
                    }

                    if (temp_BillTagList.Count > 0)
                    {
                        // BillTagList is replaced on the UI thread only when at least one tag was
                        // found. Otherwise it stays as the empty list from InitTagFlag.
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            BillTagList = new ObservableCollection<TagFlag>(temp_BillTagList);
                        });
                    }

                    if (allBankCardInfoModels?.Count > 0)
                    {
                        // Min and Max over nullable dates skip nulls and give null only when every
                        // row lacks a date. The result becomes both the default filter window and
                        // the reset snapshot.
                        this.BillDateBeging = allBankCardInfoModels.Min(p => p.FirstTradeDate);
                        this.BillDateEnd = allBankCardInfoModels.Max(p => p.LastTradeDate);
                        _BillDateBeging_First = BillDateBeging;
                        _BillDateEnd_First = BillDateEnd;
                    }
                    // The rows are published asynchronously on the UI thread, so the list may
                    // appear after IsBusy is already false.
                    base.BeginInvokeOnUIThread(() =>
                    {
                        this.BankCardInfoModelList = new System.Collections.ObjectModel.ObservableCollection<EBankCardInfoModel>(allBankCardInfoModels);
                    });
                }


            }
            catch (Exception ex)
            {
                LoggerHelper.ShowCommunicationError(ex);
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    ToolDialog.ShowInfo("加载交易对手失败！");
                });
            }
            this.IsBusy = false;
        }



        /// <summary>
        /// Builds the fixed filter tags. The two direction tags are matched later by Name. The five
        /// account-name tags are matched by Value against each row's BankcardTagType text, so the
        /// last one filters on "其他", not on its display name "其它". Bill tags start empty and are
        /// filled from the loaded data.
        /// </summary>
        private void InitTagFlag()
        {
            this.InOutAccountTypeList = new ObservableCollection<TagFlag>();
            this.InOutAccountTypeList.Add(new TagFlag { IsChecked = false, Name = "出账", TypeName = TagFlagType.出入账 });
            this.InOutAccountTypeList.Add(new TagFlag { IsChecked = false, Name = "入账", TypeName = TagFlagType.出入账 });

            this.BillTagList = new ObservableCollection<TagFlag>();

            this.BillAccountNameTypeList = new ObservableCollection<TagFlag>();
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "个人账户", TypeName = TagFlagType.交易户名, Value = "个人" });
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "公司账户", TypeName = TagFlagType.交易户名, Value = "公司" });
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "第三方支付", TypeName = TagFlagType.交易户名, Value = "第三方支付" });
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "空", TypeName = TagFlagType.交易户名, Value = "空" });
            
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "其它", TypeName = TagFlagType.交易户名, Value = "其他" });
        }

        /// <summary>
        /// Walks every checked row in the full set, including rows hidden by filters, and looks up
        /// its layout model by Id and ThisNo. IsLayout copies IsEnabled, so rows pre-checked
        /// because they are already drawn come back with IsLayout false. Checked rows with no
        /// matching layout model are skipped.
        /// </summary>
        private void ConfirmExecute(object obj)
        {
            List<AccountanalysisLayoutModel> result = new List<AccountanalysisLayoutModel>();
            allBankCardInfoModels
                .Where(p => p.IsChecked).ToList()
                .ForEach(p =>
                {
                    var temp = mapModels.FirstOrDefault(t => t.AccountId == p.Id && t.ThisNo == p.ThisNo);
                    if (temp != null)
                    {
                        temp.IsLayout = p.IsEnabled;
                        result.Add(temp);
                    }
                });

            // The callback fires only when something matched; the window closes either way.
            if (result.Count > 0)
            {
                this.ConfirmComplated?.Invoke(result);
            }
            this.Windowbase.Close();
        }

        /// <summary>
        /// Receives the List&lt;AccountanalysisLayoutModel&gt; built in ConfirmExecute. The entries
        /// are the same objects held in mapModels, with IsLayout already updated.
        /// </summary>
        public Action<object> ConfirmComplated;

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }

        /// <summary>
        /// Opens the transaction detail window for one row, with the card's ThisNo as bankcard0.
        /// Unset dates are sent as DateTime.MinValue and unset amounts as 0. The dates are
        /// formatted into the query with the default DateTime string format.
        /// </summary>
        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            EBankCardInfoModel model = obj as EBankCardInfoModel;
            int type = 0;
            string personID0 = "";
            string personID1 = "";
            string bankCard0 = model.ThisNo;
            string bankCard1 = "";
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            decimal startMoney = 0, endMoney = 0;
            int direction = -1;
            if (this.BillDateBeging.HasValue)
            {
                beginDate = this.BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                // Adds 59 seconds so that an end time picked to the minute covers that whole
                // minute: 10:30:00 becomes 10:30:59.
                endDate = this.BillDateEnd.Value.AddSeconds(59);
            }
            if (this.BillMoneyStart.HasValue)
            {
                startMoney = this.BillMoneyStart.Value;
            }
            if (this.BillMoneyEnd.HasValue)
            {
                endMoney = this.BillMoneyEnd.Value;
            }
            // If the row object is also a BankCardInfoModel, the query uses type 3 and sends the
            // counterparty account number as bankcard1. Otherwise type stays 0 and bankcard1 is
            // empty.
            BankCardInfoModel basemodel = obj as BankCardInfoModel;
            if (basemodel != null)
            {
                type = 3;
                bankCard1 = basemodel.AccountNumber;
            }
            // The direction follows the tag filter only when exactly one direction tag is checked:
            // 1 for outgoing, 0 for incoming. With none or both checked, it stays -1.
            if (this.fileter_InOutAccountTypeList.Count < 2 && fileter_InOutAccountTypeList.Count > 0)
            {
                if (this.fileter_InOutAccountTypeList[0] == 1)
                {
                    direction = 1;
                }
                else if (this.fileter_InOutAccountTypeList[0] == 0)
                {
                    direction = 0;
                }
            }
            var url = $"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={this.TaskID}&personid0={personID0}&personid1={personID1}&bankcard0={bankCard0}&bankcard1={bankCard1}&begindate={beginDate}&enddate={endDate}&startmoney={startMoney}&endmoney={endMoney}&direction={direction}";
            // The detail view opens in a separate tool window built from the query URI.
            base.NavigationService.OpenWindow<RsToolWindow>(new Uri(url), null, null, false, true);
        }

        /// <summary>
        /// Same as ShowBankCardDetailsCommandExecute, except the direction is fixed at 0 (incoming)
        /// whatever direction tags are checked.
        /// </summary>
        private void ShowBankCardDetailsDirectionInCommandExecute(object obj)
        {
            EBankCardInfoModel model = obj as EBankCardInfoModel;
            int type = 0;
            string personID0 = "";
            string personID1 = "";
            string bankCard0 = model.ThisNo;
            string bankCard1 = "";
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            decimal startMoney = 0, endMoney = 0;
            int direction = 0;
            if (this.BillDateBeging.HasValue)
            {
                beginDate = this.BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                endDate = this.BillDateEnd.Value.AddSeconds(59);
            }
            if (this.BillMoneyStart.HasValue)
            {
                startMoney = this.BillMoneyStart.Value;
            }
            if (this.BillMoneyEnd.HasValue)
            {
                endMoney = this.BillMoneyEnd.Value;
            }
            BankCardInfoModel basemodel = obj as BankCardInfoModel;
            if (basemodel != null)
            {
                type = 3;
                bankCard1 = basemodel.AccountNumber;
            }           

            var url = $"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={this.TaskID}&personid0={personID0}&personid1={personID1}&bankcard0={bankCard0}&bankcard1={bankCard1}&begindate={beginDate}&enddate={endDate}&startmoney={startMoney}&endmoney={endMoney}&direction={direction}";
            base.NavigationService.OpenWindow<RsToolWindow>(new Uri(url), null, null, false, true);
        }
        /// <summary>
        /// Same as ShowBankCardDetailsCommandExecute, except the direction is fixed at 1 (outgoing)
        /// whatever direction tags are checked.
        /// </summary>
        private void ShowBankCardDetailsDirectionOutCommandExecute(object obj)
        {
            EBankCardInfoModel model = obj as EBankCardInfoModel;
            int type = 0;
            string personID0 = "";
            string personID1 = "";
            string bankCard0 = model.ThisNo;
            string bankCard1 = "";
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            decimal startMoney = 0, endMoney = 0;
            int direction = 1;
            if (this.BillDateBeging.HasValue)
            {
                beginDate = this.BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                endDate = this.BillDateEnd.Value.AddSeconds(59);
            }
            if (this.BillMoneyStart.HasValue)
            {
                startMoney = this.BillMoneyStart.Value;
            }
            if (this.BillMoneyEnd.HasValue)
            {
                endMoney = this.BillMoneyEnd.Value;
            }
            BankCardInfoModel basemodel = obj as BankCardInfoModel;
            if (basemodel != null)
            {
                type = 3;
                bankCard1 = basemodel.AccountNumber;
            }
            var url = $"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={this.TaskID}&personid0={personID0}&personid1={personID1}&bankcard0={bankCard0}&bankcard1={bankCard1}&begindate={beginDate}&enddate={endDate}&startmoney={startMoney}&endmoney={endMoney}&direction={direction}";
            base.NavigationService.OpenWindow<RsToolWindow>(new Uri(url), null, null, false, true);
        }

        /// <summary>
        /// Select-all is driven by a bool command parameter; any other parameter type is ignored.
        /// Only enabled rows in the visible list change, so locked rows and rows hidden by filters
        /// keep their checked state.
        /// </summary>
        private void IsCheckedAllBankCardCommandExecute(object obj)
        {
            if (obj is bool)
            {
                bool isable = (bool)obj;
                this.BankCardInfoModelList?.Where(T => T.IsEnabled).ToList().ForEach(T => T.IsChecked = isable);
            }
        }

        /// <summary>
        /// Runs after a tag's IsChecked has changed. It adds or removes the tag's value in the
        /// matching filter list, then rebuilds the visible rows from the searched subset, or from
        /// the full set if no search has run. Bill tags change no filter and no rows.
        /// </summary>
        private void TagFlagSelectedCommandExecute(object obj)
        {
            var item = obj as TagFlag;
            if (item != null)
            {
                switch (item.TypeName)
                {
                    case TagFlagType.交易户名:
                        {
                            // Adds the value when the tag is checked and not yet listed. Otherwise
                            // it removes the value, which does nothing if the value is absent, so
                            // the list never holds duplicates.
                            if (item.IsChecked && !this.fileter_BillAccountNameTypeList.Contains(item.Value))
                            {
                                this.fileter_BillAccountNameTypeList.Add(item.Value);
                            }
                            else
                            {
                                this.fileter_BillAccountNameTypeList.Remove(item.Value);
                            }
                        }
                        break;
                    case TagFlagType.出入账:
                        {
                            // Maps the direction tag's Name to its code. Any name other than "出账"
                            // falls through as 0.
                            int value = 0;
                            if (item.Name == "出账")
                            {
                                value = 1;
                            }
                            else if (item.Name == "入账")
                            {
                                value = 0;
                            }
                            if (item.IsChecked && !this.fileter_InOutAccountTypeList.Contains(value))
                            {
                                this.fileter_InOutAccountTypeList.Add(value);
                            }
                            else
                            {
                                this.fileter_InOutAccountTypeList.Remove(value);
                            }
                        }
                        break;
                    default:
                        break;
                }
                if (item.TypeName == TagFlagType.交易户名 || item.TypeName == TagFlagType.出入账)
                {
                    List<EBankCardInfoModel> temp = new List<EBankCardInfoModel>();
                    List<EBankCardInfoModel> temp2 = new List<EBankCardInfoModel>();
                    List<EBankCardInfoModel> temp1 = new List<EBankCardInfoModel>();
                    // Filters start from the last search result when one exists, so tag choices
                    // narrow the search rather than replace it.
                    List<EBankCardInfoModel> source = this.searchedBankCardInfoModels ?? this.allBankCardInfoModels;
                    if (this.fileter_InOutAccountTypeList.Count > 0)
                    {
                        // With both direction tags checked, the count is 2 and dir stays -1.
                        int dir = -1;
                        if (this.fileter_InOutAccountTypeList.Count < 2)
                        {
                            if (this.fileter_InOutAccountTypeList[0] == 1)
                            {
                                dir = 1;
                            }
                            else if (this.fileter_InOutAccountTypeList[0] == 0)
                            {
                                dir = 0;
                            }
                        }
                        // Cleared right away. The replacement collection is assigned later on the
                        // UI thread.
                        this.BankCardInfoModelList.Clear();
                        // When ThisNos is null, temp2 stays empty, so a direction filter shows no
                        // rows.
                        if (this.ThisNos != null)
                        {
                            // Outgoing keeps rows with TrandOutCount above 0, and incoming keeps
                            // rows with TrandInCount above 0. With both tags checked, a row needs
                            // both counts: TrandOutCount 3 with TrandInCount null passes the
                            // outgoing filter but not the combined one.
                            if (dir == 1)//出账
                            {
                                temp2 = source.Where(t => t.TrandOutCount.HasValue && t.TrandOutCount.Value > 0).ToList();
                            }
                            if (dir == 0)//入账
                            {
                                temp2 = source.Where(t => t.TrandInCount.HasValue && t.TrandInCount.Value > 0).ToList();
                            }
                            if (dir == -1)//出入账
                            {
                                temp2 = source.Where(t => t.TrandOutCount.HasValue && t.TrandOutCount.Value > 0 && t.TrandInCount.HasValue && t.TrandInCount.Value > 0).ToList();
                            }
                        }
                    }

                    if (this.fileter_BillAccountNameTypeList.Count > 0)
                    {
                        // Keeps rows whose BankcardTagType text equals one of the checked tag
                        // values. Rows with a null type never pass.
                        temp1 = source.Where(t => t.BankcardTagType != null && this.fileter_BillAccountNameTypeList.Contains(t.BankcardTagType.ToString())).ToList();
                    }

                    // Both filters active: rows must pass both, with equality decided by
                    // BankCardEqualityComparer. One filter active: only its result is shown.
                    // Neither active: the whole source is shown.
                    if (this.fileter_InOutAccountTypeList.Count > 0 && this.fileter_BillAccountNameTypeList.Count > 0)
                    {
                        // Intersect returns distinct rows of temp2 that the comparer finds in
                        // temp1, in temp2 order.
                        temp = temp2.Intersect(temp1, new BankCardEqualityComparer()).ToList();
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new System.Collections.ObjectModel.ObservableCollection<EBankCardInfoModel>(temp);
                        });
                    }
                    else if (this.fileter_InOutAccountTypeList.Count > 0 && this.fileter_BillAccountNameTypeList.Count == 0)
                    {
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new System.Collections.ObjectModel.ObservableCollection<EBankCardInfoModel>(temp2);
                        });
                    }
                    else if (this.fileter_InOutAccountTypeList.Count == 0 && this.fileter_BillAccountNameTypeList.Count > 0)
                    {
                        temp = temp1;
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new System.Collections.ObjectModel.ObservableCollection<EBankCardInfoModel>(temp);
                        });
                    }
                    else
                    {
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new System.Collections.ObjectModel.ObservableCollection<EBankCardInfoModel>(source);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks every tag, restores the date window captured in Initialized, clears the amount
        /// bounds and filters, then reruns the search with those restored values.
        /// </summary>
        private void ResetBillAccountObjectCommandExecute(object obj)
        {
            foreach (var item in this.BillAccountNameTypeList)
            {
                item.IsChecked = false;
            }
            foreach (var item in this.InOutAccountTypeList)
            {
                item.IsChecked = false;
            }
            foreach (var item in this.BillTagList)
            {
                item.IsChecked = false;
            }
            this.BillDateBeging = this._BillDateBeging_First;
            this.BillDateEnd = this._BillDateEnd_First;
            this.BillMoneyStart = null;
            this.BillMoneyEnd = null;
            fileter_BillAccountNameTypeList.Clear();
            fileter_InOutAccountTypeList.Clear();
            this.SearchBillAccountObjectCommandExecute(null);
        }

        /// <summary>
        /// Queries the service with the current date and amount bounds and keeps the matching rows
        /// as the new base for tag filters. The tag checks and filter lists are cleared first
        /// because they applied to the previous row set. BillTagList is emptied here and is not
        /// refilled by this method.
        /// </summary>
        private void SearchBillAccountObjectCommandExecute(object obj)
        {
            this.BillAccountNameTypeList.ToList().ForEach(p =>
            {
                p.IsChecked = false;
            });
            this.InOutAccountTypeList.ToList().ForEach(p =>
            {
                p.IsChecked = false;
            });
            BankCardInfoModelList.Clear();
            BillTagList.Clear();

            fileter_BillAccountNameTypeList.Clear();
            fileter_InOutAccountTypeList.Clear();
            // Unset bounds become DateTime.MinValue and 0. Unlike the detail window, the end date
            // is sent without the added 59 seconds.
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            if (this.BillDateBeging.HasValue)
            {
                startDate = BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                endDate = BillDateEnd.Value;
            }
            decimal minMoney = 0;
            decimal maxMoney = 0;
            if (this.BillMoneyStart.HasValue)
            {
                minMoney = this.BillMoneyStart.Value;
            }
            if (this.BillMoneyEnd.HasValue)
            {
                maxMoney = this.BillMoneyEnd.Value;
            }
            List<BankCardDto> bankCardDtoList = null;
            // The service is queried only when ThisNos exists. The last argument is passed as -1.
            if (this.allBankCardInfoModels != null && this.ThisNos != null)
            {
                bankCardDtoList = RelationshipServiceProxy.Instance.GetBankCardListByBankCardRelationsWithFilter(TaskID, this.ThisNos, startDate, endDate, minMoney, maxMoney, -1);
            }

            List<EBankCardInfoModel> infoModels = new List<EBankCardInfoModel>();
            // Keeps rows from the full set whose Id appears among the service results, matching on
            // Id alone and preserving the order of allBankCardInfoModels.
            allBankCardInfoModels?.ForEach(b =>
             {
                 if (bankCardDtoList.FirstOrDefault(t => t.Id == b.Id) != null)
                 {
                     infoModels.Add(b);
                 }
             });
            // Stored so later tag toggles start from this subset instead of the full set.
            this.searchedBankCardInfoModels = infoModels;
            base.BeginInvokeOnUIThread(() =>
            {
                this.BankCardInfoModelList = new System.Collections.ObjectModel.ObservableCollection<EBankCardInfoModel>(infoModels);
            });
        }
        #endregion
    }
}
