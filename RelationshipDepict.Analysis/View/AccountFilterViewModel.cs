/*
 * Shows bank-card statistics for a task as a filterable list and returns layout entries for the
 * cards the user newly checks. InitParm reads the task id, own account numbers, layout entries and
 * prior account data. Initialized then loads statistics from RelationshipServiceProxy and keeps
 * only cards whose account number appears in that prior data. The in/out, account-type and
 * custom-tag filters narrow allBankCardInfoModels into BankCardInfoModelList, while the date and
 * amount search reloads the cards loaded at start and clears those filters. Other commands open
 * detail windows, launch a tag dialog, or export rows to an .xls file through NPOI.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Controls.Tag;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 账户筛选视图Vie
    /// </summary>
    [RegisterViewModelUrl(typeof(AccountFilterView))]
    public class AccountFilterViewModel : RsWindowBase
    {
        public AccountFilterViewModel()
        {
            CanMaxBox = true;
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
            CancelCommand = new DelegateCommand(CancelExecute);
            ShowBankCardDetailsCommand = new DelegateCommand(ShowBankCardDetailsCommandExecute);
            IsCheckedAllBankCardCommand = new DelegateCommand(IsCheckedAllBankCardCommandExecute);
            TagFlagTypeSelectedCommand = new DelegateCommand(TagFlagSelectedCommandExecute);
            ResetBillAccountObjectCommand = new DelegateCommand(ResetBillAccountObjectCommandExecute);
            SearchBillAccountObjectCommand = new DelegateCommand(SearchBillAccountObjectCommandExecute);
            ShowBankCardDetailsDirectionInCommand = new DelegateCommand(ShowBankCardDetailsDirectionInCommandExecute);
            ShowBankCardDetailsDirectionOutCommand = new DelegateCommand(ShowBankCardDetailsDirectionOutCommandExecute);
            ExportBillObjectCommand = new DelegateCommand(ExportBillObjectCommandExecute);//导出赛选的账户

            // The tag-filter subscription is made at construction, so RefreshTagFilter can run
            // before Initialized has filled Ids; Dispose removes the same handler.
            MessageEventBus.Instance.Subscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter);

        }
        /// <summary>
        /// 确定后的回调
        /// </summary>
        public Action<object> ConfirmComplated;
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskID { get; set; }
        /// <summary>
        /// Backing list for the grid rows. Filtering and searching assign a new collection through
        /// the setter, so PropertyChanged fires. The same card instances also live in
        /// allBankCardInfoModels, so a check toggled in the grid is seen by ConfirmExecute.
        /// </summary>
        private ObservableCollection<BankCardStaticModel> _BankCardInfoModelList;
        /// <summary>
        /// 交易对手集合
        /// </summary>
        public ObservableCollection<BankCardStaticModel> BankCardInfoModelList
        {
            get { return _BankCardInfoModelList; }
            set
            {
                _BankCardInfoModelList = value;
                OnPropertyChanged("BankCardInfoModelList");
            }
        }

        /// <summary>
        /// Holds the two direction flags built by InitTagFlag; TagFlagSelectedCommandExecute turns
        /// 出账 into code 1 and 入账 into code 0.
        /// </summary>
        private ObservableCollection<TagFlag> _InOutAccountTypeList;
        /// <summary>
        /// 出入账集合
        /// </summary>
        public ObservableCollection<TagFlag> InOutAccountTypeList
        {
            get { return _InOutAccountTypeList; }
            set
            {
                _InOutAccountTypeList = value;
                OnPropertyChanged("InOutAccountTypeList");

            }
        }
        /// <summary>
        /// Custom tags found on the loaded cards. RefreshTagFilter replaces this list and the
        /// search empties it; each entry reaches TagFlagSelectedCommandExecute as an
        /// ECustomTagModel.
        /// </summary>
        private ObservableCollection<ECustomTagModel> _CustomTagList;
        /// <summary>
        /// Own account numbers from the caller's thisnos entry, sent as BankCodeList with every
        /// statistics query. It starts as an empty list and becomes null only when that entry is
        /// not a List&lt;string&gt;; in that case Initialized loads nothing.
        /// </summary>
        List<string> ThisNos = new List<string>();

        /// <summary>
        /// 标签集
        /// </summary>
        public ObservableCollection<ECustomTagModel> CustomTagList
        {
            get { return _CustomTagList; }
            set
            {
                _CustomTagList = value;
                OnPropertyChanged("CustomTagList");
            }
        }

        /// <summary>
        /// Account-type flags; when filtering, each Value is compared with the card's
        /// BankcardTagType text.
        /// </summary>
        private ObservableCollection<TagFlag> _BillAccountNameTypeList;
        /// <summary>
        /// 交易户名集合
        /// </summary>
        public ObservableCollection<TagFlag> BillAccountNameTypeList
        {
            get { return _BillAccountNameTypeList; }
            set { _BillAccountNameTypeList = value; OnPropertyChanged("BillAccountNameTypeList"); }
        }

        /// <summary>
        /// Start and end of the trade-date range. Initialized sets them from the loaded cards, the
        /// search sends them to the service, and the detail commands pass them in the window URI.
        /// </summary>
        private DateTime? _BillDateBeging;
        /// <summary>
        /// 账单对象 开始时间
        /// </summary>
        public DateTime? BillDateBeging
        {
            get { return _BillDateBeging; }
            set { _BillDateBeging = value; OnPropertyChanged("BillDateBeging"); }
        }
        /// <summary>
        /// Earliest and latest trade dates captured at load, so the reset command can restore the
        /// original range after the user edits it.
        /// </summary>
        private DateTime? _BillDateBeging_First = null;

        private DateTime? _BillDateEnd_First = null;

        private DateTime? _BillDateEnd;
        /// <summary>
        /// 账单对象 结束时间
        /// </summary>
        public DateTime? BillDateEnd

        {
            get { return _BillDateEnd; }
            set { _BillDateEnd = value; OnPropertyChanged("BillDateEnd"); }
        }

        /// <summary>
        /// Optional amount bounds; an unset bound becomes 0 when it is sent to the service or
        /// placed in a detail URI.
        /// </summary>
        private decimal? _BillMoneyStart;
        /// <summary>
        /// 账单对象 交易金额开始
        /// </summary>
        public decimal? BillMoneyStart
        {
            get { return _BillMoneyStart; }
            set { _BillMoneyStart = value; OnPropertyChanged("BillMoneyStart"); }

        }
        private decimal? _BillMoneyEnd;
        /// <summary>
        /// 账单对象 交易金额结束
        /// </summary>
        public decimal? BillMoneyEnd
        {
            get { return _BillMoneyEnd; }
            set { _BillMoneyEnd = value; OnPropertyChanged("BillMoneyEnd"); }
        }

        /// <summary>
        /// 添加标签命令
        /// </summary>
        public DelegateCommand AddTagsCommand { get; set; }
        /// <summary>
        /// 带传递参数
        /// </summary>
        public List<string> PersonIdList { get; set; } = new List<string>();
        /// <summary>
        /// 确定添加交易对象命令
        /// </summary>
        public DelegateCommand ConfirmCommand { get; set; }
        /// <summary>
        /// 取消添加交易对象命令
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }
        /// <summary>
        /// 展示银行卡统计详情
        /// </summary>
        public DelegateCommand ShowBankCardDetailsCommand { get; set; }
        /// <summary>
        /// 实体账户是否全选
        /// </summary>
        public ICommand IsCheckedAllBankCardCommand { get; set; }
        /// <summary>
        /// 标签筛选器 选中命令
        /// </summary>
        public DelegateCommand TagFlagTypeSelectedCommand { get; set; }
        /// <summary>
        /// 账单对象重置命令
        /// </summary>
        public DelegateCommand ResetBillAccountObjectCommand { get; set; }
        /// <summary>
        /// 账单对象搜索命令
        /// </summary>
        public DelegateCommand SearchBillAccountObjectCommand { get; set; }
        /// <summary>
        /// 双击查看交易明细   流入
        /// </summary>
        public DelegateCommand ShowBankCardDetailsDirectionInCommand { get; set; }
        /// <summary>
        /// 双击查看交易明细   流出
        /// </summary>
        public DelegateCommand ShowBankCardDetailsDirectionOutCommand { get; set; }

        /// <summary>
        /// 账单导出==导出列表选择的账户
        /// </summary>
        public DelegateCommand ExportBillObjectCommand { get; set; }


        /// <summary>
        /// Ids of the cards currently in allBankCardInfoModels, rebuilt on load and search;
        /// RefreshTagFilter asks CustomTagClient for tags on exactly these ids.
        /// </summary>
        List<string> Ids = new List<string>() { };
        /// <summary>
        /// Account data handed in by the caller. Only its non-empty account numbers are used, as
        /// the list that decides which loaded cards are kept.
        /// </summary>
        private List<BankCardStaticModel> oldModels = new List<BankCardStaticModel>();
        /// <summary>
        /// Layout entries handed in by the caller. ConfirmExecute picks entries from here, sets
        /// IsLayout on them in place and returns those same objects.
        /// </summary>
        private List<AccountanalysisLayoutModel> mapModels = new List<AccountanalysisLayoutModel>();

        /// <summary>
        /// Active filter values: account-type Values, direction codes (1 out, 0 in) and checked
        /// custom tags. The search and the reset clear them.
        /// </summary>
        List<string> fileter_BillAccountNameTypeList = new List<string>();
        List<int> fileter_InOutAccountTypeList = new List<int>();
        List<ECustomTagModel> fileter_CustomTagList = new List<ECustomTagModel>();
        /// <summary>
        /// Account numbers already on the diagram. A loaded card whose account number is listed
        /// here starts disabled and, if it has an account number, checked.
        /// </summary>
        public List<string> BankCardNOList { get; set; } = new List<string>();
        /// <summary>
        /// allBankCardInfoModels is the working set that filters start from, and each search
        /// rebuilds it; allBankCardInfoModels2 keeps every card loaded at start, and the search
        /// updates those same instances in place.
        /// </summary>
        List<BankCardStaticModel> allBankCardInfoModels = new List<BankCardStaticModel>();
        List<BankCardStaticModel> allBankCardInfoModels2 = new List<BankCardStaticModel>();
        /// <summary>
        /// Reads the optional navigation parameters; a missing key leaves the field's current
        /// value. The data entry must be a CurrentRelationDiagramModel whose Data is a dictionary,
        /// otherwise the as casts yield null and the nested keys are skipped.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    TaskID = param["taskid"].ToString();
                }
                if (param.ContainsKey("name"))
                {
                    this.Name = param["name"].ToString();
                }
                if (param.ContainsKey("data"))
                {
                    CurrentRelationDiagramModel currentRelationDiagramModels = param["data"] as CurrentRelationDiagramModel;
                    if (currentRelationDiagramModels != null)
                    {
                        BankCardNOList = currentRelationDiagramModels.BankCardList;
                        var obj = currentRelationDiagramModels.Data as Dictionary<string, object>;
                        if (obj != null)
                        {
                            // mapdata is assigned even when the cast yields null, whereas a null
                            // accountdata keeps the previous oldModels.
                            if (obj.ContainsKey("mapdata")) mapModels = obj["mapdata"] as List<AccountanalysisLayoutModel>;
                            if (obj.ContainsKey("accountdata"))
                            {
                                List<BankCardStaticModel> models = obj["accountdata"] as List<BankCardStaticModel>;
                                if (models != null) oldModels = models;
                            }
                            if (obj.ContainsKey("thisnos"))
                            {
                                ThisNos = (obj["thisnos"] as List<string>);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Loads statistics for the own account numbers and turns each into a BankCardStaticModel.
        /// It marks cards already on the diagram and collects ids for tag lookup, then fills the
        /// tag filter, the date range and the grid. A failure inside the try is logged and reported
        /// in a dialog, and IsBusy is cleared afterwards.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            IsBusy = true;
            InitTagFlag();
            try
            {
                if (ThisNos != null)
                {
                    var dtoObj = new BankRelationSearchDto();
                    dtoObj.TaskId = TaskID;
                    dtoObj.BankCodeList = ThisNos;
                    List<BankCardStaticDto> bankCardStaticDtos = RelationshipServiceProxy.Instance.GetBankCardStatistics(dtoObj);
                    List<TagFlag> tempbankCardTagList = new List<TagFlag>();
                    Ids = new List<string>();
                    // Distinct comes before ToDictionary because repeated account numbers would
                    // otherwise throw on duplicate keys. Example: oldModels holding A, A, B and an
                    // empty number gives keys A and B, so a card with account C is dropped below.
                    Dictionary<string, string> AccountNumbers = (from t in oldModels where !string.IsNullOrEmpty(t.AccountNumber) select t.AccountNumber).Distinct().ToDictionary(p => p, p => p);
                    foreach (var item in bankCardStaticDtos)
                    {
                        var bankCard = BankCardStaticModel.BindToModel(item);

                        // Looks up the dto with this card's Id and ThisNo, which is item itself
                        // unless an earlier dto shares both values.
                        var model = bankCardStaticDtos.FirstOrDefault(t => t.Id == bankCard.Id && t.ThisNo == bankCard.ThisNo);
                        if (model != null)
                        {
                            // A card whose person id or account number is already in PersonIdList
                            // or BankCardNOList is disabled. Only disabled cards with an account
                            // number start checked, so existing accounts show as selected while
                            // select-all skips them.
                            bankCard.IsEnabled = !PersonIdList.Contains(model.PersonID) && !BankCardNOList.Contains(model.AccountNumber);
                            bankCard.IsChecked = !bankCard.IsEnabled && !string.IsNullOrWhiteSpace(model.AccountNumber);
                            bankCard.BankCardUser = model.BankCardUser;
                            bankCard.AccountNumber = model.AccountNumber;
                            bankCard.AccountName = model.AccountName;
                            if (!string.IsNullOrEmpty(model.TagString))
                            {
                                // Tags are split on commas and semicolons, and each distinct name
                                // becomes one 账单标签 flag.
                                var tags = model.TagString.Split(new char[] { ',', ';' });
                                foreach (var tag in tags)
                                {
                                    if (tempbankCardTagList.Where(t => t.Name == tag).FirstOrDefault() == null)
                                        tempbankCardTagList.Add(new TagFlag() { IsChecked = false, Name = tag, TypeName = TagFlagType.账单标签 });
                                }
                                bankCard.TagString = model.TagString;
                            }
                        }
                        // AccountNumber comes straight from the service result here. A card with
                        // a null account number is not kept in the list.
                        if (bankCard.AccountNumber != null && AccountNumbers.ContainsKey(bankCard.AccountNumber))
                        {
                            allBankCardInfoModels.Add(bankCard);
                            allBankCardInfoModels2.Add(bankCard);
                            if (!string.IsNullOrEmpty(bankCard.Id))
                            {
                                Ids.Add(bankCard.Id);
                            }
                        }
                    }

                    // Runs after Ids is complete, so the tag query covers every kept card.
                    RefreshTagFilter(null, new MessageEventArgs());
                    if (allBankCardInfoModels?.Count > 0)
                    {
                        // Min and Max over nullable dates skip nulls and give null when no card
                        // has a date; the results are also saved for reset.
                        BillDateBeging = allBankCardInfoModels.Min(p => p.FirstTradeDate);
                        BillDateEnd = allBankCardInfoModels.Max(p => p.LastTradeDate);
                        _BillDateBeging_First = BillDateBeging;
                        _BillDateEnd_First = BillDateEnd;
                    }
                    // The grid collection is created through BeginInvokeOnUIThread, as the filter
                    // and search replacements also are.
                    BeginInvokeOnUIThread(() =>
                    {
                        BankCardInfoModelList = new ObservableCollection<BankCardStaticModel>(allBankCardInfoModels);
                    });
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowCommunicationError(ex);
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    ToolDialog.ShowInfo("加载交易对手失败！", null, DialogInfoTypes.Notify, null, null, null, false);
                });
            }
            IsBusy = false;
        }
        /// <summary>
        /// Rebuilds the fixed flag lists and empties CustomTagList. Each account-type flag carries
        /// a Value used in filtering, while the direction flags are told apart by Name.
        /// </summary>
        private void InitTagFlag()
        {
            InOutAccountTypeList = new ObservableCollection<TagFlag>();
            InOutAccountTypeList.Add(new TagFlag() { IsChecked = false, Name = "出账", TypeName = TagFlagType.出入账 });
            InOutAccountTypeList.Add(new TagFlag() { IsChecked = false, Name = "入账", TypeName = TagFlagType.出入账 });
            CustomTagList = new ObservableCollection<ECustomTagModel>();
            BillAccountNameTypeList = new ObservableCollection<TagFlag>();
            BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "个人账户", TypeName = TagFlagType.交易户名, Value = "个人" });
            BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "公司账户", TypeName = TagFlagType.交易户名, Value = "公司" });
            BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "第三方支付", TypeName = TagFlagType.交易户名, Value = "第三方支付" });
            BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "空", TypeName = TagFlagType.交易户名, Value = "空" });
            BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "其它", TypeName = TagFlagType.交易户名, Value = "其他" });
        }

        #region 命令方法
        /// <summary>
        /// 添加标签命令执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void AddTagsCommandExecute(object obj)
        {
            // Builds one tag request for each card with a non-empty Id, taken from the first entry
            // of the passed dictionary; that dictionary needs at least one entry, since First
            // throws on an empty one. Each card's existing tag titles are recorded in oldDic,
            // which is published with the requests.
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
            //ModifyApplyCustomTagModel 表示跟现有的Tag申请的Model
            var tagApply = new ModifyApplyCustomTagModel();
            Dictionary<string, List<string>> oldDic = new Dictionary<string, List<string>>();
            var data = obj as Dictionary<string, object>;
            if (data != null)
            {
                var enity = data.First();
                List<BankCardStaticModel> list = enity.Value.MapTo<List<BankCardStaticModel>>();

                foreach (var dic in list)
                {
                    if (!string.IsNullOrEmpty(dic.Id))
                    {
                        tagApply = new ModifyApplyCustomTagModel();
                        tagApply.TagValue = dic.Id;
                        tagApply.TitleNames = new List<string>();
                        tagApply.TitleType = ((int)CustomTagType.Tag).ToString();
                        tagApply.ObjectType = (int)ObjectType.BankCard;
                        TagApplyModels.Add(tagApply);
                        var liststr = dic.TagObject?.Tags?.Select(t => t.Title).ToList();
                        // oldDic keeps the first title list seen for each TagValue; cards without
                        // tags or without a TagValue add nothing.
                        if (!string.IsNullOrEmpty(dic.TagValue) && liststr != null && !oldDic.ContainsKey(dic.TagValue))
                        {
                            oldDic.Add(dic.TagValue, liststr);
                        }
                    }
                }
            }
            // The dialog opens only when at least one request was built. Its confirm callback does
            // not apply tags here; it publishes the requests, oldDic and the chosen titles
            // together on TagRedoUndoEvent.
            if (TagApplyModels.Count > 0)
            {
                NavigationService.OpenWindow<AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type={(int)CustomTagType.Tag}&taskid={TaskID}"), new Action<HViewModelBase>(para =>
                {
                    if (para is AddTagBoxModel box)
                    {
                        box.ConfirmComplated = (titles) =>
                        {
                            Dictionary<string, object> dicobj = new Dictionary<string, object>();
                            dicobj.Add("tagApplyModels", TagApplyModels);
                            dicobj.Add("oldDic", oldDic);
                            dicobj.Add("titlesObject", titles);
                            Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(MessageTokens.TagRedoUndoEvent, dicobj, new Miverio.IA.Client.Navigation.MessageEventArgs());
                        };
                    }
                }), TagApplyModels);
            }
        }
        /// <summary>
        /// 确定添加交易对象执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            // Reads allBankCardInfoModels rather than the grid, so checked cards hidden by a
            // filter are still returned. Disabled cards are skipped even though they start
            // checked. Each remaining card is matched to a layout entry by AccountId against its
            // Id and by ThisNo against its AccountNumber, and cards without an entry are dropped.
            List<AccountanalysisLayoutModel> result = new List<AccountanalysisLayoutModel>();
            var ressult2 = allBankCardInfoModels.Where(p => p.IsEnabled && p.IsChecked).ToList();
            ressult2.ForEach(p =>
            {
                AccountanalysisLayoutModel mapInfo = mapModels.FirstOrDefault(t => t.AccountId == p.Id && t.ThisNo == p.AccountNumber);
                if (mapInfo != null)
                {
                    // IsEnabled is true for every card in this set, so each returned entry gets
                    // IsLayout set to true on the shared object.
                    mapInfo.IsLayout = p.IsEnabled;
                    result.Add(mapInfo);
                }
            });

            // The callback runs only when the result is non-empty, but the window closes in both
            // cases.
            if (result.Count > 0)
            {
                ConfirmComplated?.Invoke(result);
            }
            Windowbase.Close();
        }
        /// <summary>
        /// 取消添加交易对象执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
        /// <summary>
        /// 展示银行卡统计详情-双击查看交易明细
        /// </summary>
        /// <param name="obj"></param>
        private void ShowBankCardDetailsCommandExecute(object obj)
        {

            //查询类型
            int type = 0;
            //当前账户户名
            string bankCardAccountName = "";
            //第二方户名
            string bankCardAccountName2 = "";
            //当前账户账号
            string thisTopElementParam = obj is BankCardStaticModel ? (obj as BankCardStaticModel).ThisNo : "";
            //另一方账户账号
            string bankCardcode = "";
            // Builds a detail query from the current search range: an unset date stays
            // DateTime.MinValue and an unset amount stays 0. A clicked card supplies its ThisNo as
            // bankcard0 and its AccountNumber as bankcard1, with type 3. Any other argument sends
            // type 0 and empty account numbers.
            DateTime begindate = DateTime.MinValue;
            DateTime enddate = DateTime.MinValue;
            decimal startmoney = 0;
            decimal endmoney = 0;

            // Direction -1 means both. It narrows to 1 (out) or 0 (in) only when exactly one
            // in/out flag is active, the same rule TagFlagSelectedCommandExecute uses.
            int direction = -1;
            if (this.BillDateBeging.HasValue)
            {
                begindate = this.BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                // The end time moves forward 59 seconds, so an end of 10:30:00 becomes 10:30:59 in
                // the query; the search command sends the end time unchanged.
                enddate = this.BillDateEnd.Value.AddSeconds(59);
            }
            if (this.BillMoneyStart.HasValue)
            {
                startmoney = this.BillMoneyStart.Value;
            }
            if (this.BillMoneyEnd.HasValue)
            {
                endmoney = this.BillMoneyEnd.Value;
            }
            //账户间流出
            if (obj is BankCardStaticModel)
            {
                type = 3;
                bankCardcode = ((obj as BankCardStaticModel).AccountNumber);
            }
            //按出入账筛选确定方向
            if (fileter_InOutAccountTypeList.Count < 2 && fileter_InOutAccountTypeList.Count > 0)
            {
                if (fileter_InOutAccountTypeList[0] == 1)
                {
                    direction = 1;
                }
                else if (fileter_InOutAccountTypeList[0] == 0)
                {
                    direction = 0;
                }
            }

            // Values go into the URI as they are, so the dates appear in the current culture's
            // default DateTime format and the strings are not escaped.
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={TaskID}&personid0={bankCardAccountName}&personid1={bankCardAccountName2}&bankcard0={thisTopElementParam}&bankcard1={bankCardcode}&begindate={begindate}&enddate={enddate}&startmoney={startmoney}&endmoney={endmoney}&direction={direction}"), null, null, false, true);
        }
        /// <summary>
        /// 查看账户统计的交易明细 流入只有
        /// </summary>
        /// <param name="obj"></param>
        private void ShowBankCardDetailsDirectionInCommandExecute(object obj)
        {

            //查询类型
            int type = 0;
            //当前账户户名
            string bankCardAccountName = "";
            //第二方户名
            string bankCardAccountName2 = "";
            //当前账户账号
            string thisTopElementParam = obj is BankCardStaticModel ? (obj as BankCardStaticModel).ThisNo : "";
            //另一方账户账号
            string bankCardcode = "";
            // Same query as ShowBankCardDetailsCommandExecute, except that direction is fixed to
            // 0, the inflow code, whatever the in/out filter holds.
            DateTime begindate = DateTime.MinValue;
            DateTime enddate = DateTime.MinValue;
            decimal startmoney = 0;
            decimal endmoney = 0;

            int direction = 0;
            if (this.BillDateBeging.HasValue)
            {
                begindate = this.BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                enddate = this.BillDateEnd.Value.AddSeconds(59);
            }
            if (this.BillMoneyStart.HasValue)
            {
                startmoney = this.BillMoneyStart.Value;
            }
            if (this.BillMoneyEnd.HasValue)
            {
                endmoney = this.BillMoneyEnd.Value;
            }
            //账户间流出
            if (obj is BankCardStaticModel)
            {
                type = 3;
                bankCardcode = ((obj as BankCardStaticModel).AccountNumber);
            }
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={TaskID}&personid0={bankCardAccountName}&personid1={bankCardAccountName2}&bankcard0={thisTopElementParam}&bankcard1={bankCardcode}&begindate={begindate}&enddate={enddate}&startmoney={startmoney}&endmoney={endmoney}&direction={direction}"), null, null, false, true);
        }
        /// <summary>
        /// 查看账户统计的交易明细 流出只有
        /// </summary>
        /// <param name="obj"></param>
        private void ShowBankCardDetailsDirectionOutCommandExecute(object obj)
        {

            //查询类型
            int type = 0;
            //当前账户户名
            string bankCardAccountName = "";
            //第二方户名
            string bankCardAccountName2 = "";
            //当前账户账号
            string thisTopElementParam = obj is BankCardStaticModel ? (obj as BankCardStaticModel).ThisNo : "";
            //另一方账户账号
            string bankCardcode = "";
            DateTime begindate = DateTime.MinValue;
            DateTime enddate = DateTime.MinValue;
            decimal startmoney = 0;
            decimal endmoney = 0;

            // Direction is fixed to 1, the outflow code, regardless of the in/out filter; the rest
            // of the query matches the other two detail commands.
            int direction = 1;
            if (this.BillDateBeging.HasValue)
            {
                begindate = this.BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                enddate = this.BillDateEnd.Value.AddSeconds(59);
            }
            if (this.BillMoneyStart.HasValue)
            {
                startmoney = this.BillMoneyStart.Value;
            }
            if (this.BillMoneyEnd.HasValue)
            {
                endmoney = this.BillMoneyEnd.Value;
            }
            //账户间流出
            if (obj is BankCardStaticModel)
            {
                type = 3;
                bankCardcode = ((obj as BankCardStaticModel).AccountNumber);
            }
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={TaskID}&personid0={bankCardAccountName}&personid1={bankCardAccountName2}&bankcard0={thisTopElementParam}&bankcard1={bankCardcode}&begindate={begindate}&enddate={enddate}&startmoney={startmoney}&endmoney={endmoney}&direction={direction}"), null, null, false, true);
        }
        /// <summary>
        /// 实体账户是否全选命令执行操作
        /// </summary>
        /// <param name="obj"></param>
        private void IsCheckedAllBankCardCommandExecute(object obj)
        {
            // Only a bool argument has an effect. Enabled rows in the grid take the new state,
            // disabled rows keep theirs, and cards hidden by the current filter are left alone.
            if (obj is bool)
            {
                bool isCheckedAll = (bool)obj;
                BankCardInfoModelList?.Where(T => T.IsEnabled).ToList().ForEach(T => T.IsChecked = isCheckedAll);
            }
        }
        /// <summary>
        /// 标签筛选选择命令
        /// </summary>
        /// <param name="obj"></param>
        private void TagFlagSelectedCommandExecute(object obj)
        {
            // Updates one filter from the toggled flag or tag, then recomputes the grid from
            // allBankCardInfoModels. It combines the direction filter and the account-type filter,
            // intersecting them when both are active, and applies the custom-tag filter last
            // through CustomTagClient. With neither of the first two active, every card passes to
            // the tag step.
            ECustomTagModel eTag = obj as ECustomTagModel;
            var tagFlag = obj as TagFlag;
            List<BankCardStaticModel> tempFinal = new List<BankCardStaticModel>();
            if (tagFlag != null)
            {
                switch (tagFlag.TypeName)
                {
                    case TagFlagType.出入账:
                        int str = 0;
                        if (tagFlag.Name == "出账")
                        {
                            str = 1;
                        }
                        else if (tagFlag.Name == "入账")
                        {
                            str = 0;
                        }
                        // Adds the code when the flag is checked and not yet listed; in every
                        // other case it removes the code. Example: checking 出账 alone leaves [1],
                        // which gives direction 1 below.
                        if (tagFlag.IsChecked && !fileter_InOutAccountTypeList.Contains(str))
                        {
                            fileter_InOutAccountTypeList.Add(str);
                        }
                        else fileter_InOutAccountTypeList.Remove(str);
                        break;
                    case TagFlagType.交易户名:
                        if (tagFlag.IsChecked && !fileter_BillAccountNameTypeList.Contains(tagFlag.Value))
                        {
                            fileter_BillAccountNameTypeList.Add(tagFlag.Value);
                        }
                        else fileter_BillAccountNameTypeList.Remove(tagFlag.Value);
                        break;
                    // Custom tags arrive as ECustomTagModel, not TagFlag, so tagFlag is null for
                    // them and they are handled after the combination step.
                    default://标签 和 自定义标签
                        break;
                };
            }
            List<BankCardStaticModel> temp = new List<BankCardStaticModel>();
            List<BankCardStaticModel> temp2 = new List<BankCardStaticModel>();
            var billInfoObjectTemp = new List<BankCardStaticModel>();//TempBillInfo模型过渡
            if (fileter_InOutAccountTypeList.Count > 0)
            {
                int direction = -1;
                // With both codes present the list has two entries and direction stays -1, so
                // every card passes. With only 入账 checked, direction is 0 and only cards with
                // inflows remain.
                if (fileter_InOutAccountTypeList.Count < 2)
                {
                    if (fileter_InOutAccountTypeList[0] == 1)
                    {
                        direction = 1;
                    }
                    else if (fileter_InOutAccountTypeList[0] == 0)
                    {
                        direction = 0;
                    }
                }


                BankCardInfoModelList.Clear();

                if (ThisNos != null)
                {
                    if (direction == 0)
                    {
                        temp2 = (from t in allBankCardInfoModels where t.TrandInCount > 0 select t).ToList();
                    }
                    if (direction == 1)
                    {
                        temp2 = (from t in allBankCardInfoModels where t.TrandOutCount > 0 select t).ToList();
                    }
                    if (direction == -1)
                    {
                        temp2 = allBankCardInfoModels;
                    }
                }
            }
            if (fileter_BillAccountNameTypeList.Count > 0)
            {
                // Compares the card's BankcardTagType text with the selected Values, so a card
                // with a null type matches no account-type flag.
                billInfoObjectTemp = (from t in allBankCardInfoModels where t.BankcardTagType != null && fileter_BillAccountNameTypeList.Contains(t.BankcardTagType.ToString()) select t).ToList();
            }

            if (fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count > 0)
            {
                // BankCardPortraitEqualityComparer decides which cards count as equal in the
                // intersection. The result is then mapped back by Id onto allBankCardInfoModels,
                // so the rows keep the working set's order.
                temp = temp2.Intersect(billInfoObjectTemp, new BankCardPortraitEqualityComparer()).ToList();
                allBankCardInfoModels?.ForEach(b =>
                {
                    if (temp.FirstOrDefault(t => t.Id == b.Id) != null)
                        tempFinal.Add(b);
                });
            }
            else if (fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count == 0)
            {
                allBankCardInfoModels?.ForEach(b =>
                {
                    if (temp2.FirstOrDefault(t => t.Id == b.Id) != null)
                        tempFinal.Add(b);
                });
            }
            else if (fileter_InOutAccountTypeList.Count == 0 && fileter_BillAccountNameTypeList.Count > 0)
            {
                temp = billInfoObjectTemp;
                allBankCardInfoModels?.ForEach(b =>
                {
                    if (temp.FirstOrDefault(t => t.Id == b.Id) != null)
                        tempFinal.Add(b);
                });
            }
            else
            {
                // With no direction or account-type filter, tempFinal is the working list itself;
                // the tag step below builds a new list instead of changing it.
                tempFinal = allBankCardInfoModels;
            }

            //加上标签筛选
            if (eTag != null)
            {
                // A checked tag is added once by Id; unchecking removes every entry with that Id.
                if (eTag.IsChecked)
                {
                    if (!fileter_CustomTagList.Any(t => t.Id == eTag.Id))
                        fileter_CustomTagList.Add(eTag);
                }
                else
                {
                    fileter_CustomTagList.RemoveAll(t => t.Id == eTag.Id);
                }

            }
            if (fileter_CustomTagList.Count > 0)
            {
                // This local Ids hides the field of the same name, so filtering does not change
                // the ids kept for RefreshTagFilter.
                List<string> Ids = new List<string>();
                tempFinal.ForEach(t =>
                {
                    if (!string.IsNullOrEmpty(t.Id))
                    {
                        Ids.Add(t.Id);
                    }
                });
                // The service returns the ids that carry the selected tags. The Join keeps
                // tempFinal's order and emits one row for each matching id in that answer.
                List<string> listfilter = CustomTagClient.Instance.TagFilterByTagValues(TaskID, fileter_CustomTagList.MapToList<CustomTagModel>(), Ids.Distinct().ToList());

                tempFinal = tempFinal.Join(listfilter, bankCard => bankCard.Id, keyValue => keyValue, (bankCard, keyValue) => bankCard).ToList();
            }


            BeginInvokeOnUIThread(() =>
            {
                BankCardInfoModelList = new ObservableCollection<BankCardStaticModel>(tempFinal);
            });
        }
        /// <summary>
        /// 账单对象重置命令
        /// </summary>
        /// <param name="obj"></param>
        private void ResetBillAccountObjectCommandExecute(object obj)
        {
            //重置交易对象类型
            foreach (var item in BillAccountNameTypeList)
            {
                // Reset clears every checkbox and the direction and account-type filters, restores
                // the date range captured at load and removes the amount bounds. It then reruns
                // the search, so the grid and tag list match the restored range.
                item.IsChecked = false;
            }
            //重置出入账 类型
            foreach (var item in InOutAccountTypeList)
            {
                item.IsChecked = false;
            }
            foreach (ECustomTagModel item in CustomTagList)
            {
                item.IsChecked = false;
            }
            //交易日期
            BillDateBeging = _BillDateBeging_First;
            BillDateEnd = _BillDateEnd_First;
            BillMoneyStart = null;
            BillMoneyEnd = null;
            fileter_BillAccountNameTypeList.Clear();
            fileter_InOutAccountTypeList.Clear();
            // Custom-tag checkboxes are cleared here, and the search that follows clears
            // fileter_CustomTagList and rebuilds the tag list from the service.
            SearchBillAccountObjectCommandExecute(null);
        }
        /// <summary>
        /// 账单对象搜索
        /// </summary>
        /// <param name="obj"></param>
        private void SearchBillAccountObjectCommandExecute(object obj)
        {
            //1.重置 交易对象类型
            InOutAccountTypeList.ToList().ForEach(p => p.IsChecked = false);
            // Every direction, account-type and custom-tag filter is cleared before the query, so
            // the search shows the unfiltered result for the new range.
            BillAccountNameTypeList.ToList().ForEach(p => p.IsChecked = false);
            BankCardInfoModelList.Clear();
            CustomTagList.Clear();
            fileter_CustomTagList.Clear();
            List<TagFlag> tempbankCardTagList = new List<TagFlag>();
            fileter_BillAccountNameTypeList.Clear();
            fileter_InOutAccountTypeList.Clear();
            DateTime beginTime = DateTime.MinValue;
            DateTime endTime = DateTime.MinValue;
            decimal beginMoney = 0, endMoney = 0;
            // Unset bounds become DateTime.MinValue and 0 before they are sent. Direction is fixed
            // to -1, so the in/out filter never narrows the query itself.
            if (BillDateBeging.HasValue)
            {
                beginTime = BillDateBeging.Value;
            }
            if (BillDateEnd.HasValue) { endTime = BillDateEnd.Value; }
            if (BillMoneyStart.HasValue) { beginMoney = BillMoneyStart.Value; }
            if (BillMoneyEnd.HasValue) { endMoney = BillMoneyEnd.Value; }

            var dtoObj = new BankRelationSearchDto();
            dtoObj.TaskId = TaskID;
            dtoObj.BankCodeList = ThisNos;
            dtoObj.StartDateTime = beginTime;
            dtoObj.EndDateTime = endTime;
            dtoObj.MoneyTotalStart = beginMoney;
            dtoObj.MoneyTotalEnd = endMoney;
            dtoObj.Direction = -1;
            List<BankCardStaticDto> bankcardstatic = RelationshipServiceProxy.Instance.GetBankCardStatistics(dtoObj);
            // Only cards loaded at start are refreshed. Each is matched to the new statistics by
            // Id and ThisNo and updated in place. A card the service no longer returns stays out
            // of allBankCardInfoModels until a later search returns it.
            Ids = new List<string>();
            allBankCardInfoModels = new List<BankCardStaticModel>();
            foreach (var oldCardInfoModel in allBankCardInfoModels2)
            {
                var bankCardStaticDto = bankcardstatic.FirstOrDefault(t => t.Id == oldCardInfoModel.Id && t.ThisNo == oldCardInfoModel.ThisNo);
                if (bankCardStaticDto != null)
                {
                    oldCardInfoModel.BankCardUser = bankCardStaticDto.BankCardUser;
                    oldCardInfoModel.AccountNumber = bankCardStaticDto.AccountNumber;
                    oldCardInfoModel.AccountName = bankCardStaticDto.AccountName;

                    oldCardInfoModel.TradeNumber = bankCardStaticDto.TradeNumber;
                    // Nullable counts and amounts from the service are stored as 0 when missing.
                    oldCardInfoModel.TrandInCount = bankCardStaticDto.TrandInCount ?? 0;
                    oldCardInfoModel.TrandOutMoney = bankCardStaticDto.TrandOutMoney ?? 0;
                    oldCardInfoModel.TrandInMoney = bankCardStaticDto.TrandInMoney ?? 0;
                    oldCardInfoModel.TrandOutCount = bankCardStaticDto.TrandOutCount ?? 0;
                    oldCardInfoModel.TrandBalance = bankCardStaticDto.TrandBalance ?? 0;
                    oldCardInfoModel.BankName = bankCardStaticDto.BankName;
                    oldCardInfoModel.Remark = bankCardStaticDto.Remark;

                    oldCardInfoModel.FirstTradeDate = bankCardStaticDto.FirstTradeDate;
                    oldCardInfoModel.LastTradeDate = bankCardStaticDto.LastTradeDate;
                    // TagString is replaced only when the service sends a non-empty one, so an
                    // empty answer keeps the card's earlier tags.
                    if (!string.IsNullOrEmpty(bankCardStaticDto.TagString))
                    {
                        var tags = bankCardStaticDto.TagString.Split(new char[] { ',', ';' });
                        foreach (var tag in tags)
                        {
                            if (tempbankCardTagList.Where(t => t.Name == tag).FirstOrDefault() == null)
                                tempbankCardTagList.Add(new TagFlag() { IsChecked = false, Name = tag, TypeName = TagFlagType.账单标签 });
                        }
                        oldCardInfoModel.TagString = bankCardStaticDto.TagString;
                    }
                    allBankCardInfoModels.Add(oldCardInfoModel);
                    if (!string.IsNullOrEmpty(oldCardInfoModel.Id))
                    {
                        Ids.Add(oldCardInfoModel.Id);
                    }
                }
            }

            BeginInvokeOnUIThread(() =>
            {
                BankCardInfoModelList = new ObservableCollection<BankCardStaticModel>(allBankCardInfoModels);
            });
            // Ids was rebuilt above, so the tag filter now lists the tags of the cards in the new
            // result. If none carry tags, CustomTagList stays empty from the clear at the top.
            RefreshTagFilter(null, new MessageEventArgs());
        }

        /// <summary>
        /// 账单导出
        /// </summary>
        /// <param name="obj"></param>
        private void ExportBillObjectCommandExecute(object obj)
        {
            try
            {
                // obj is the grid's item collection, and a null argument shows the no-data notice.
                // The cast below expects a DataItemCollection of BankCardStaticModel rows.
                if (obj == null)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出", null, DialogInfoTypes.Notify, null, null, null, false);
                    return;
                }

                List<BankCardStaticModel> list = (obj as DataItemCollection).Cast<BankCardStaticModel>().ToList();
                if (list == null || list.Count == 0)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出", null, DialogInfoTypes.Notify, null, null, null, false);
                    return;
                }

                // Nothing is written unless the user confirms a file name in the .xls save dialog.
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Excel文件|*.xls";
                //导出弹框
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //文件存储完整路径
                    string exportPath = saveFileDialog.FileName;

                    //生成excel类
                    HSSFWorkbook workbook = new HSSFWorkbook();
                    // HSSF writes the binary .xls format that the dialog filter asks for. The
                    // three styles are created once per workbook and shared by all cells.
                    NPOI.SS.UserModel.ISheet sheet = workbook.CreateSheet("交易对象列表");
                    //表头样式
                    HSSFCellStyle style = CreateHeaderStyle(workbook);
                    //表格内容居中样式
                    HSSFCellStyle style2 = CreateCellStyle(workbook);
                    //表格内容居中样式
                    HSSFCellStyle style3 = CreateCellBackgroundStyle(workbook);
                    // FileMode.Create replaces an existing file. Opening throws when another
                    // process holds the file, and the catch below reports that case separately.
                    using (FileStream stream = new FileStream(exportPath, FileMode.Create))
                    {
                        #region 头部关键字
                        // The sixteen headers match cell indexes 0 to 15 written for each row
                        // below. Indexes 3 and 13 are both titled 标签: one holds the TagObject
                        // text, the other the raw TagString.
                        string[] columns = { "序号", "本方账号", "交易账号", "标签", "实际使用人", "户名", "交易次数", "流入次数", "流入金额", "流出次数", "流出金额", "交易差额", "开户行", "标签", "最早交易时间", "最晚交易时间" };

                        var headerRow = sheet.CreateRow(0);
                        for (var i = 0; i < columns.Length; i++)
                        {
                            var cell = headerRow.CreateCell(i);
                            cell.SetCellValue(columns[i]);
                            if (i == 0)
                            {
                                // NPOI column widths are in 1/256 of a character, so 10 * 128 is
                                // five characters and 20 * 128 is ten. These defaults stay only
                                // for columns the content pass does not widen.
                                sheet.SetColumnWidth(i, 10 * 128);
                            }
                            else
                            {
                                sheet.SetColumnWidth(i, 20 * 128);
                            }

                            cell.CellStyle = style;
                        }
                        // Row height is in twips, so 500 is 25 points.
                        headerRow.Height = 500;
                        #endregion
                        //表格内容

                        int counter = 0;
                        Dictionary<int, int> cellMaxDic = new Dictionary<int, int>();
                        list.ForEach(p =>
                        {
                            // counter is both the 1-based serial number and the sheet row index,
                            // since row 0 holds the headers.
                            counter++;
                            var row = sheet.CreateRow(counter);
                            var cell0 = row.CreateCell(0);
                            cell0.SetCellValue(counter);

                            var cell1 = row.CreateCell(1);
                            cell1.SetCellValue(p.ThisNo);

                            var cell2 = row.CreateCell(2);
                            cell2.SetCellValue(p.AccountNumber);

                            var cell3 = row.CreateCell(3);
                            // Interpolation writes TagObject's ToString text, or an empty string
                            // when it is null.
                            cell3.SetCellValue($"{p.TagObject}");

                            var cell4 = row.CreateCell(4);
                            cell4.SetCellValue(p.BankCardUser);

                            var cell5 = row.CreateCell(5);
                            cell5.SetCellValue(p.AccountName);
                            //交易次数
                            var cell6 = row.CreateCell(6);
                            cell6.SetCellValue(p.TradeNumber);
                            //进款次数
                            var cell7 = row.CreateCell(7);
                            cell7.SetCellValue(p.TrandInCount);
                            //进款金额
                            var cell8 = row.CreateCell(8);
                            cell8.SetCellValue(Convert.ToDouble(p.TrandInMoney));
                            //出款次数
                            var cell9 = row.CreateCell(9);
                            cell9.SetCellValue(p.TrandOutCount);
                            //出款金额
                            var cell10 = row.CreateCell(10);
                            cell10.SetCellValue(Convert.ToDouble(p.TrandOutMoney));
                            //差额
                            var cell11 = row.CreateCell(11);
                            cell11.SetCellValue(Convert.ToDouble(p.TrandBalance));

                            var cell12 = row.CreateCell(12);
                            cell12.SetCellValue(p.BankName);

                            var cell13 = row.CreateCell(13);
                            cell13.SetCellValue(p.TagString);


                            var cell14 = row.CreateCell(14);
                            cell14.SetCellValue(p.FirstTradeDate == null ? "" : p.FirstTradeDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));

                            var cell15 = row.CreateCell(15);
                            cell15.SetCellValue(p.LastTradeDate == null ? "" : p.LastTradeDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                            //统计列宽
                            foreach (var cellPle in row.Cells)
                            {
                                // Width is the byte count of the cell's text in Encoding.Default,
                                // so characters that take several bytes in that encoding count as
                                // wider. Only data rows are measured, not the header row.
                                var colWidth = System.Text.Encoding.Default.GetByteCount(cellPle.ToString());
                                if (!cellMaxDic.ContainsKey(cellPle.ColumnIndex))
                                {
                                    cellMaxDic.Add(cellPle.ColumnIndex, colWidth);
                                }
                                else
                                {
                                    if (cellMaxDic[cellPle.ColumnIndex] < colWidth)
                                        cellMaxDic[cellPle.ColumnIndex] = colWidth;
                                }
                                //奇偶行样式
                                if (counter % 2 != 0)
                                {
                                    // Odd counters (the first, third and later data rows) get
                                    // style3, and even ones get style2.
                                    cellPle.CellStyle = style3;
                                }
                                else
                                {
                                    cellPle.CellStyle = style2;
                                }

                            }

                        });
                        foreach (var colIndex in cellMaxDic.Keys)
                        {
                            // Columns whose longest text is five bytes or fewer keep their default
                            // width. Otherwise the width is (bytes + 1) * 256, capped at 65000.
                            // Example: a 19-byte account number gives 20 * 256 = 5120, about
                            // twenty characters.
                            if (cellMaxDic[colIndex] > 5)
                            {
                                var len = (cellMaxDic[colIndex] + 1) * 256;
                                if (len > 65000)//最大宽度
                                    len = 65000;
                                sheet.SetColumnWidth(colIndex, len);
                            }
                        }
                        // The workbook goes into the stream only after every row and width is set,
                        // and the using block closes the file before the success notice.
                        workbook.Write(stream);
                    }
                    //导出完成提示
                    ToolDialog.ShowInfo("文件导出成功", null, DialogInfoTypes.Notify, null, null, null, false);
                }
            }
            catch (Exception ex)
            {
                // Looks for the file-in-use text of the system IO error message, so the specific
                // notice appears only when the runtime reports that message in this language.
                // Every other failure gets the generic notice, including an argument that is not a
                // DataItemCollection. Both paths log the exception.
                if (ex.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                {
                    ToolDialog.ShowInfo("文件已被打开,无法导出!", null, DialogInfoTypes.Notify, null, null, null, false);
                }
                else
                {
                    ToolDialog.ShowInfo("导出异常!", null, DialogInfoTypes.Notify, null, null, null, false);
                }
                ExceptionHelper.CatchAndLog(ex);
            }
        }
        #region 账户统计导出表格操作
        /// <summary>
        /// 奇数行单元格样式
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private static HSSFCellStyle CreateCellBackgroundStyle(HSSFWorkbook workbook)
        {
            // Centered cells with thin royal-blue borders, used for odd data rows.
            var style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.BorderTop = BorderStyle.Thin;
            style.BottomBorderColor = HSSFColor.RoyalBlue.Index;
            style.LeftBorderColor = HSSFColor.RoyalBlue.Index;
            style.RightBorderColor = HSSFColor.RoyalBlue.Index;
            style.TopBorderColor = HSSFColor.RoyalBlue.Index;

            style.VerticalAlignment = VerticalAlignment.Center;

            return style;
        }
        /// <summary>
        /// 设置行内容居中
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private static HSSFCellStyle CreateCellStyle(HSSFWorkbook workbook)
        {
            // Centered cells with thin royal-blue borders, used for even data rows.
            HSSFCellStyle cellStyle = (HSSFCellStyle)workbook.CreateCellStyle();
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;

            cellStyle.BorderBottom = BorderStyle.Thin;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BottomBorderColor = HSSFColor.RoyalBlue.Index;
            cellStyle.LeftBorderColor = HSSFColor.RoyalBlue.Index;
            cellStyle.RightBorderColor = HSSFColor.RoyalBlue.Index;
            cellStyle.TopBorderColor = HSSFColor.RoyalBlue.Index;
            return cellStyle;
        }
        /// <summary>
        /// 创建表头样式
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private static HSSFCellStyle CreateHeaderStyle(HSSFWorkbook workbook)
        {

            // Header style: solid pale-blue fill, centered bold text and the same thin royal-blue
            // borders as the body.
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            //设置填充色为主题色
            style.FillForegroundColor = HSSFColor.PaleBlue.Index;
            //填充色采用铺底方式
            style.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            //表头字体设置
            NPOI.SS.UserModel.IFont headerFont = workbook.CreateFont();
            // FontHeight counts twentieths of a point, so 14 * 14 = 196 sets about 9.8 points.
            headerFont.FontHeight = 14 * 14;
            //表格边框设置
            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.BorderTop= BorderStyle.Thin;
            style.BottomBorderColor = HSSFColor.RoyalBlue.Index;
            style.LeftBorderColor = HSSFColor.RoyalBlue.Index;
            style.RightBorderColor = HSSFColor.RoyalBlue.Index;
            style.TopBorderColor = HSSFColor.RoyalBlue.Index;
            //字体加粗
            headerFont.IsBold = true;

            // The font is fully set up, bold included, before SetFont attaches it to the style.
            style.SetFont(headerFont);
            return style;
        }
        #endregion
        /// <summary>
        /// 刷新标签筛选
        /// </summary>
        private void RefreshTagFilter(object sender, MessageEventArgs eventArgs)
        {
            // Asks CustomTagClient for the tags on the current card ids and keeps one
            // ECustomTagModel per tag Id, in first-seen order. It runs after load and search and
            // whenever TagFilterChangeEvent arrives.
            List<ObjectCustomTagModel> list = CustomTagClient.Instance.GetTagsByTagValues(TaskID, Ids.Distinct().ToList());
            var tags = new List<ECustomTagModel>();
            list.ForEach(t =>
            {
                t.Tags.ForEach(p =>
                {
                    if (!tags.Any(q => q.Id == p.Id))
                        tags.Add(p.MapTo<ECustomTagModel>());
                });

            });
            // An empty answer leaves CustomTagList as it was. Otherwise the list is replaced on
            // the UI thread with new enabled entries. fileter_CustomTagList is not touched, so an
            // earlier tag selection still applies by Id.
            if (tags.Count > 0)
            {
                tags.ForEach(t => { t.IsEnabled = true; });
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    CustomTagList = new ObservableCollection<ECustomTagModel>(tags);

                });
            }
        }
        #endregion




        #region 卸载与消毁

        protected override void Dispose(bool disposing)
        {
            // Removes the subscription made in the constructor, so tag-filter events stop reaching
            // this instance once it is disposed.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter);
            base.Dispose(disposing);
        }

        #endregion
    }
}
