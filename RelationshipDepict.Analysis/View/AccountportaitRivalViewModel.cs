/*
 * Loads transaction counterparty statistics for one bank account and shows them as a filterable,
 * checkable list. It also opens transaction-detail windows, applies custom tags and exports the
 * visible rows to an .xls file. The flow runs InitParm for the task, the account and the numbers
 * to mark as known, then Initialized for the first service load. After that, the search, reset and
 * filter commands rebuild the displayed list from the cached rows. allBankCardInfoModels holds
 * every row from the last full load, and BankCardInfoModelList holds only the rows that pass the
 * active filters. Tag lookups run on a background task and write into those same row objects.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using NPOI.HSSF.UserModel;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.IO;
using NPOI.SS.UserModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using NPOI.HSSF.Util;
using Telerik.Windows.Controls.GridView;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Registers this view model with its view, so navigating to the view model opens
    /// AccountportaitRivalView.
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(AccountportaitRivalView))]
    public class AccountportaitRivalViewModel : RsWindowBase
    {
        /// <summary>
        /// Wires every command to its handler and subscribes to tag-filter change events. Dispose
        /// removes that subscription, so both must stay paired if the handler is renamed.
        /// </summary>
        public AccountportaitRivalViewModel()
        {
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            CancelCommand = new DelegateCommand(CancelExecute);
            SwitchPersonListShowCommand = new DelegateCommand(SwitchPersonListShowCommandExecute);
            SwitchPhoneListShowCommand = new DelegateCommand(SwitchPhoneListShowCommandExecute);
            ShowBankCardDetailsCommand = new DelegateCommand(ShowBankCardDetailsCommandExecute);
            ShowPhoneArchivesCommand = new DelegateCommand(ShowPhoneArchivesCommandExecute);
            IsCheckedAllPhoneCommand = new DelegateCommand(IsCheckedAllPhoneCommandExecute);
            IsCheckedAllPersonCommand = new DelegateCommand(IsCheckedAllPersonCommandExecute);
            IsCheckedAllBankCardCommand = new DelegateCommand(IsCheckedAllBankCardCommandExecute);
            TagFlagTypeSelectedCommand = new DelegateCommand(TagFlagSelectedCommandExecute);
            AccountInnerAddTagsCommand = new DelegateCommand(AccountInnerAddTagsCommandExecute);


            ExportBillObjectCommand = new DelegateCommand(ExportBillObjectCommandExecute);
            ResetPhoneObjectCommand = new DelegateCommand(ResetPhoneObjectCommandExecute);
            ResetBillAccountObjectCommand = new DelegateCommand(ResetBillAccountObjectCommandExecute);
            SearchBillAccountObjectCommand = new DelegateCommand(SearchBillAccountObjectCommandExecute);
            ShowBankCardDetailsDirectionInCommand = new DelegateCommand(ShowBankCardDetailsDirectionInCommandExecute);
            ShowBankCardDetailsDirectionOutCommand = new DelegateCommand(ShowBankCardDetailsDirectionOutCommandExecute);
            // Each published tag-filter change re-queries the custom tags for the Ids of the
            // current full load, so the tag filter list follows tag edits made elsewhere.
            MessageEventBus.Instance.Subscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter);
        }
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskID { get; set; }
        /// <summary>
        /// 对象ID
        /// </summary>
        public string ObjectID { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string AccountNumber { get; set; }

        public Action<object> ConfirmComplated;

        /// <summary>
        /// 人员名单列表
        /// </summary>
        public List<string> PersonIdList { get; set; } = new List<string>();

        public List<string> PhoneNOList { get; set; } = new List<string>();
        public List<string> BankCardNOList { get; set; } = new List<string>();

        /// <summary>
        /// Non-empty Id values of the rows from the last full load, which Initialized and the
        /// search command rebuild. RefreshTagFilter uses them to fetch the tags that can be offered
        /// as filters.
        /// </summary>
        private List<string> Ids = new List<string>();
        /// <summary>
        /// The phone-side filter lists are only cleared here, by the phone reset command.
        /// </summary>
        private List<string> fileter_OwnerShipPlaceList = new List<string>();
        private List<string> fileter_TagList = new List<string>();
        private List<string> fileter_BillTagList = new List<string>();
        private List<string> fileter_BillAccountNameTypeList = new List<string>();
        /// <summary>
        /// Active in/out filter codes: the "出账" flag adds 1 and the "入账" flag adds 0. Only a single
        /// entry turns into a service direction; with both entries the code sends -1.
        /// </summary>
        private List<int> fileter_InOutAccountTypeList = new List<int>();
        /// <summary>
        /// Custom tags currently used as filters, matched by Id, not by reference, because
        /// RefreshTagFilter replaces the tag objects.
        /// </summary>
        private List<ECustomTagModel> fileter_CustomTagList = new List<ECustomTagModel>();
        /// <summary>
        /// Full unfiltered cache of the last load. Filters select from it and never shrink it; only
        /// a new search clears and refills it.
        /// </summary>
        private List<BankCardStaticModel> allBankCardInfoModels = new List<BankCardStaticModel>();

        /// <summary>
        /// The rows the grid shows. Filtering replaces the whole collection instead of editing it,
        /// so the setter raises a change notification.
        /// </summary>
        private ObservableCollection<BankCardStaticModel> _BankCardInfoModelList;
        public ObservableCollection<BankCardStaticModel> BankCardInfoModelList
        {
            get
            {
                return _BankCardInfoModelList;
            }
            set
            {
                _BankCardInfoModelList = value;
                this.OnPropertyChanged("BankCardInfoModelList");
            }
        }

        private bool _IsShowPersonList = true;
        /// <summary>
        /// 人员列表展开状态
        /// </summary>
        public bool IsShowPersonList
        {
            get { return _IsShowPersonList; }
            set { _IsShowPersonList = value; OnPropertyChanged("IsShowPersonList"); }
        }

        private bool _IsShowPhoneList;
        /// <summary>
        /// 手机号列表展开状态
        /// </summary>
        public bool IsShowPhoneList
        {
            get { return _IsShowPhoneList; }
            set { _IsShowPhoneList = value; OnPropertyChanged("IsShowPhoneList"); }
        }

        private bool _IsShowBankCardList;
        /// <summary>
        /// 银行列表展开状态 
        /// </summary>
        public bool IsShowBankCardList
        {
            get { return _IsShowBankCardList; }
            set { _IsShowBankCardList = value; OnPropertyChanged("IsShowBankCardList"); }
        }

        /// <summary>
        /// 是否是人，如果不是人则是账户
        /// </summary>
        private bool _IsPerson = true;
        /// <summary>
        /// Set to false once an account number is loaded. The detail commands read it to pick page
        /// type 2 when it is true and 3 when it is false.
        /// </summary>
        public bool IsPerson
        {
            get { return _IsPerson; }
            set { _IsPerson = value; OnPropertyChanged("IsPerson"); }
        }


        private ObservableCollection<TagFlag> _OwnerShipPlaceList;
        public ObservableCollection<TagFlag> OwnerShipPlaceList
        {
            get
            {
                return _OwnerShipPlaceList;
            }

            set
            {
                _OwnerShipPlaceList = value;
                OnPropertyChanged("OwnerShipPlaceList");
            }
        }
        private ObservableCollection<TagFlag> _TagListt;
        public ObservableCollection<TagFlag> TagList
        {
            get
            {
                return _TagListt;
            }

            set
            {
                _TagListt = value;
                OnPropertyChanged("TagList");
            }
        }
        private ObservableCollection<TagFlag> _InOutAccountTypeList;
        public ObservableCollection<TagFlag> InOutAccountTypeList
        {
            get
            {
                return _InOutAccountTypeList;
            }
            set
            {
                _InOutAccountTypeList = value;
                OnPropertyChanged("InOutAccountTypeList");
            }
        }
        private ObservableCollection<ECustomTagModel> _CustomTagList;
        public ObservableCollection<ECustomTagModel> CustomTagList
        {
            get
            {
                return _CustomTagList;
            }
            set
            {
                _CustomTagList = value;
                OnPropertyChanged("CustomTagList");
            }
        }
        /// <summary>
        /// Account-name filter flags. It is each flag's Value, not its Name, that is compared with
        /// a row's BankcardTagType text. For example, the flag named "其它" matches rows whose type
        /// text is "其他".
        /// </summary>
        private ObservableCollection<TagFlag> _BillAccountNameTypeList;
        public ObservableCollection<TagFlag> BillAccountNameTypeList
        {
            get
            {
                return _BillAccountNameTypeList;
            }
            set
            {
                _BillAccountNameTypeList = value;
                OnPropertyChanged("BillAccountNameTypeList");
            }
        }

        //  手机号             
        private DateTime? _PhoneDateBeging;
        /// <summary>
        /// The *_First fields keep the values that the reset commands restore.
        /// </summary>
        private DateTime? _PhoneDateBeging_First;
        public DateTime? PhoneDateBeging
        {
            get
            {
                return _PhoneDateBeging;
            }
            set
            {
                _PhoneDateBeging = value;
                OnPropertyChanged("PhoneDateBeging");
            }
        }
        private DateTime? _PhoneDateEnd;
        private DateTime? _PhoneDateEnd_First;
        public DateTime? PhoneDateEnd
        {
            get
            {
                return _PhoneDateEnd;
            }
            set
            {
                _PhoneDateEnd = value;
                OnPropertyChanged("PhoneDateEnd");
            }
        }

        private DateTime? _PhoneDateTimeBeging;
        private DateTime? _PhoneDateTimeBeging_First;
        public DateTime? PhoneDateTimeBeging
        {
            get
            {
                return _PhoneDateTimeBeging;
            }
            set
            {
                _PhoneDateTimeBeging = value;
                OnPropertyChanged("PhoneDateTimeBeging");
            }
        }
        private DateTime? _PhoneDateTimeEnd;
        private DateTime? _PhoneDateTimeEnd_First;
        public DateTime? PhoneDateTimeEnd
        {
            get
            {
                return _PhoneDateTimeEnd;
            }
            set
            {
                _PhoneDateTimeEnd = value;
                OnPropertyChanged("PhoneDateTimeEnd");
            }
        }

        private int? _PhoneCountStart;
        public int? PhoneCountStart
        {
            get
            {
                return _PhoneCountStart;
            }
            set
            {
                _PhoneCountStart = value;
                OnPropertyChanged("PhoneCountStart");
            }
        }
        private int? _PhoneCountEnd;
        public int? PhoneCountEnd
        {
            get
            {
                return _PhoneCountEnd;
            }
            set
            {
                _PhoneCountEnd = value;
                OnPropertyChanged("PhoneCountEnd");
            }
        }

        private DateTime? _BillDateBeging;
        /// <summary>
        /// Set in Initialized from the earliest first-trade time of the loaded rows. The bill reset
        /// command restores BillDateBeging to this value.
        /// </summary>
        private DateTime? _BillDateBeging_First;
        public DateTime? BillDateBeging
        {
            get
            {
                return _BillDateBeging;
            }
            set
            {
                _BillDateBeging = value;
                OnPropertyChanged("BillDateBeging");
            }
        }
        private DateTime? _BillDateEnd;
        private DateTime? _BillDateEnd_First;
        public DateTime? BillDateEnd
        {
            get
            {
                return _BillDateEnd;
            }
            set
            {
                _BillDateEnd = value;
                OnPropertyChanged("BillDateEnd");
            }
        }

        private decimal? _BillMoneyStart;
        public decimal? BillMoneyStart
        {
            get
            {
                return _BillMoneyStart;
            }
            set
            {
                _BillMoneyStart = value;
                OnPropertyChanged("BillMoneyStart");
            }
        }
        private decimal? _BillMoneyEnd;
        public decimal? BillMoneyEnd
        {
            get
            {
                return _BillMoneyEnd;
            }
            set
            {
                _BillMoneyEnd = value;
                OnPropertyChanged("BillMoneyEnd");
            }
        }
        private bool _isCheckAll;
        public bool IsCheckAll
        {
            get { return _isCheckAll; }
            set { _isCheckAll = value; OnPropertyChanged("IsCheckAll"); }
        }

        /// <summary>
        /// 确定命令
        /// </summary>
        public DelegateCommand ConfirmCommand { get; set; }

        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// 切换人员名单列表展开状态
        /// </summary>
        public DelegateCommand SwitchPersonListShowCommand { get; set; }

        /// <summary>
        /// 切换手机号列表展开状态
        /// </summary>
        public DelegateCommand SwitchPhoneListShowCommand { get; set; }

        public DelegateCommand TabChangedCommand { get; set; }
        /// <summary>
        /// 显示手机号档案命令
        /// </summary>
        public DelegateCommand ShowPhoneArchivesCommand { get; set; }

        /// <summary>
        /// 显示人员档案命令
        /// </summary>
        public DelegateCommand ShowPersonArchivesCommand { get; set; }
        /// <summary>
        /// 显示手机号详情命令
        /// </summary>
        public DelegateCommand ShowPhoneDetailsCommand { get; set; }
        /// <summary>
        /// 显示银行卡详情命令
        /// </summary>
        public DelegateCommand ShowBankCardDetailsCommand { get; set; }
        /// <summary>
        /// 手机号全选命令
        /// </summary>
        public ICommand IsCheckedAllPhoneCommand { get; set; }

        /// <summary>
        /// 人员全选命令
        /// </summary>
        public ICommand IsCheckedAllPersonCommand { get; set; }


        /// <summary>
        /// 银行卡全选命令
        /// </summary>
        public ICommand IsCheckedAllBankCardCommand { get; set; }


        /// <summary>
        /// 标签筛选-除自定义标签之外命令
        /// </summary>
        public DelegateCommand TagFlagTypeSelectedCommand { get; set; }


        /// <summary>
        /// 导出手机号命令
        /// </summary>
        public DelegateCommand ExportPhoneObjectCommand { get; set; }

        /// <summary>
        /// 导出银行卡命令
        /// </summary>
        public DelegateCommand ExportBillObjectCommand { get; set; }

        /// <summary>
        /// 手机号重置命令
        /// </summary>
        public DelegateCommand ResetPhoneObjectCommand { get; set; }
        /// <summary>
        /// 银行卡重置命令
        /// </summary>
        public DelegateCommand ResetBillAccountObjectCommand { get; set; }
        /// <summary>
        /// 银行卡查询命令
        /// </summary>
        public DelegateCommand SearchBillAccountObjectCommand { get; set; }
        /// <summary>
        /// 手机号查询命令
        /// </summary>
        public DelegateCommand SearchPhoneObjectCommand { get; set; }

        /// <summary>
        /// 显示银行卡详情命令(查看转出)
        /// </summary>
        public DelegateCommand ShowBankCardDetailsDirectionInCommand { get; set; }
        /// <summary>
        /// 显示银行卡详情命令(查看转出)
        /// </summary>
        public DelegateCommand ShowBankCardDetailsDirectionOutCommand { get; set; }

        /// <summary>
        /// 银行卡打标签命令
        /// </summary>
        public DelegateCommand AccountInnerAddTagsCommand { get; set; }

        /// <summary>
        /// Reads "taskid", "accountnumber" and "data" from the navigation parameters. Missing keys
        /// leave the current values in place, and a "data" entry of another type is ignored.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskID = param["taskid"].ToString();
                }

                if (param.ContainsKey("accountnumber"))
                {
                    this.AccountNumber = param["accountnumber"].ToString();
                }
                if (param.ContainsKey("data"))
                {
                    // The bank cards of the current relation diagram become BankCardNOList. Loaded
                    // rows whose counterparty account is in that list are marked as already known.
                    CurrentRelationDiagramModel data = param["data"] as CurrentRelationDiagramModel;
                    if (data != null)
                    {
                        BankCardNOList = data.BankCardList;
                    }
                }
            }
            // data.BankCardList may be null, and the later Contains calls need a list, so it falls
            // back to an empty one.
            if (BankCardNOList == null)
            {
                BankCardNOList = new List<string>();
            }
        }
        /// <summary>
        /// Rebuilds every flag collection from scratch, so earlier check states are dropped.
        /// Ownership, tag and custom tag lists start empty, and custom tags are filled later by
        /// RefreshTagFilter.
        /// </summary>
        private void InitTagFlag()
        {
            OwnerShipPlaceList = new ObservableCollection<TagFlag>();
            TagList = new ObservableCollection<TagFlag>();
            InOutAccountTypeList = new ObservableCollection<TagFlag>();
            // Both in/out flags share the type 出入账. TagFlagSelectedCommandExecute tells them apart
            // by Name, so these Names must stay in step with that handler.
            InOutAccountTypeList.Add(new TagFlag
            {
                IsChecked = false,
                Name = "出账",
                TypeName = TagFlagType.出入账
            });
            InOutAccountTypeList.Add(new TagFlag
            {
                IsChecked = false,
                Name = "入账",
                TypeName = TagFlagType.出入账
            });
            CustomTagList = new ObservableCollection<ECustomTagModel>();
            BillAccountNameTypeList = new ObservableCollection<TagFlag>();
            // The Value strings are what the account-name filter compares with
            // BankcardTagType.ToString(). Changing one here stops that option from matching.
            BillAccountNameTypeList.Add(new TagFlag
            {
                IsChecked = false,
                Name = "个人账户",
                TypeName = TagFlagType.交易户名,
                Value="个人"

            });
            BillAccountNameTypeList.Add(new TagFlag
            {
                IsChecked = false,
                Name = "公司账户",
                TypeName = TagFlagType.交易户名,
                Value="公司"

            });
            BillAccountNameTypeList.Add(new TagFlag
            {
                IsChecked = false,
                Name = "第三方支付",
                TypeName = TagFlagType.交易户名,
                Value = "第三方支付"
            });
            BillAccountNameTypeList.Add(new TagFlag
            {
                IsChecked = false,
                Name = "空",
                TypeName = TagFlagType.交易户名,
                Value="空"

            });
            BillAccountNameTypeList.Add(new TagFlag
            {
                IsChecked = false,
                Name = "其它",
                TypeName = TagFlagType.交易户名,
                Value="其他"

            });
        }
        /// <summary>
        /// Runs the first load. Without an account number it only sets up empty collections and
        /// flags, and the list stays empty.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            // IsBusy is set back to false after the try/catch, so it ends false on both a
            // successful load and a caught failure.
            IsBusy = true;
            // The list and the flag collections are created before the try. The search and reset
            // commands can then iterate them even if the service call fails.
            BankCardInfoModelList = new ObservableCollection<BankCardStaticModel>();
            InitTagFlag();
            try
            {
                // Loading an account switches the view to account mode and shows only the bank
                // card section.
                if (!String.IsNullOrEmpty(AccountNumber))
                {
                    IsPerson = false;
                    IsShowPersonList = false;
                    IsShowPhoneList = false;
                    IsShowBankCardList = true;
                    #region 银行卡标签列表

                    BankRelationSearchDto parm = new BankRelationSearchDto
                    {
                        TaskId = this.TaskID,
                        BankCodeList = new List<string>(new string[] { this.AccountNumber })
                    };
                    // One query for this account with no date, amount or direction limits. Every
                    // returned counterparty goes into both the displayed list and the cache.
                    var bankCardPortraitDto = RelationshipServiceProxy.Instance.GetBankCardStatistics(parm);

                    Ids = new List<string>();
                    bankCardPortraitDto.ForEach(p =>
                    {
                        var model = BankCardStaticModel.BindToModel(p);
                        model.ThisNo = this.AccountNumber;
                        // A counterparty whose person is in PersonIdList, or whose account is in
                        // BankCardNOList, is disabled and starts checked. For example, with
                        // BankCardNOList = ["A"], row A gets IsEnabled false and IsChecked true,
                        // and "check all" cannot change it.
                        model.IsEnabled = !PersonIdList.Contains(p.PersonID) && !BankCardNOList.Contains(p.AccountNumber);
                        model.IsChecked = !model.IsEnabled;
                        this.BankCardInfoModelList.Add(model);
                        allBankCardInfoModels.Add(model);
                        if (!string.IsNullOrEmpty(p.Id))
                        {
                            Ids.Add(p.Id);
                        }
                    });

                    #region 加载自定义标签
                    // Ids was just rebuilt, so the custom tag lookup now covers exactly the rows
                    // of this load.
                    RefreshTagFilter(null, new MessageEventArgs());
                    #endregion

                    #region 加载标签

                    // The displayed list and the cache hold the same objects here, so tags that
                    // LoadTags writes later show up in both.
                    LoadTags(this.BankCardInfoModelList);
                    #endregion


                    #endregion


                    // The date range shown to the user becomes the span of the loaded trades. LINQ
                    // Min and Max on nullable dates skip null values. Both ends are also saved as
                    // the reset targets.
                    if (bankCardPortraitDto?.Count > 0)
                    {
                        // The date range shown to the user becomes the span of the loaded trades.
                        // LINQ Min and Max on nullable dates skip null values. Both ends are also
                        // saved as the reset targets.
                        this.BillDateBeging = bankCardPortraitDto.Min(p => p.FirstTradeDate);
                        this.BillDateEnd = bankCardPortraitDto.Max(p => p.LastTradeDate);

                        _BillDateBeging_First = this.BillDateBeging;
                        _BillDateEnd_First = this.BillDateEnd;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure, then shows the message on the UI thread, because Initialized
                // may not be running there.
                LoggerHelper.ShowCommunicationError(ex);
                InvokeOnUIThread(() =>
                {
                    ToolDialog.ShowInfo("加载交易对手失败！");
                });
            }
            IsBusy = false;
        }

        /// <summary>
        /// 自定义标签筛选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void RefreshTagFilter(object sender, MessageEventArgs eventArgs)
        {
            // Runs at load time and on every tag-filter event. It asks the tag service for the
            // tags attached to any of the current rows' Ids.
            var tagsList = CustomTagClient.Instance.GetTagsByTagValues(TaskID, Ids.Distinct().ToList());
            List<ECustomTagModel> tags = new List<ECustomTagModel>();
            tagsList.ForEach(t =>
            {
                t.Tags.ForEach(p =>
                {
                    // A tag can be attached to many rows, so it is kept once, by the first
                    // occurrence of its Id.
                    if (!tags.Any(q => q.Id == p.Id))
                    {
                        tags.Add(p.MapTo<ECustomTagModel>());
                    }
                });
            });
            // When no tags come back, CustomTagList keeps its previous contents rather than being
            // emptied.
            if (tags.Count > 0)
            {
                tags.ForEach(t =>
                {
                    t.IsEnabled = true;
                });
                InvokeOnUIThread(() =>
                {
                    // The collection is replaced on the UI thread because the grid is bound to it.
                    // The new items are fresh objects, so filter lookups match them by Id.
                    CustomTagList = new ObservableCollection<ECustomTagModel>(tags);
                });
            }
        }

        /// <summary>
        /// 加载标签
        /// </summary>
        /// <param name="models"></param>
        private void LoadTags(IEnumerable<BankCardStaticModel> models)
        {
            // Starts a background fetch of each row's custom tags and writes them onto the row
            // objects. It returns before the fetch finishes.
            if (models == null)
            {

                return;
            }
            // Lazy query: it runs again inside the task, so it reads the models as they are when
            // the task runs.
            var banks = models.Where(t => !string.IsNullOrEmpty(t.Id));
            if (banks.Any())
            {
                // Fire-and-forget: callers go on, for example to show the list, before tags
                // arrive. Exceptions inside the task are not observed here.
                Task.Factory.StartNew(() =>
                {
                    var tagsList = CustomTagClient.Instance.GetTagsByTagValues(TaskID, banks.Select(t => t.Id).ToList());
                    if (tagsList != null && tagsList.Count > 0)
                    {
                        // 处理显示标签信息
                        foreach (var bank in banks)
                        {
                            // The first entry whose tagValue equals the row Id wins. Rows with no
                            // entry keep their old TagValue and TagObject.
                            var tagsInfo = (from t in tagsList
                                            where t.tagValue == bank.Id
                                            select t).FirstOrDefault();
                            if (tagsInfo != null)
                            {
                                // TagValue is set only when tags were found.
                                // AccountInnerAddTagsCommandExecute uses it as the key for a row's
                                // previous tag titles.
                                bank.TagValue = bank.Id;
                                bank.TagObject = new TagsModel
                                {
                                    Tags = new ObservableCollection<CustomTagModel>(tagsInfo.Tags)
                                };

                            }
                        }
                    }
                });
            }

        }

        private void ConfirmExecute(object obj)
        {
            this.Windowbase.Close();
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }

        private void SwitchPersonListShowCommandExecute(object obj)
        {
            this.IsShowPersonList = !this.IsShowPersonList;
        }

        private void SwitchPhoneListShowCommandExecute(object obj)
        {
            this.IsShowPhoneList = !this.IsShowPhoneList;
        }

        private void ShowPhoneArchivesCommandExecute(object obj)
        {

        }

        /// <summary>
        /// Opens the transaction detail window for this account. The date and amount filters are
        /// read from the view, and type, counterparty and direction come from the clicked row and
        /// the in/out filter.
        /// </summary>
        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            int type = 0;//交易详情页面类型：0：交易人、1：交易账户、2:比较页面0、3:比较页面1,7:资金流入账户,8:资金流出账户
            string personId0 = "";//交易详情人员ID0(攒下侧人ID)
            string personId1 = "";//交易详情人员ID1(对账侧人ID)
            string bankCard0 = this.AccountNumber;//交易详情银行卡账号0(攒下侧账号)
            string bankCard1 = "";//交易详情银行卡账号1(对账侧账号)
            DateTime beginDate = DateTime.MinValue;//交易详情开始时间
            DateTime endDate = DateTime.MinValue;//交易详情结束时间
            decimal startMoney = 0;//交易详情金额区间开始
            decimal endMoney = 0;//交易详情金额区间结束
            int direction = -1;//交易详情默认查看方向：0：转出、1：转入
            if (BillDateBeging.HasValue)
            {
                beginDate = BillDateBeging.Value;
            }
            if (BillDateEnd.HasValue)
            {
                // 59 seconds are added to the end time, so an end of 18:30:00 is sent as 18:30:59.
                // An unset bound stays DateTime.MinValue and an unset amount stays 0.
                endDate = BillDateEnd.Value.AddSeconds(59);
            }
            if (BillMoneyStart.HasValue)
            {
                startMoney = BillMoneyStart.Value;
            }
            if (BillMoneyEnd.HasValue)
            {
                endMoney = BillMoneyEnd.Value;
            }
            // Invoked from a row, it compares this account with that counterparty, using page type
            // 2 or 3 by IsPerson. Any other argument keeps type 0 and an empty second account.
            if (obj is BankCardStaticModel)//右键查看详情For银行卡账户
            {
                type = (IsPerson ? 2 : 3);//比较页面
                bankCard1 = (obj as BankCardStaticModel).AccountNumber;
            }
            // Only a single in/out filter overrides the default direction. For example, with only
            // "出账" checked the list is [1] and direction becomes 1; with both checked it stays -1.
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
            // Values are put into the URI with string interpolation, so dates and decimals follow
            // the current culture's formatting.
            NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={TaskID}&personid0={personId0}&personid1={personId1}&bankcard0={bankCard0}&bankcard1={bankCard1}&begindate={beginDate}&enddate={endDate}&startmoney={startMoney}&endmoney={endMoney}&direction={direction}"), null, null, false, true);
        }


        /// <summary>
        /// Same request as ShowBankCardDetailsCommandExecute, except that the direction starts at 0
        /// instead of -1. A single in/out filter still overrides it.
        /// </summary>
        private void ShowBankCardDetailsDirectionInCommandExecute(object obj)
        {
            int type = 0;//交易详情页面类型：0：交易人、1：交易账户、2:比较页面0、3:比较页面1
            string personId0 = "";//交易详情人员ID0(攒下侧人ID)
            string personId1 = "";//交易详情人员ID1(对账侧人ID)
            string bankCard0 = this.AccountNumber;//交易详情银行卡账号0(攒下侧账号)
            string bankCard1 = "";//交易详情银行卡账号1(对账侧账号)
            DateTime beginDate = DateTime.MinValue;//交易详情开始时间
            DateTime endDate = DateTime.MinValue;//交易详情结束时间
            decimal startMoney = 0;//交易详情金额区间开始
            decimal endMoney = 0;//交易详情金额区间结束
            int direction = 0;//交易详情默认查看方向：0：转出、1：转入
            if (BillDateBeging.HasValue)
            {
                beginDate = BillDateBeging.Value;
            }
            if (BillDateEnd.HasValue)
            {
                endDate = BillDateEnd.Value.AddSeconds(59);
            }
            if (BillMoneyStart.HasValue)
            {
                startMoney = BillMoneyStart.Value;
            }
            if (BillMoneyEnd.HasValue)
            {
                endMoney = BillMoneyEnd.Value;
            }
            if (obj is BankCardStaticModel)//右键查看详情For银行卡账户
            {
                type = (IsPerson ? 2 : 3);//比较页面
                bankCard1 = (obj as BankCardStaticModel).AccountNumber;
            }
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
            NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={TaskID}&personid0={personId0}&personid1={personId1}&bankcard0={bankCard0}&bankcard1={bankCard1}&begindate={beginDate}&enddate={endDate}&startmoney={startMoney}&endmoney={endMoney}&direction={direction}"), null, null, false, true);
        }
        /// <summary>
        /// Opens the tag box for the selected rows. On confirm, it publishes the new tag titles
        /// together with each row's previous titles.
        /// </summary>
        private void AccountInnerAddTagsCommandExecute(object obj)
        {
            // obj is the grid's selection. A null argument, an argument of another type or an
            // empty selection does nothing.
            var data = obj as ObservableCollection<object>;
            if (data == null)
            {
                return;
            }
            if (data.Count == 0)
            {
                return;
            }
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
            Dictionary<string, List<string>> oldDic = new Dictionary<string, List<string>>();
            foreach (var t in data)
            {
                // Rows without an Id cannot carry tags, so they are skipped. If no row qualifies,
                // no window opens.
                if (t is BankCardStaticModel person && !string.IsNullOrEmpty(person.Id))
                {
                    var tagApply = new ModifyApplyCustomTagModel
                    {
                        TagValue = person.Id,
                        TitleNames = new List<string>(),
                        TitleType = 1.ToString(),
                        ObjectType = 3,
                    };
                    TagApplyModels.Add(tagApply);
                    // Previous tag titles are recorded only for rows whose tags LoadTags already
                    // filled. A row whose background tag fetch has not finished gets no entry.
                    var temp = person.TagObject?.Tags?.Select(tag => tag.Title).ToList();
                    // Keyed by TagValue, so two rows with the same value keep the titles of the
                    // first one.
                    if (!string.IsNullOrEmpty(person.TagValue) && temp != null && !oldDic.ContainsKey(person.TagValue))
                    {
                        oldDic.Add(person.TagValue, temp);
                    }
                }
            }
            if (TagApplyModels.Count > 0)
            {
                // The callback sets ConfirmComplated on the tag box model once it is created.
                // TagApplyModels is also passed as that window's data.
                NavigationService.OpenWindow<AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type=1&taskId={TaskID}"), new Action<HViewModelBase>(para =>
                {
                    if (para is AddTagBoxModel model)
                    {
                        // The confirmation publishes the tag models, the previous titles and the
                        // chosen titles on TagRedoUndoEvent instead of saving them here.
                        model.ConfirmComplated = data1 =>
                        {
                            Dictionary<string, object> parm = new Dictionary<string, object>();
                            parm.Add("tagApplyModels", TagApplyModels);
                            parm.Add("oldDic", oldDic);
                            parm.Add("titlesObject", data1);
                            MessageEventBus.Instance.Publish(MessageTokens.TagRedoUndoEvent, parm, new MessageEventArgs());
                        };
                    }
                }), TagApplyModels, false, false);

            }
        }
        /// <summary>
        /// Same request as ShowBankCardDetailsCommandExecute, except that the direction starts at
        /// 1. A single in/out filter still overrides it.
        /// </summary>
        private void ShowBankCardDetailsDirectionOutCommandExecute(object obj)
        {
            int type = 0;//交易详情页面类型：0：交易人、1：交易账户、2:比较页面0、3:比较页面1
            string personId0 = "";//交易详情人员ID0(攒下侧人ID)
            string personId1 = "";//交易详情人员ID1(对账侧人ID)
            string bankCard0 = this.AccountNumber;//交易详情银行卡账号0(攒下侧账号)
            string bankCard1 = "";//交易详情银行卡账号1(对账侧账号)
            DateTime beginDate = DateTime.MinValue;//交易详情开始时间
            DateTime endDate = DateTime.MinValue;//交易详情结束时间
            decimal startMoney = 0;//交易详情金额区间开始
            decimal endMoney = 0;//交易详情金额区间结束
            int direction = 1;//交易详情默认查看方向：0：转出、1：转入
            if (BillDateBeging.HasValue)
            {
                beginDate = BillDateBeging.Value;
            }
            if (BillDateEnd.HasValue)
            {
                endDate = BillDateEnd.Value.AddSeconds(59);
            }
            if (BillMoneyStart.HasValue)
            {
                startMoney = BillMoneyStart.Value;
            }
            if (BillMoneyEnd.HasValue)
            {
                endMoney = BillMoneyEnd.Value;
            }
            if (obj is BankCardStaticModel)//右键查看详情For银行卡账户
            {
                type = (IsPerson ? 2 : 3);//比较页面
                bankCard1 = (obj as BankCardStaticModel).AccountNumber;
            }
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
            NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={TaskID}&personid0={personId0}&personid1={personId1}&bankcard0={bankCard0}&bankcard1={bankCard1}&begindate={beginDate}&enddate={endDate}&startmoney={startMoney}&endmoney={endMoney}&direction={direction}"), null, null, false, true);
        }
        private void IsCheckedAllPhoneCommandExecute(object obj)
        {

        }

        private void IsCheckedAllPersonCommandExecute(object obj)
        {

        }

        /// <summary>
        /// obj is the new header check state. Only enabled rows of the displayed list change.
        /// Disabled, already-known rows stay checked, and rows hidden by filters are untouched.
        /// </summary>
        private void IsCheckedAllBankCardCommandExecute(object obj)
        {

            if (obj is bool)
            {
                bool IsCheck = (bool)obj;
                BankCardInfoModelList?.Where(T => T.IsEnabled).ToList().ForEach(T => T.IsChecked = IsCheck);
            }
        }

        /// <summary>
        /// Updates one filter from the flag or custom tag that changed. It then rebuilds the
        /// displayed list as the intersection of all active filters, applied to the cached full
        /// load.
        /// </summary>
        private void TagFlagSelectedCommandExecute(object obj)
        {
            ECustomTagModel eTag = obj as ECustomTagModel;
            TagFlag tFlag = obj as TagFlag;

            List<BankCardStaticModel> tempFinal = new List<BankCardStaticModel>();
            // Checking a flag adds its value to the matching filter list and unchecking removes
            // it. Lists hold each value once, so repeated events do not pile up.
            if (tFlag != null)
            {
                switch (tFlag.TypeName)
                {
                    // 交易户名类型
                    case TagFlagType.交易户名:
                        {
                            if (tFlag.IsChecked && !fileter_BillAccountNameTypeList.Contains(tFlag.Value))
                            {
                                fileter_BillAccountNameTypeList.Add(tFlag.Value);
                            }
                            else
                            {
                                fileter_BillAccountNameTypeList.Remove(tFlag.Value);
                            }
                        }
                        break;
                    // 出入账类型
                    case TagFlagType.出入账:
                        {
                            int index = 0;
                            // The Name decides the code: "出账" maps to 1 and "入账" maps to 0. These
                            // are the values the detail commands and the direction query read.
                            if (tFlag.Name == "出账")
                            {
                                index = 1;
                            }
                            if (tFlag.Name == "入账")
                            {
                                index = 0;
                            }

                            if (tFlag.IsChecked && !fileter_InOutAccountTypeList.Contains(index))
                            {
                                fileter_InOutAccountTypeList.Add(index);
                            }
                            else
                            {
                                fileter_InOutAccountTypeList.Remove(index);
                            }
                        }
                        break;
                    // 账单标签类型
                    case TagFlagType.账单标签:
                        {
                            if (tFlag.IsChecked && !fileter_BillTagList.Contains(tFlag.Name))
                            {
                                fileter_BillTagList.Add(tFlag.Name);
                            }
                            else
                            {
                                fileter_BillTagList.Remove(tFlag.Name);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // One candidate set is built for each active filter group. Here temp1 holds rows with
            // a matching bill tag, temp2 holds rows from a direction query and temp3 holds rows
            // with a matching account-name type.
            List<BankCardStaticModel> temp1 = new List<BankCardStaticModel>();
            List<BankCardStaticModel> temp2 = new List<BankCardStaticModel>();
            List<BankCardStaticModel> temp3 = new List<BankCardStaticModel>();

            if (fileter_BillTagList.Count > 0)
            {
                // TagString is split on commas, and a row passes if any of its tags is selected.
                // For example, "x,y" passes when "y" is selected. Rows with a null TagString never
                // pass.
                temp1 = allBankCardInfoModels.Where(t => t.TagString != null &&
                fileter_BillTagList.Intersect(t.TagString.Split(',').ToList()).FirstOrDefault() != null).ToList();
            }

            if (fileter_InOutAccountTypeList.Count > 0)
            {
                DateTime beginTime = DateTime.MinValue;
                DateTime endTime = DateTime.MinValue;
                decimal minMoney = 0;
                decimal maxMoney = 0;
                if (BillDateBeging.HasValue)
                {
                    // The start time is truncated to midnight of its day, unlike the search
                    // command, which sends the exact start.
                    beginTime = BillDateBeging.Value.Date;
                }
                if (BillDateEnd.HasValue)
                {
                    // The end time gets 59 extra seconds, as in the detail commands.
                    endTime = BillDateEnd.Value.AddSeconds(59);
                }
                if (BillMoneyStart.HasValue)
                {
                    minMoney = BillMoneyStart.Value;
                }
                if (BillMoneyEnd.HasValue)
                {
                    maxMoney = BillMoneyEnd.Value;
                }

                // The outer check guarantees at least one entry, so indexing [0] is always valid
                // here. Two entries leave the direction at -1.
                int direction = -1;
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

                BankRelationSearchDto parm = new BankRelationSearchDto
                {
                    TaskId = this.TaskID,
                    BankCodeList = new List<string>(new string[] { this.AccountNumber }),
                    StartDateTime = beginTime,
                    EndDateTime = endTime,
                    MoneyTotalStart = minMoney,
                    MoneyTotalEnd = maxMoney,
                    Direction = direction
                };
                // Only the in/out direction filter goes back to the service, because direction is
                // not stored on the cached rows. The new rows are fresh models that take ThisNo and
                // the check state of the matching cached row, and an intersection relies on the
                // comparer to match them against the cached ones.
                var  bankCardPortraitDto= RelationshipServiceProxy.Instance.GetBankCardStatistics(parm);

                bankCardPortraitDto.ForEach(b =>
                {
                    BankCardStaticModel model = BankCardStaticModel.BindToModel(b);
                    model.ThisNo = this.AccountNumber;
                    model.IsEnabled = !PersonIdList.Contains(b.PersonID) && !BankCardNOList.Contains(b.AccountNumber);
                    var cached = allBankCardInfoModels.FirstOrDefault(c => new BankCardPortraitEqualityComparer().Equals(c, model));
                    // When no cached row matches, the new row follows the same rule as a fresh
                    // load, so a disabled row starts checked.
                    model.IsChecked = cached != null ? cached.IsChecked : !model.IsEnabled;
                    temp2.Add(model);
                });
            }

            if (fileter_BillAccountNameTypeList.Count > 0)
            {
                // BankcardTagType is compared by its ToString text with the flag Values, for
                // example "个人". Rows with a null type never pass.
                temp3 = allBankCardInfoModels.Where(t => t.BankcardTagType != null && fileter_BillAccountNameTypeList.Contains(t.BankcardTagType.ToString())).ToList();
            }
            // Each combination of active groups is intersected with one shared comparer, and no
            // active group means the full cache. LINQ Intersect yields elements of its first
            // sequence, so any branch starting with temp1 returns cached rows.
            if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count > 0)
            {
                tempFinal = temp1.Intersect(temp2, new BankCardPortraitEqualityComparer()).Intersect(temp3, new BankCardPortraitEqualityComparer()).ToList();

            }
            else if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count == 0)
            {
                tempFinal = temp1.Intersect(temp2, new BankCardPortraitEqualityComparer()).ToList();
            }
            else if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count == 0 && fileter_BillAccountNameTypeList.Count == 0)
            {
                tempFinal = temp1;
            }
            else if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count == 0 && fileter_BillAccountNameTypeList.Count > 0)
            {
                tempFinal = temp1.Intersect(temp3, new BankCardPortraitEqualityComparer()).ToList();
            }
            else if (fileter_BillTagList.Count == 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count > 0)
            {
                // These branches start with temp2, so the displayed rows are the freshly built
                // models from the direction query, not the cached objects. LoadTags at the end
                // fills their tags.
                tempFinal = temp2.Intersect(temp3, new BankCardPortraitEqualityComparer()).ToList();
            }
            else if (fileter_BillTagList.Count == 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count == 0)
            {
                tempFinal = temp2;
            }
            else if (fileter_BillTagList.Count == 0 && fileter_InOutAccountTypeList.Count == 0 && fileter_BillAccountNameTypeList.Count > 0)
            {
                tempFinal = temp3;
            }
            else
            {
                // This shares the cache list itself. It stays unchanged because the custom tag
                // step below assigns a new list rather than editing it.
                tempFinal = allBankCardInfoModels;
            }
            // The custom tag selection is updated after the flag sets are combined. It is applied
            // as a further filter on that result.
            if (eTag != null)
            {
                if (eTag.IsChecked)
                {
                    if (!fileter_CustomTagList.Any(t => t.Id == eTag.Id))
                    {
                        fileter_CustomTagList.Add(eTag);
                    }
                }
                else
                {
                    fileter_CustomTagList.RemoveAll(t => t.Id == eTag.Id);
                }
            }


            #region 过滤自定义标签值
            // Custom tags go to the tag service. It returns the row Ids that carry the selected
            // tags.
            if (fileter_CustomTagList.Count > 0)
            {
                // This local list hides the Ids field, so the field that RefreshTagFilter uses
                // stays tied to the full load.
                List<string> Ids = new List<string>();
                tempFinal.ForEach(t =>
                {
                    if (!string.IsNullOrEmpty(t.Id))
                        Ids.Add(t.Id);
                });
                var tagFilterBank = CustomTagClient.Instance.TagFilterByTagValues(TaskID, fileter_CustomTagList.MapToList<CustomTagModel>(), Ids.Distinct().ToList());
                // The join keeps the rows whose Id is among the returned values. Rows without an
                // Id drop out once any custom tag filter is active.
                tempFinal = tempFinal.Join(tagFilterBank, bankCard => bankCard.Id, keyValue => keyValue, (bankCard, keyValue) => bankCard).ToList();
            }

            #endregion
            // Tags are fetched again for the filtered rows because they may be fresh models
            // without TagObject. The fetch finishes after the list is shown.
            LoadTags(tempFinal);
            // The list is replaced asynchronously on the UI thread. Binding sees a new collection
            // rather than edits to the old one.
            BeginInvokeOnUIThread(() =>
            {
                BankCardInfoModelList = new ObservableCollection<BankCardStaticModel>(tempFinal);
            });
        }

        /// <summary>
        /// Unchecks the phone-side flags and restores the phone dates and count bounds. It does not
        /// reload anything.
        /// </summary>
        private void ResetPhoneObjectCommandExecute(object obj)
        {
            foreach (var tFlag in TagList)
            {
                tFlag.IsChecked = false;
            }
            foreach (var tFlag in OwnerShipPlaceList)
            {
                tFlag.IsChecked = false;
            }
            PhoneDateBeging = _PhoneDateBeging_First;
            PhoneDateEnd = _PhoneDateEnd_First;
            PhoneCountEnd = null;
            PhoneCountStart = null;
            fileter_OwnerShipPlaceList.Clear();
            fileter_TagList.Clear();
        }

        /// <summary>
        /// Clears every bill-side flag, filter and amount bound and restores the dates saved in
        /// Initialized. It then reloads through the search command.
        /// </summary>
        private void ResetBillAccountObjectCommandExecute(object obj)
        {
            //交易户名标签
            foreach (var tFlag in BillAccountNameTypeList)
            {
                tFlag.IsChecked = false;
            }

            //出入账标签
            foreach (var tFlag in InOutAccountTypeList)
            {
                tFlag.IsChecked = false;
            }

            foreach (var eTag in CustomTagList)
            {
                eTag.IsChecked = false;
            }
            IsCheckAll = false;

            // The *_First values exist only after Initialized loaded rows. Otherwise both dates
            // reset to null, and the search sends DateTime.MinValue.
            BillDateBeging = _BillDateBeging_First;
            BillDateEnd = _BillDateEnd_First;
            BillMoneyStart = null;
            BillMoneyEnd = null;


            fileter_BillTagList.Clear();
            fileter_BillAccountNameTypeList.Clear();
            fileter_InOutAccountTypeList.Clear();
            // The search clears the custom tag filter and rebuilds the cache with the restored
            // range.
            SearchBillAccountObjectCommandExecute(null);
        }

        /// <summary>
        /// Reloads the account's counterparties with the current date and amount bounds. All filter
        /// state is dropped first, so the new cache and displayed list start unfiltered.
        /// </summary>
        private void SearchBillAccountObjectCommandExecute(object obj)
        {
            BillAccountNameTypeList.ToList().ForEach(p => p.IsChecked = false);
            InOutAccountTypeList.ToList().ForEach(p => p.IsChecked = false);
            // Emptied before the reload. RefreshTagFilter below refills it only if the new rows
            // carry tags.
            CustomTagList.Clear();
            BankCardInfoModelList.Clear();
            allBankCardInfoModels.Clear();
            fileter_BillAccountNameTypeList.Clear();
            fileter_InOutAccountTypeList.Clear();
            fileter_BillTagList.Clear();
            fileter_CustomTagList.Clear();
            IsCheckAll = false;
            DateTime beginTime = DateTime.MinValue;
            DateTime endTime = DateTime.MinValue;
            decimal minMoney = 0;
            decimal maxMoney = 0;
            if (BillDateBeging.HasValue)
            {
                beginTime = BillDateBeging.Value;
            }
            if (BillDateEnd.HasValue)
            {
                // Unlike the filter and detail paths, the end time is sent as entered, without
                // extra seconds, and the start keeps its time of day.
                endTime = BillDateEnd.Value;
            }
            if (BillMoneyStart.HasValue)
            {
                minMoney = BillMoneyStart.Value;
            }
            if (BillMoneyEnd.HasValue)
            {
                maxMoney = BillMoneyEnd.Value;
            }

            BankRelationSearchDto parm = new BankRelationSearchDto
            {
                TaskId = this.TaskID,
                BankCodeList = new List<string>(new string[] { this.AccountNumber }),
                StartDateTime = beginTime,
                EndDateTime = endTime,
                MoneyTotalStart = minMoney,
                MoneyTotalEnd = maxMoney,
                Direction = -1
            };

            // Direction -1 asks for both directions. Every returned row goes into both the
            // displayed list and the new cache.
            var bankCardPortraitDto = RelationshipServiceProxy.Instance.GetBankCardStatistics(parm);
            Ids = new List<string>();
            // A null result leaves the list, the cache and Ids empty.
            if (bankCardPortraitDto != null)
            {
                bankCardPortraitDto.ForEach(b =>
                {
                    var model = BankCardStaticModel.BindToModel(b);
                    model.IsEnabled = !PersonIdList.Contains(b.PersonID) && !BankCardNOList.Contains(b.AccountNumber);
                    model.IsChecked = !model.IsEnabled;
                    model.ThisNo = AccountNumber;
                    BankCardInfoModelList.Add(model);
                    allBankCardInfoModels.Add(model);
                    if (!string.IsNullOrEmpty(b.Id))
                    {
                        Ids.Add(b.Id);
                    }
                });
            }
            #region 加载自定义标签
            // Runs after Ids is refilled, so the offered custom tags match the new rows.
            RefreshTagFilter(null, new MessageEventArgs());
            #endregion

            #region 加载标签
            LoadTags(BankCardInfoModelList);
            #endregion
        }
        /// <summary>
        /// Writes the rows passed in, which are the grid's current items, so only the filtered rows
        /// are exported. Each row becomes one .xls sheet row.
        /// </summary>
        private void ExportBillObjectCommandExecute(object obj)
        {
            try
            {
                // A null argument reports that there is no data and writes nothing.
                if (obj == null)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                // obj is expected to be the grid's DataItemCollection, and each item is cast to
                // BankCardStaticModel.
                var data = (obj as DataItemCollection).Cast<BankCardStaticModel>().ToList();
                if (data == null || data.Count == 0)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                // The file is written only after the user picks a path. Cancelling writes nothing
                // and shows no message.
                System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "Excel文件|*.xls"
                };
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = dialog.FileName;
                    var wk = new NPOI.HSSF.UserModel.HSSFWorkbook();
                    var sheet = wk.CreateSheet("交易对象列表");
                    HSSFCellStyle cellHeaderStyle = CreateHeaderStyle(wk);
                    HSSFCellStyle cellStyle = CreateCellStyle(wk);
                    HSSFCellStyle cellStyleBackgroud = CreateCellBackgroundStyle(wk);
                    // FileMode.Create replaces an existing file. A file held open by another
                    // program fails here and lands in the catch block.
                    using (FileStream stream = new FileStream(path, FileMode.Create))
                    {
                        string[] columns = {
                            "序号", "本方账号", "交易对手账卡号", "标签", "对手实际使用人", "对手账户名称",
                            "交易次数", "流入次数", "流入金额", "流出次数", "流出金额", "交易差额", "开户行", "最早交易时间",
                            "最晚交易时间"
                        };
                        var header = sheet.CreateRow(0);
                        for (var i = 0; i < columns.Length; i++)
                        {
                            var cell = header.CreateCell(i);
                            cell.SetCellValue(columns[i]);
                            // Starting widths are 1280 units for the index column and 2560 for the
                            // rest. The sizing loop below widens only columns whose longest value
                            // is over 5 bytes.
                            if (i == 0)
                            {
                                sheet.SetColumnWidth(i, 1280);
                            }
                            else
                            {
                                sheet.SetColumnWidth(i, 2560);
                            }
                            cell.CellStyle = cellHeaderStyle;
                        }
                        header.Height = 500;
                        // Row 0 is the header, so data rows start at 1. The same counter is
                        // written as the row number in the first cell.
                        var counter = 0;
                        Dictionary<int, int> cellMaxDic = new Dictionary<int, int>();
                        data.ToList().ForEach(p =>
                        {
                            // Row 0 is the header, so data rows start at 1. The same counter is
                            // written as the row number in the first cell.
                            var row = sheet.CreateRow(++counter);
                            row.CreateCell(0).SetCellValue(counter);
                            row.CreateCell(1).SetCellValue(p.ThisNo);
                            row.CreateCell(2).SetCellValue(p.AccountNumber);
                            row.CreateCell(3).SetCellValue(p.TagObject?.ToString());
                            row.CreateCell(4).SetCellValue(p.BankCardUser);
                            row.CreateCell(5).SetCellValue(p.AccountName);
                            row.CreateCell(6).SetCellValue(p.TradeNumber);
                            row.CreateCell(7).SetCellValue(p.TrandInCount);
                            row.CreateCell(8).SetCellValue(Convert.ToDouble(p.TrandInMoney));
                            row.CreateCell(9).SetCellValue(p.TrandOutCount);
                            row.CreateCell(10).SetCellValue(Convert.ToDouble(p.TrandOutMoney));
                            row.CreateCell(11).SetCellValue(Convert.ToDouble(p.TrandBalance));
                            row.CreateCell(12).SetCellValue(p.BankName);
                            row.CreateCell(13).SetCellValue(p.FirstTradeDate.HasValue ? p.FirstTradeDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : "");
                            row.CreateCell(14).SetCellValue(p.LastTradeDate.HasValue ? p.LastTradeDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : "");
                            foreach (var item in row.Cells)
                            {
                                // Width is measured in bytes of the system default encoding.
                                // Characters that take two bytes, such as Chinese text in a
                                // double-byte code page, widen the column more than ASCII does.
                                int length = System.Text.Encoding.Default.GetByteCount(item.ToString());
                                if (!cellMaxDic.ContainsKey(item.ColumnIndex))
                                {
                                    cellMaxDic.Add(item.ColumnIndex, length);
                                }
                                else if (cellMaxDic[item.ColumnIndex] < length)
                                {
                                    cellMaxDic[item.ColumnIndex] = length;
                                }

                                // Odd data rows (1, 3, 5 and so on) get the alternate style.
                                if (counter % 2 != 0)
                                {
                                    item.CellStyle = cellStyleBackgroud;
                                }
                                else
                                {
                                    item.CellStyle = cellStyle;
                                }
                            }
                        });
                        foreach (var key in cellMaxDic.Keys)
                        {
                            if (cellMaxDic[key] > 5)
                            {

                                // Column width is counted in 1/256 of a character. A longest value
                                // of 10 bytes gives (10 + 1) * 256 = 2816, and the result is
                                // capped at 65000.
                                var width = (cellMaxDic[key] + 1) * 256;
                                if (width > 65000)
                                {
                                    width = 65000;
                                }
                                sheet.SetColumnWidth(key, width);
                            }
                        }

                        // The workbook is held in memory until this single write, inside the
                        // using, which closes the file.
                        wk.Write(stream);
                    }
                    ToolDialog.ShowInfo("文件导出成功");
                }
            }
            catch (Exception ex)
            {
                // The check is on the message text. Only an exception whose message contains this
                // file-in-use wording gets the "file is open" prompt, and any other error shows
                // the generic message.
                if (ex.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                {
                    ToolDialog.ShowInfo("文件已被打开,无法导出!");
                }
                else
                {
                    ToolDialog.ShowInfo("导出异常!");
                }

                ex.CatchAndLog();
            }
        }

        /// <summary>
        /// 交替色背景样式
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private static HSSFCellStyle CreateCellBackgroundStyle(HSSFWorkbook workbook)
        {
            // Same borders and colours as CreateCellStyle, plus vertical centering. It is applied
            // to odd data rows.
            HSSFCellStyle cellStyleBackgroud = (HSSFCellStyle)workbook.CreateCellStyle();
            cellStyleBackgroud.Alignment = HorizontalAlignment.Center;
            cellStyleBackgroud.BorderBottom = BorderStyle.Thin;
            cellStyleBackgroud.BorderLeft = BorderStyle.Thin;
            cellStyleBackgroud.BorderRight = BorderStyle.Thin;
            cellStyleBackgroud.BorderTop = BorderStyle.Thin;
            cellStyleBackgroud.BottomBorderColor = (short)30;
            cellStyleBackgroud.LeftBorderColor = (short)30;
            cellStyleBackgroud.RightBorderColor = (short)30;
            cellStyleBackgroud.TopBorderColor = (short)30;
            cellStyleBackgroud.VerticalAlignment = VerticalAlignment.Center;
            return cellStyleBackgroud;
        }
        /// <summary>
        /// 默认单元格样式
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private static HSSFCellStyle CreateCellStyle(HSSFWorkbook workbook)
        {
            // Style for even data rows: centred text with thin borders on all four sides.
            HSSFCellStyle cellStyle = (HSSFCellStyle)workbook.CreateCellStyle();
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            cellStyle.BorderBottom = BorderStyle.Thin;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BottomBorderColor = (short)30;
            cellStyle.LeftBorderColor = (short)30;
            cellStyle.RightBorderColor = (short)30;
            cellStyle.TopBorderColor = (short)30;
            return cellStyle;
        }

        /// <summary>
        /// 默认表头样式
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private static HSSFCellStyle CreateHeaderStyle(HSSFWorkbook workbook)
        {
            // Header style: bold, centred text on a solid pale blue fill with thin borders.
            HSSFCellStyle cellHeaderStyle = (HSSFCellStyle)workbook.CreateCellStyle();
            cellHeaderStyle.Alignment = HorizontalAlignment.Center;
            cellHeaderStyle.VerticalAlignment = VerticalAlignment.Center;
            cellHeaderStyle.FillForegroundColor = IndexedColors.PaleBlue.Index;
            cellHeaderStyle.FillPattern = FillPattern.SolidForeground;
            IFont font = workbook.CreateFont();
            // NPOI FontHeight is in twentieths of a point, so 14 * 14 = 196 is 9.8 points.
            font.FontHeight = 14 * 14;
            cellHeaderStyle.BorderBottom = BorderStyle.Thin;
            cellHeaderStyle.BorderLeft = BorderStyle.Thin;
            cellHeaderStyle.BorderRight = BorderStyle.Thin;
            cellHeaderStyle.BorderTop = BorderStyle.Thin;
            cellHeaderStyle.BottomBorderColor = (short)30;
            cellHeaderStyle.LeftBorderColor = (short)30;
            cellHeaderStyle.RightBorderColor = (short)30;
            cellHeaderStyle.TopBorderColor = (short)30;
            font.IsBold = true;
            cellHeaderStyle.SetFont(font);
            return cellHeaderStyle;
        }


        /// <summary>
        /// Unsubscribes the handler added in the constructor, so the event bus stops calling
        /// RefreshTagFilter after this view model is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter);
            base.Dispose(disposing);
        }
    }
}
