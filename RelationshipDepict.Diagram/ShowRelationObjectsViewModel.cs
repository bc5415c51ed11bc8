/*
 * Shows the objects related to the one checked node of a relationship diagram and lets the user
 * add some of them back to the diagram. InitParm must run before Initialized: it supplies the task
 * id and the diagram's nodes. Initialized then loads related persons, phone contacts and bank-card
 * counterparties from RelationshipServiceProxy on a worker task, and marks rows already on the
 * diagram as disabled and pre-checked. It also collects place and tag filter options and keeps
 * full copies of the phone and card rows, which the filter command narrows locally or, for in/out
 * direction, by querying again. Confirm hands the checked rows of the visible list to
 * ConfirmComplated, and the two export commands write grid rows to .xls files with NPOI.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using NPOI.HSSF.UserModel;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using SharpVectors.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using RelationshipDepict.Analysis;

namespace RelationshipDepict.Diagram
{
    [RegisterViewModelUrlAttribute(typeof(ShowRelationObjectsView))]
    public class ShowRelationObjectsViewModel : RsWindowBase
    {
        #region 属性

        /// <summary>
        /// Read from the "taskid" navigation parameter in InitParm. Every proxy query and every
        /// detail-window URI uses it, and it stays null when that key is absent.
        /// </summary>
        public string TaskId { get; set; }

        public string ObjectID { get; set; }

        /// <summary>
        /// Initialized sets at most one of these three, chosen by the content type of the checked
        /// diagram node, and leaves the others null. The search and in/out filter code picks its
        /// proxy call by testing SelectedPersonModel first. The detail commands pass whichever ids
        /// are not null.
        /// </summary>
        public PersonInfoModel SelectedPersonModel { get; set; }
        public PhoneInfoModel SelectedPhoneModel { get; set; }
        public BankCardInfoModel SelectedBankCardModel { get; set; }

        // 图上对象列表
        public ObservableCollection<RelationshipNode> RelationshipNodeList { get; set; }

        #region 关系人
        /// <summary>
        /// Bound list of related persons. The setter raises PropertyChanged, so replacing the whole
        /// collection, as Initialized does after sorting, rebinds the view. Single adds rely on the
        /// collection's own change events.
        /// </summary>
        private ObservableCollection<EPersonInfoModel> _personInfoModelList;

        public ObservableCollection<EPersonInfoModel> PersonInfoModelList 
        {
            get { return _personInfoModelList; }
            set
            {
                _personInfoModelList = value;
                this.OnPropertyChanged("PersonInfoModelList"); 
            }
        }

        #endregion

        #region 通话详单

        /// <summary>
        /// Phone rows currently shown. The place and tag filters replace it with a subset of
        /// allPhooneInfoList. Both lists are filled with the same object instances, so a check made
        /// in the grid is also seen in the full list.
        /// </summary>
        private ObservableCollection<EPhoneInfoModel> _PhoneInfoModelList;
        public ObservableCollection<EPhoneInfoModel> PhoneInfoModelList
        {
            get { return _PhoneInfoModelList; }
            set
            {
                _PhoneInfoModelList = value;
                this.OnPropertyChanged("PhoneInfoModelList");
            }
        }

        #endregion

        #region 账单详单

        /// <summary>
        /// Card rows currently shown. Tag and account-name filters take subsets of
        /// allBankCardInfoModels. The in/out filter can fill it with freshly queried objects, so
        /// its items are not necessarily the ones held in the full list.
        /// </summary>
        private ObservableCollection<EBankCardInfoModel> _BankCardInfoModelList;
        public ObservableCollection<EBankCardInfoModel> BankCardInfoModelList
        {
            get { return _BankCardInfoModelList; }
            set
            {
                _BankCardInfoModelList = value;
                this.OnPropertyChanged("BankCardInfoModelList");
            }
        }

        #endregion

        #region 展开、收起对象列表

        /// <summary>
        /// These flags decide which list the view shows and which list ConfirmExecute reads checked
        /// rows from. The person list starts visible. Initialized switches to the phone or card
        /// list when the checked node is a phone or a card. TabChangedCommandExecute sets one flag
        /// true and the other two false.
        /// </summary>
        private bool _IsShowPersonList = true;
        public bool IsShowPersonList
        {
            get { return _IsShowPersonList; }
            set
            {
                _IsShowPersonList = value;
                this.OnPropertyChanged("IsShowPersonList");
            }
        }

        private bool _IsShowPhoneList;
        public bool IsShowPhoneList
        {
            get { return _IsShowPhoneList; }
            set
            {
                _IsShowPhoneList = value;
                this.OnPropertyChanged("IsShowPhoneList");
            }
        }

        private bool _IsShowBankCardList;
        public bool IsShowBankCardList
        {
            get { return _IsShowBankCardList; }
            set
            {
                _IsShowBankCardList = value;
                this.OnPropertyChanged("IsShowBankCardList");
            }
        }

        /// <summary>
        /// True while the root node is a person. The detail commands read it to choose type 2
        /// (person root) or type 3 (phone or card root) when a phone or card row is clicked.
        /// </summary>
        private bool _IsPerson=true;

        public bool IsPerson
        {
            get { return _IsPerson; }
            set {
                _IsPerson = value;
                this.OnPropertyChanged("IsPerson");
            }
        }

        #endregion

        #region 详情页tabmenu
        /// <summary>
        /// Tabs carrying row counts, filled once by Initialized: three tabs for a person root, one
        /// tab for a phone or card root. Each count is taken when its tab is added, and later
        /// searches or filters do not update it.
        /// </summary>
        private ObservableCollection<TabMenuModel> _TabMenuList { get; set; }

        public ObservableCollection<TabMenuModel> TabMenuList
        {
            get { return _TabMenuList; }
            set {
                _TabMenuList = value;
                this.OnPropertyChanged("TabMenuList");
            }
        }

        #endregion

        #region 临时存储图上列表数据

        /// <summary>
        /// Ids, phone numbers and account numbers of the nodes already on the diagram, collected by
        /// Initialized. A returned row that matches them is shown disabled and pre-checked, so the
        /// same object is not offered for adding twice. They stay null until Initialized finds a
        /// checked node.
        /// </summary>
        public List<string> PersonIdList { get; set; }
        public List<string> PhoneNOList { get; set; }
        public List<string> BankCardNOList { get; set; }

        #endregion

        #region 条件过滤列表
        #region 归属地，标签，账单标签过滤列表
        /// <summary>
        /// Filter options shown as checkable flags. Place and phone-tag options come from the
        /// loaded phone rows and bill tags from the loaded card rows, with duplicates removed by
        /// name. In/out and account-name options are fixed in InitTagFlag. Toggling any option runs
        /// TagFlagSelectedCommandExecute.
        /// </summary>
        private ObservableCollection<TagFlag> _OwnerShipPlaceList;
        public ObservableCollection<TagFlag> OwnerShipPlaceList
        {
            get { return _OwnerShipPlaceList; }
            set
            {
                _OwnerShipPlaceList = value;
                this.OnPropertyChanged("OwnerShipPlaceList");

            }
        }
        private ObservableCollection<TagFlag> _TagListt;
        public ObservableCollection<TagFlag> TagList
        {
            get { return _TagListt; }
            set
            {
                _TagListt = value;
                this.OnPropertyChanged("TagList");

            }
        }
        private ObservableCollection<TagFlag> _InOutAccountTypeList;

        public ObservableCollection<TagFlag> InOutAccountTypeList
        {
            get { return _InOutAccountTypeList; }
            set
            {
                _InOutAccountTypeList = value;
                this.OnPropertyChanged("InOutAccountTypeList");

            }
        }

        private ObservableCollection<TagFlag> _BillTagList;
        public ObservableCollection<TagFlag> BillTagList
        {
            get { return _BillTagList; }
            set
            {
                _BillTagList = value;
                this.OnPropertyChanged("BillTagList");

            }
        }

        private ObservableCollection<TagFlag> _BillAccountNameTypeList;
        public ObservableCollection<TagFlag> BillAccountNameTypeList
        {
            get { return _BillAccountNameTypeList; }
            set
            {
                _BillAccountNameTypeList = value;
                this.OnPropertyChanged("BillAccountNameTypeList");

            }
        }
        #endregion
        #region 电话详单输入过滤条件
        /// <summary>
        /// Date bounds for the phone search. Initialized sets them to the earliest FirstCallDate
        /// and latest LastCallDate of the loaded rows. A null bound is sent as DateTime.MinValue.
        /// </summary>
        private DateTime? _PhoneDateBeging;
        public DateTime? PhoneDateBeging
        {
            get { return _PhoneDateBeging; }
            set
            {
                _PhoneDateBeging = value;
                this.OnPropertyChanged("PhoneDateBeging");
            }
        }

        /// <summary>
        /// The _First fields keep the ranges found at load time, so the reset commands can restore
        /// them after the user edits the bounds.
        /// </summary>
        private DateTime? _PhoneDateBeging_First;
        private DateTime? _PhoneDateEnd_First;
        private DateTime? _PhoneDateEnd;
        public DateTime? PhoneDateEnd
        {
            get { return _PhoneDateEnd; }
            set
            {
                _PhoneDateEnd = value;
                this.OnPropertyChanged("PhoneDateEnd");
            }
        }
        /// <summary>
        /// Time-of-day bounds that the filtered phone queries receive unchanged, possibly null.
        /// This class never assigns them; only SearchPhoneObjectCommandExecute reads them.
        /// </summary>
        private DateTime? _PhoneDateTimeBeging;
        public DateTime? PhoneDateTimeBeging
        {
            get { return _PhoneDateTimeBeging; }
            set
            {
                _PhoneDateTimeBeging = value;
                this.OnPropertyChanged("PhoneDateTimeBeging");
            }
        }

        private DateTime? _PhoneDateTimeBeging_First;
        private DateTime? _PhoneDateTimeEnd_First;
        private DateTime? _PhoneDateTimeEnd;
        public DateTime? PhoneDateTimeEnd
        {
            get { return _PhoneDateTimeEnd; }
            set
            {
                _PhoneDateTimeEnd = value;
                this.OnPropertyChanged("PhoneDateTimeEnd");
            }
        }
        /// <summary>
        /// Call-count range for the phone search. A null value is sent as 0, and the reset command
        /// clears both ends back to null.
        /// </summary>
        private int? _PhoneCountStart;
        public int? PhoneCountStart
        {
            get { return _PhoneCountStart; }
            set
            {
                _PhoneCountStart = value;
                this.OnPropertyChanged("PhoneCountStart");
            }
        }
        private int? _PhoneCountEnd;
        public int? PhoneCountEnd
        {
            get { return _PhoneCountEnd; }
            set
            {
                _PhoneCountEnd = value;
                this.OnPropertyChanged("PhoneCountEnd");
            }
        }
        #endregion
        #region 账单详单输入过滤条件
        /// <summary>
        /// Date bounds for the card queries, initialised from the earliest FirstTradeDate and
        /// latest LastTradeDate of the loaded cards. The detail command and the in/out filter add
        /// 59 seconds to the end bound; the search command sends it unchanged.
        /// </summary>
        private DateTime? _BillDateBeging;

        public DateTime? BillDateBeging
        {
            get { return _BillDateBeging; }
            set
            {
                _BillDateBeging = value;
                this.OnPropertyChanged("BillDateBeging");
            }
        }
        private DateTime? _BillDateBeging_First;

        private DateTime? _BillDateEnd_First;
        private DateTime? _BillDateEnd;

        public DateTime? BillDateEnd
        {
            get { return _BillDateEnd; }
            set
            {
                _BillDateEnd = value;
                this.OnPropertyChanged("BillDateEnd");
            }
        }
        /// <summary>
        /// Amount range for the card queries; a null value is sent as 0. The range applies only
        /// when a search or the in/out filter queries again, not to rows already loaded.
        /// </summary>
        private decimal? _BillMoneyStart;

        public decimal? BillMoneyStart
        {
            get { return _BillMoneyStart; }
            set
            {
                _BillMoneyStart = value;
                this.OnPropertyChanged("BillMoneyStart");
            }
        }

        private decimal? _BillMoneyEnd;
        public decimal? BillMoneyEnd
        {
            get { return _BillMoneyEnd; }
            set
            {
                _BillMoneyEnd = value;
                this.OnPropertyChanged("BillMoneyEnd");
            }
        }
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Filter values currently selected. Places, phone tags and bill tags are stored by name,
        /// account-name types by Value ("1" to "5"), and direction as 1 (out) or 0 (in). Every add
        /// is guarded by Contains, so each list holds a value at most once.
        /// </summary>
        private List<string> fileter_OwnerShipPlaceList = new List<string>();
        private List<string> fileter_TagList = new List<string>();
        private List<string> fileter_BillTagList = new List<string>();
        private List<string> fileter_BillAccountNameTypeList = new List<string>();
        private List<int> fileter_InOutAccountTypeList = new List<int>();

        /// <summary>
        /// Unfiltered rows from the last load or search. The place, tag and account-name filters
        /// start from these lists, so clearing those filters restores the full list without a new
        /// query.
        /// </summary>
        private List<EPhoneInfoModel> allPhooneInfoList = new List<EPhoneInfoModel>();
        private List<EBankCardInfoModel> allBankCardInfoModels = new List<EBankCardInfoModel>();



        #region 构造

        /// <summary>
        /// Sets the default 800 by 600 size and wires every command. No data is loaded here: that
        /// happens in Initialized, after InitParm has supplied the task id and the diagram nodes.
        /// </summary>
        public ShowRelationObjectsViewModel()
        {
            this.Width = 800;
            this.Height = 600;
            this.CanMaxBox = true;

            this.ConfirmCommand = new DelegateCommand(ConfirmExecute);
            this.CancelCommand = new DelegateCommand(CancelExecute);
            this.SwitchPersonListShowCommand = new DelegateCommand(SwitchPersonListShowCommandExecute);
            this.SwitchPhoneListShowCommand = new DelegateCommand(SwitchPhoneListShowCommandExecute);
            this.TabChangedCommand = new DelegateCommand(TabChangedCommandExecute);
            this.ShowPhoneDetailsCommand = new DelegateCommand(ShowPhoneDetailsCommandExecute); 
            this.ShowBankCardDetailsCommand = new DelegateCommand(ShowBankCardDetailsCommandExecute);

            this.ShowPhoneArchivesCommand = new DelegateCommand(ShowPhoneArchivesCommandExecute);
            this.ShowPersonArchivesCommand = new DelegateCommand(ShowPersonArchivesCommandExecute);
            this.IsCheckedAllPhoneCommand = new DelegateCommand(IsCheckedAllPhoneCommandExecute);
            this.IsCheckedAllPersonCommand = new DelegateCommand(IsCheckedAllPersonCommandExecute);
            this.IsCheckedAllBankCardCommand = new DelegateCommand(IsCheckedAllBankCardCommandExecute);
            this.TagFlagTypeSelectedCommand = new DelegateCommand(TagFlagSelectedCommandExecute);
            this.ExportPhoneObjectCommand = new DelegateCommand(ExportPhoneObjectCommandExecute);
            this.ExportBillObjectCommand = new DelegateCommand(ExportBillObjectCommandExecute);
            this.ResetPhoneObjectCommand = new DelegateCommand(ResetPhoneObjectCommandExecute);
            this.ResetBillAccountObjectCommand = new DelegateCommand(ResetBillAccountObjectCommandExecute);
            this.SearchBillAccountObjectCommand = new DelegateCommand(SearchBillAccountObjectCommandExecute);
            this.SearchPhoneObjectCommand = new DelegateCommand(SearchPhoneObjectCommandExecute);


        }
        /// <summary>
        /// When the window is maximized, takes the new window size less 35 units for the title bar.
        /// In any other state it returns to the default 800 by 600.
        /// </summary>
        private void Current_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            if ((e.Source as RsToolWindow).WindowState == WindowState.Maximized)
            {
                this.Width = e.NewSize.Width;
                this.Height = e.NewSize.Height - 35;//35为顶部标题长度
            }
            else
            {
                this.Width = 800;
                this.Height = 600;
            }
        }

        #endregion
        #region 方法

        /// <summary>
        /// Takes the task id and the diagram's node collection from the navigation parameters. A
        /// missing key leaves the earlier value in place.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            this.Name = "关系分析";

            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"].ToString();
                }

                if (param.ContainsKey("data"))
                {
                    // The cast uses as, so a value of another type leaves RelationshipNodeList
                    // null and Initialized then loads nothing.
                    this.RelationshipNodeList = param["data"] as ObservableCollection<RelationshipNode>;
                }
            }
        }

        /// <summary>
        /// Rebuilds every filter option list. Place, phone-tag and bill-tag options start empty and
        /// are filled from loaded data. In/out and account-name options are fixed. The filter
        /// compares the account-name Values "1" to "5", as strings, with
        /// BankcardTagType.ToString().
        /// </summary>
        private void InitTagFlag()
        {
            this.OwnerShipPlaceList = new ObservableCollection<TagFlag>();
            this.TagList = new ObservableCollection<TagFlag>();

            this.InOutAccountTypeList = new ObservableCollection<TagFlag>();
            // The filter maps these options by Name: "出账" gives direction 1 and "入账" gives 0. The
            // names must match the strings tested in TagFlagSelectedCommandExecute.
            this.InOutAccountTypeList.Add(new TagFlag { IsChecked = false, Name = "出账", TypeName = TagFlagType.出入账 });
            this.InOutAccountTypeList.Add(new TagFlag { IsChecked = false, Name = "入账", TypeName = TagFlagType.出入账 });

            this.BillTagList = new ObservableCollection<TagFlag>();

            this.BillAccountNameTypeList = new ObservableCollection<TagFlag>();
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "个人账户", TypeName = TagFlagType.交易户名, Value = "1" });
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "公司账户", TypeName = TagFlagType.交易户名, Value = "2" });
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "第三方支付", TypeName = TagFlagType.交易户名, Value = "3" });
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "空", TypeName = TagFlagType.交易户名, Value = "4" });
            this.BillAccountNameTypeList.Add(new TagFlag { IsChecked = false, Name = "其它", TypeName = TagFlagType.交易户名, Value = "5" });

        }

        /// <summary>
        /// Creates empty bound lists and the filter options on the calling thread, then loads data
        /// on a worker task. Only the first checked node is used. With no checked node, or no node
        /// list at all, the lists stay empty.
        /// </summary>
        public override void Initialized()
        {
            // 确认方法可能需要调用接口获取数据, 使用异步
            base.Initialized();

            // Cleared at the end of the task, after both successful and failed loads.
            base.IsBusy = true;

            this.PersonInfoModelList = new ObservableCollection<EPersonInfoModel>();
            this.PhoneInfoModelList = new ObservableCollection<EPhoneInfoModel>();
            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>();
            this.TabMenuList = new ObservableCollection<TabMenuModel>();
            InitTagFlag();

            // Only the phone full list is recreated here; allBankCardInfoModels keeps the instance
            // created with the object.
            this.allPhooneInfoList = new List<EPhoneInfoModel>();

            // Loading runs on a worker thread because every proxy call is synchronous. The rows
            // are added to the bound collections on the UI thread. The filter lists are replaced
            // on the UI thread as well.
            Task.Factory.StartNew(new Action(() =>
            {
                try
                {
                    if (this.RelationshipNodeList != null)
                    {
                        // The checked node is the root whose relations are listed. If several
                        // nodes are checked, FirstOrDefault takes the first.
                        RelationshipNode node = this.RelationshipNodeList.Where(n => n.IsChecked).FirstOrDefault();
                        if (node != null)
                        {
                            #region 当前节点对象列表，用于重复节点检查

                            // Diagram nodes are sorted by content type: persons are matched by
                            // node Id, phones by PhoneNO and cards by AccountNumber. These lists
                            // decide which returned rows count as already placed.
                            this.PersonIdList = this.RelationshipNodeList.Where(r => r.Content is PersonInfoModel).Select(n => n.Id).ToList();
                            this.PhoneNOList = this.RelationshipNodeList.Where(r => r.Content is PhoneInfoModel).Select(n => (n.Content as PhoneInfoModel).PhoneNO).ToList();
                            this.BankCardNOList = this.RelationshipNodeList.Where(r => r.Content is BankCardInfoModel).Select(n => (n.Content as BankCardInfoModel).AccountNumber).ToList();

                            // Place and tag options are gathered into plain lists on the worker
                            // thread, then published as new collections on the UI thread in one
                            // step.
                            List<TagFlag> temp_OwnerShipPlaceList = new List<TagFlag>();
                            List<TagFlag> temp_TagList = new List<TagFlag>();

                            #endregion


                            if (node.Content is PersonInfoModel)
                            {
                                this.IsPerson = true;
                                this.SelectedPersonModel = node.Content as PersonInfoModel;


                                // The relation query returns each related person with link data.
                                // GetPerson then fetches the full record, and the link fields
                                // (tags, relation text, call and trade counts) are copied onto it
                                // before mapping. This costs one extra service call per related
                                // person.
                                var personList = RelationshipServiceProxy.Instance.GetRelationPersonById(TaskId, this.SelectedPersonModel.Id);
                                personList.ForEach(p => {

                                    var per = RelationshipServiceProxy.Instance.GetPerson(p.Id);

                                    per.TagString = p.TagString;
                                    per.RelationshipContent = p.RelationshipContent;
                                    per.CallsNumber = p.CallsNumber;
                                    per.TradesNumber = p.TradesNumber;

                                    var personDto = new EPersonInfoModel();
                                    personDto.MapToModel(per);
                                    // A person already on the diagram is disabled and pre-checked;
                                    // every other person starts enabled and unchecked.
                                    personDto.IsEnabled = !(this.PersonIdList.Contains(per.Id));
                                    personDto.IsChecked = !personDto.IsEnabled;
                                    ViewModelBase.InvokeOnUIThread(() => this.PersonInfoModelList.Add(personDto));
                                });

                                // Phones linked to the root person. Each row is marked, its place
                                // and tags are collected, and it goes into both the bound list and
                                // the full list.
                                List<PhoneDto> phoneDtoList = RelationshipServiceProxy.Instance.GetPhoneListByPersonRelation(TaskId, this.SelectedPersonModel.Id);
                                phoneDtoList.ForEach(p =>
                                {
                                    EPhoneInfoModel phone = EPhoneInfoModel.BindToModel(p);

                                    // A row with a blank PersonID is judged on its phone number
                                    // together with that blank id. Otherwise PersonID may list
                                    // several comma-separated ids, and the row is enabled as soon
                                    // as one listed person is off the diagram while the number is
                                    // off it too. Example: PersonID "a,b" with only a on the
                                    // diagram and the number absent: a gives false, b gives true
                                    // and the loop stops, so the row is enabled.
                                    if (string.IsNullOrWhiteSpace(p.PersonID))
                                    {
                                        phone.IsEnabled = !this.PersonIdList.Contains(p.PersonID) && !this.PhoneNOList.Contains(p.PhoneNo);
                                    }
                                    else
                                    {
                                        foreach (var pId in p.PersonID.Split(','))
                                        {
                                            phone.IsEnabled = !this.PersonIdList.Contains(pId) && !this.PhoneNOList.Contains(p.PhoneNo);
                                            if (phone.IsEnabled)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    #region 归属地

                                    // Each distinct non-empty SF value becomes one place option.
                                    if (!string.IsNullOrEmpty(phone.SF)
                                        && temp_OwnerShipPlaceList.Where(t => t.Name == phone.SF).FirstOrDefault() == null)
                                    {
                                        temp_OwnerShipPlaceList.Add(new TagFlag
                                        {
                                            Name = phone.SF,
                                            TypeName = TagFlagType.归属地

                                        });
                                    }

                                    #endregion

                                    #region 对象标签
                                    // TagString may separate tags with commas or semicolons. Each
                                    // distinct tag becomes one option, compared by exact name.
                                    if (!string.IsNullOrEmpty(phone.TagString))
                                    {
                                        string[] tags = phone.TagString.Split(',', ';');
                                        foreach (var item in tags)
                                        {
                                            if (temp_TagList.Where(t => t.Name == item).FirstOrDefault() == null)
                                            {
                                                temp_TagList.Add(new TagFlag
                                                {
                                                    IsChecked = false,
                                                    Name = item,
                                                    TypeName = TagFlagType.对象标签
                                                });
                                            }
                                        }
                                    }

                                    #endregion

                                    // Pre-checking disabled rows makes placed objects appear
                                    // selected. The select-all commands change only enabled rows,
                                    // so they leave these rows alone.
                                    phone.IsChecked = !phone.IsEnabled;
                                    // The bound list receives the row through the dispatcher,
                                    // while the full list is filled directly on the worker thread;
                                    // both hold the same instance.
                                    ViewModelBase.InvokeOnUIThread(() => this.PhoneInfoModelList.Add(phone));
                                    this.allPhooneInfoList.Add(phone);
                                });

                                #region UI事件
                                // An option list is replaced only when the loaded rows produced
                                // options; otherwise the empty list from InitTagFlag stays.
                                if (temp_OwnerShipPlaceList.Count > 0)
                                {
                                    ViewModelBase.InvokeOnUIThread(() =>
                                    {
                                        this.OwnerShipPlaceList = new ObservableCollection<TagFlag>(temp_OwnerShipPlaceList);
                                    });
                                }


                                if (temp_TagList.Count > 0)
                                {
                                    ViewModelBase.InvokeOnUIThread(() =>
                                    {
                                        this.TagList = new ObservableCollection<TagFlag>(temp_TagList);
                                    });
                                }
                                #endregion



                                List<TagFlag> temp_BillTagList = new List<TagFlag>();

                                // Cards linked to the root person, handled like the phones. Bill
                                // tags are collected and each row also goes into
                                // allBankCardInfoModels.
                                List<BankCardDto> bankCardDtoList = RelationshipServiceProxy.Instance.GetBankCardListByPersonRelation(TaskId, this.SelectedPersonModel.Id);
                                bankCardDtoList.ForEach(b =>
                                {
                                    EBankCardInfoModel bankCardInfo = EBankCardInfoModel.BindToModel(b);
                                    // A card is disabled if its owner is already on the diagram or
                                    // its account number already is.
                                    bankCardInfo.IsEnabled = !this.PersonIdList.Contains(b.PersonID) && !this.BankCardNOList.Contains(b.AccountNumber);

                                    bankCardInfo.IsChecked = !bankCardInfo.IsEnabled;
                                    ViewModelBase.InvokeOnUIThread(() => this.BankCardInfoModelList.Add(bankCardInfo));

                                    #region 标签

                                    if (!string.IsNullOrEmpty(bankCardInfo.TagString))
                                    {
                                        string[] tags = bankCardInfo.TagString.Split(',', ';');
                                        foreach (var item in tags)
                                        {
                                            if (temp_BillTagList.Where(t => t.Name == item).FirstOrDefault() == null)
                                            {
                                                temp_BillTagList.Add(new TagFlag
                                                {
                                                    IsChecked = false,
                                                    Name = item,
                                                    TypeName = TagFlagType.账单标签
                                                });
                                            }
                                        }
                                    }

                                    #endregion

                                    this.allBankCardInfoModels.Add(bankCardInfo);
                                });

                                if (temp_BillTagList.Count > 0)
                                {
                                    ViewModelBase.InvokeOnUIThread(() =>
                                    {
                                        this.BillTagList = new ObservableCollection<TagFlag>(temp_BillTagList);
                                    });
                                }

                                // The sorted rows go into a new collection. LINQ ordering is
                                // stable, so the second OrderByDescending sets the final order by
                                // CallsNumber and keeps RelationStrength descending within equal
                                // call counts. Example: (strength 5, calls 2), (9, 2), (1, 7)
                                // becomes (1, 7), (9, 2), (5, 2).
                                this.PersonInfoModelList = new ObservableCollection<EPersonInfoModel>(
                                    this.PersonInfoModelList.OrderByDescending(p => p.RelationStrength).OrderByDescending(p => p.CallsNumber).ToList());

                                // A person root gets all three tabs with the person tab selected.
                                // The counts are read when this UI-thread action runs.
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    this.TabMenuList.Add(new TabMenuModel { MenuType = "Person", MenuName = "关系人", Count = this.PersonInfoModelList.Count, IsChecked = true });
                                    this.TabMenuList.Add(new TabMenuModel { MenuType = "Phone", MenuName = "通话对象", Count = this.PhoneInfoModelList.Count });
                                    this.TabMenuList.Add(new TabMenuModel { MenuType = "Money", MenuName = "交易对象", Count = this.BankCardInfoModelList.Count });


                                    // Date bounds come from the loaded rows and are also saved as
                                    // the reset values. With no rows the bounds keep their current
                                    // values, which are null after construction.
                                    if (phoneDtoList?.Count > 0)
                                    {
                                        PhoneDateBeging = phoneDtoList.Min(p => p.FirstCallDate);
                                        PhoneDateEnd = phoneDtoList.Max(p => p.LastCallDate);

                                        //用于最后查询交易账单
                                        this._PhoneDateBeging_First = PhoneDateBeging;
                                        this._PhoneDateEnd_First = PhoneDateEnd;
                                    }
                                    if(bankCardDtoList?.Count>0)
                                    {
                                        BillDateBeging = bankCardDtoList.Min(p => p.FirstTradeDate);
                                        BillDateEnd = bankCardDtoList.Max(p => p.LastTradeDate);

                                        this._BillDateBeging_First = BillDateBeging;
                                        this._BillDateEnd_First = BillDateEnd;
                                    }
                                   
                                });
                            }
                            else if (node.Content is PhoneInfoModel)
                            {
                                // A phone root has no related-person list. The view starts on the
                                // phone list, and only the phone tab is added.
                                this.IsPerson = false;
                                this.IsShowPersonList = false;
                                this.IsShowPhoneList = true;
                                this.SelectedPhoneModel = node.Content as PhoneInfoModel;

                                List<PhoneDto> phoneDtoList = RelationshipServiceProxy.Instance.GetPhoneListByPhoneRelation(TaskId, this.SelectedPhoneModel.PhoneNO);
                                phoneDtoList.ForEach(p =>
                                {
                                    EPhoneInfoModel phone = EPhoneInfoModel.BindToModel(p);
                                    // For a phone root, PersonID is compared as one whole value,
                                    // without the comma split used for a person root.
                                    phone.IsEnabled = !this.PersonIdList.Contains(p.PersonID) && !this.PhoneNOList.Contains(p.PhoneNo);
                                    phone.IsChecked = !phone.IsEnabled;
                                    ViewModelBase.InvokeOnUIThread(() => this.PhoneInfoModelList.Add(phone));
                                    this.allPhooneInfoList.Add(phone);

                                    #region 归属地

                                    if (!string.IsNullOrEmpty(phone.SF) &&
                                        temp_OwnerShipPlaceList.Where(t => t.Name == phone.SF).FirstOrDefault() == null)
                                    {
                                        temp_OwnerShipPlaceList.Add(new TagFlag { Name = phone.SF, TypeName = TagFlagType.归属地 });
                                    }

                                    #endregion

                                    #region 对象标签
                                    if (!string.IsNullOrEmpty(phone.TagString))
                                    {
                                        string[] tags = phone.TagString.Split(',', ';');
                                        foreach (var item in tags)
                                        {
                                            if (temp_TagList.Where(t => t.Name == item).FirstOrDefault() == null)
                                            {
                                                temp_TagList.Add(new TagFlag
                                                {
                                                    IsChecked = false,
                                                    Name = item,
                                                    TypeName = TagFlagType.对象标签
                                                });
                                            }
                                        }
                                    }
                                    #endregion
                                });
                                #region 查询条件初始化

                                // Search bounds and reset values come from the earliest first call
                                // and the latest last call among the returned rows.
                                if (phoneDtoList?.Count > 0)
                                {
                                    PhoneDateBeging = phoneDtoList.Min(p => p.FirstCallDate);
                                    PhoneDateEnd = phoneDtoList.Max(p => p.LastCallDate);

                                    //用于最后查询交易账单
                                    this._PhoneDateBeging_First = PhoneDateBeging;
                                    this._PhoneDateEnd_First = PhoneDateEnd;
                                }
                                if (temp_OwnerShipPlaceList.Count > 0)
                                {
                                    ViewModelBase.InvokeOnUIThread(() =>
                                    {
                                        this.OwnerShipPlaceList = new ObservableCollection<TagFlag>(temp_OwnerShipPlaceList);
                                    });
                                }
                                if (temp_TagList.Count > 0)
                                {
                                    ViewModelBase.InvokeOnUIThread(() =>
                                    {
                                        this.TagList = new ObservableCollection<TagFlag>(temp_TagList);
                                    });
                                }

                                #endregion
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    this.TabMenuList.Add(new TabMenuModel { MenuType = "Phone", MenuName = "通话对象", Count = this.PhoneInfoModelList.Count, IsChecked = true });

                                });
                            }
                            else if (node.Content is BankCardInfoModel)
                            {
                                // For a card root only the card list is shown and only the money
                                // tab is added; the person and phone lists stay empty.
                                this.IsPerson = false;
                                this.IsShowPersonList = false;
                                this.IsShowPhoneList = false;
                                this.IsShowBankCardList = true;
                                this.SelectedBankCardModel = node.Content as BankCardInfoModel;

                                List<BankCardDto> bankCardDtoList = RelationshipServiceProxy.Instance.GetBankCardListByBankCardRelation(TaskId, this.SelectedBankCardModel.AccountNumber);
                                List<TagFlag> temp_BillTagList = new List<TagFlag>();
                                bankCardDtoList.ForEach(p =>
                                {
                                    EBankCardInfoModel bankCardInfo = EBankCardInfoModel.BindToModel(p);
                                    // Rows are disabled by the same owner-or-account rule used for
                                    // a person root.
                                    bankCardInfo.IsEnabled = !this.PersonIdList.Contains(p.PersonID) && !this.BankCardNOList.Contains(p.AccountNumber);
                                    bankCardInfo.IsChecked = !bankCardInfo.IsEnabled;
                                    ViewModelBase.InvokeOnUIThread(() => this.BankCardInfoModelList.Add(bankCardInfo));

                                    #region 标签

                                    if (!string.IsNullOrEmpty(bankCardInfo.TagString))
                                    {
                                        string[] tags = bankCardInfo.TagString.Split(',', ';');
                                        foreach (var item in tags)
                                        {
                                            if (temp_BillTagList.Where(t => t.Name == item).FirstOrDefault() == null)
                                            {
                                                temp_BillTagList.Add(new TagFlag
                                                {
                                                    IsChecked = false,
                                                    Name = item,
                                                    TypeName = TagFlagType.账单标签
                                                });
                                            }
                                        }
                                    }

                                    #endregion

                                    this.allBankCardInfoModels.Add(bankCardInfo);
                                });

                                if (temp_BillTagList.Count > 0)
                                {
                                    ViewModelBase.InvokeOnUIThread(() =>
                                    {
                                        this.BillTagList = new ObservableCollection<TagFlag>(temp_BillTagList);
                                    });
                                }

                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    this.TabMenuList.Add(new TabMenuModel { MenuType = "Money", MenuName = "交易对象", Count = this.BankCardInfoModelList.Count, IsChecked = true });
                                });

                                #region 查询条件初始化
                                // Bill date bounds and their reset values come from the earliest
                                // first trade and latest last trade of the returned cards.
                                if (bankCardDtoList?.Count > 0)
                                {
                                    BillDateBeging = bankCardDtoList.Min(p => p.FirstTradeDate);
                                    BillDateEnd = bankCardDtoList.Max(p => p.LastTradeDate);

                                    //用于最后查询交易账单
                                    this._BillDateBeging_First = BillDateBeging;
                                    this._BillDateEnd_First = BillDateEnd;
                                }

                                #endregion

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while loading is logged through ExceptionHelper and reported with
                    // one message. Rows added before the failure stay in the lists.
                    ExceptionHelper.Show(ex, null);
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo("加载人员关系对象失败！");
                    });
                }

                // Reached after success and after a caught failure alike, so the busy indicator is
                // cleared in both cases.
                base.IsBusy = false;
            }));

        }

        #endregion

        #region 命令

        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand SwitchPersonListShowCommand { get; set; }

        public DelegateCommand SwitchPhoneListShowCommand { get; set; }

        public DelegateCommand TabChangedCommand { get; set; }

        public DelegateCommand ShowPhoneArchivesCommand { get; set; }
        public DelegateCommand ShowPersonArchivesCommand { get; set; }
        public DelegateCommand ShowPhoneDetailsCommand { get; set; }
        public DelegateCommand ShowBankCardDetailsCommand { get; set; }
        public ICommand IsCheckedAllPhoneCommand { get; set; }
        public ICommand IsCheckedAllPersonCommand { get; set; }
        public ICommand IsCheckedAllBankCardCommand { get; set; }
        public DelegateCommand TagFlagTypeSelectedCommand { get; set; }
        public DelegateCommand ExportPhoneObjectCommand { get; set; }
        public DelegateCommand ExportBillObjectCommand { get; set; }
        public DelegateCommand ResetPhoneObjectCommand { get; set; }
        public DelegateCommand ResetBillAccountObjectCommand { get; set; }
        public DelegateCommand SearchBillAccountObjectCommand { get; set; }
        public DelegateCommand SearchPhoneObjectCommand { get; set; }

        #region 标签切换
        /// <summary>
        /// Selects the clicked tab and shows the matching list. Other tabs are unchecked first, so
        /// only one tab is checked at a time.
        /// </summary>
        private void TabChangedCommandExecute(object obj)
        {
            /*
             * check false all
             */
            this.TabMenuList.ToList().ForEach(m => m.IsChecked = false);
            var tabMenu = obj as TabMenuModel;
            tabMenu.IsChecked = true;

            // Menu types "Person", "Phone" and "Money" map to the person, phone and card lists.
            // Any other value only changes the tab checks.
            switch (tabMenu.MenuType)
            {
                case "Person":
                    this.IsShowPersonList = true;
                    this.IsShowPhoneList = false;
                    this.IsShowBankCardList = false;
                    tabMenu.IsChecked = true;
                    break;
                case "Phone":
                    this.IsShowPersonList = false;
                    this.IsShowBankCardList = false;
                    this.IsShowPhoneList = true;
                    break;
                case "Money":
                    this.IsShowPersonList = false;
                    this.IsShowPhoneList = false;
                    this.IsShowBankCardList = true;
                    tabMenu.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 确认

        /// <summary>
        /// Collects checked rows from the list currently shown, testing the person, phone and card
        /// lists in that order. Phone and card rows are fetched again by task id and row Id and
        /// bound to fresh models; rows the service no longer returns are dropped.
        /// </summary>
        private void ConfirmExecute(object obj)
        {
            var resFultObjList = new List<object>();
            if (this.IsShowPersonList)
            {
                resFultObjList.AddRange(this.PersonInfoModelList.Where(p => p.IsChecked == true).ToList());
            }
            else if (this.IsShowPhoneList)
            {
                this.PhoneInfoModelList.Where(p => p.IsChecked == true).ToList().ForEach(p =>
                {

                    PhoneDto phoneDto = RelationshipServiceProxy.Instance.GetPhone(p.TaskId, p.Id);

                    if (phoneDto != null)
                    {
                        EPhoneInfoModel phoneInfo = EPhoneInfoModel.BindToModel(phoneDto);
                        resFultObjList.Add(phoneInfo);
                    }
                });
            }
            else if (this.IsShowBankCardList)
            {
                this.BankCardInfoModelList.Where(p => p.IsChecked == true).ToList().ForEach(p =>
                {
                    BankCardDto bankCardDto = RelationshipServiceProxy.Instance.GetBankCardInfo(p.TaskId, p.Id);
                    if (bankCardDto != null)
                    {
                        EBankCardInfoModel bankCardInfo = EBankCardInfoModel.BindToModel(bankCardDto);
                        resFultObjList.Add(bankCardInfo);
                    }
                });
            }

            // The callback runs only when something was collected; the window closes either way.
            if (resFultObjList.Count > 0)
            {
                this.ConfirmComplated?.Invoke(resFultObjList);
            }

            this.Windowbase.Close();
        }

        /// <summary>
        /// Set by whoever opens the window. It receives a List&lt;object&gt; whose items are
        /// EPersonInfoModel, EPhoneInfoModel or EBankCardInfoModel, all of one kind.
        /// </summary>
        public Action<object> ConfirmComplated;

        #endregion

        #region 取消

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
        #endregion

        #region 展开，收起关系人、电话详单、账单详单列表


        //展开收起
        private void SwitchPersonListShowCommandExecute(object obj)
        {
            // Toggles only its own flag, so several lists can be visible at once, unlike a tab
            // change.
            this.IsShowPersonList = !this.IsShowPersonList;
        }


        private void SwitchPhoneListShowCommandExecute(object obj)
        {
            this.IsShowPhoneList = !this.IsShowPhoneList;
        }

        #endregion

        #region 通话详情
        //查看通话详单
        private void ShowPhoneDetailsCommandExecute(object obj)
        {
            // Builds the call-detail URI from the root and the clicked row. Type 1 is a person
            // root with a clicked person (personid, personid2); type 2 is a person root with a
            // clicked phone (personid, phoneno); type 3 is a phone root with a clicked phone
            // (phoneno, phoneno2). Any other argument leaves type 0 and uses the type-3 form.
            int type = 0;
            string phoneNO = this.SelectedPhoneModel?.PhoneNO;
            string personId = this.SelectedPersonModel?.Id;
            string phoneNO2 = "";
            string personId2 = "";
            DateTime beginDate = System.DateTime.MinValue;
            DateTime endDate = System.DateTime.MinValue;
            // A missing bound becomes DateTime.MinValue. The end gets 59 extra seconds, so an end
            // of 10:30:00 covers calls up to 10:30:59.
            if (PhoneDateBeging.HasValue)
                beginDate = this.PhoneDateBeging.Value;
            if (PhoneDateEnd.HasValue)
                endDate = this.PhoneDateEnd.Value.AddSeconds(59);

            if (obj is PersonInfoModel)
            {
                type = 1;
                personId2 = (obj as PersonInfoModel).Id;
            }
            else if (obj is PhoneInfoModel)
            {
                type = this.IsPerson ? 2 : 3;
                phoneNO2 = (obj as PhoneInfoModel).PhoneNO;
            }

            if (type == 1)
            {
                // The dates enter the query text in their default ToString form for the current
                // culture.
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowPhoneDetailsViewModel?type={type}&taskid={TaskId}&personid={personId}&personid2={personId2}&begindate={beginDate}&enddate={endDate}"));
            }
            else if (type == 2)
            {
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowPhoneDetailsViewModel?type={type}&taskid={TaskId}&personid={personId}&phoneno={phoneNO2}&begindate={beginDate}&enddate={endDate}"));
            }
            else
            {

                this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowPhoneDetailsViewModel?type={type}&taskid={TaskId}&phoneno={phoneNO}&phoneno2={phoneNO2}&begindate={beginDate}&enddate={endDate}"));
            }
        }
        #endregion

        #region 账单详情

        //查看账单详情
        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            // Builds the bill-detail URI with both root ids, the clicked row, the date and amount
            // bounds and the direction selected in the filter. The type values follow the same 1,
            // 2 and 3 rule as the phone details.
            int type = 0;
            string personId = this.SelectedPersonModel?.Id;
            string personId2 = "";
            string bankCardNO = this.SelectedBankCardModel?.AccountNumber;
            string bankCardNO2 = "";
            DateTime beginDate = System.DateTime.MinValue;
            DateTime endDate = System.DateTime.MinValue;
            decimal startMoney = 0;
            decimal endMoney = 0;
            int direction = -1;//1出账，0进账

            if (this.BillDateBeging.HasValue)
                beginDate = this.BillDateBeging.Value;
            if (this.BillDateEnd.HasValue)
                endDate = this.BillDateEnd.Value.AddSeconds(59);
            if (this.BillMoneyStart.HasValue)
                startMoney = this.BillMoneyStart.Value;
            if (this.BillMoneyEnd.HasValue)
                endMoney = this.BillMoneyEnd.Value;

            if (obj is PersonInfoModel)
            {
                type = 1;
                personId2 = (obj as PersonInfoModel).Id;
            }
            else if (obj is BankCardInfoModel)
            {
                type = this.IsPerson ? 2 : 3;
                bankCardNO2 = (obj as BankCardInfoModel).AccountNumber;
            }
            // Direction is set only when exactly one of in or out is selected: an entry of 1 gives
            // 1 (out) and 0 gives 0 (in). With both or neither selected it stays -1.
            if (fileter_InOutAccountTypeList.Count < 2 && fileter_InOutAccountTypeList.Count > 0)
            {
                if (fileter_InOutAccountTypeList[0] == 1)
                    direction = 1;
                else if (fileter_InOutAccountTypeList[0] == 0)
                    direction = 0;
            }

            // Only one of personid0 and bankcard0 is set for a given root. The null one is
            // interpolated as empty text.
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={TaskId}&personid0={personId}&personid1={personId2}&bankcard0={bankCardNO}&bankcard1={bankCardNO2}&begindate={beginDate}&enddate={endDate}&startmoney={startMoney}&endmoney={endMoney}&direction={direction}"));
        }

        #endregion

        #region 查看详情页
        //电话本搜索页
        private void ShowPhoneArchivesCommandExecute(object obj)
        {
            // Opens the phone archive window with the clicked row passed as data. Arguments of any
            // other type are ignored.
            var rowData = obj as PhoneInfoModel;
            if (rowData != null)
            {
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddPhoneArchivesViewModel"), null, rowData);
            }
        }
        //人员档案查询
        private void ShowPersonArchivesCommandExecute(object obj)
        {
            // The argument is taken to be the person id itself, read through ToString(); an empty
            // id opens nothing.
            var personId = obj.ToString();
            if (!string.IsNullOrEmpty(personId))
            {
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowPersonArchivesViewModel?personid={personId}"));
            }
        }
        #endregion
        #region 全选
        /// <summary>
        /// The argument is the new checked state; non-bool arguments are ignored. Only enabled rows
        /// change, so placed rows stay checked. The command acts on the collection currently shown,
        /// which may be a filtered subset.
        /// </summary>
        private void IsCheckedAllPhoneCommandExecute(object obj)
        {
            if (obj is bool)
            {
                var IsChecked = (bool)obj;
                var source = this.PhoneInfoModelList;
                if (source == null) return;
                source.Where(T => T.IsEnabled).ToList().ForEach(T =>
                {
                    T.IsChecked = IsChecked;
                });
            }
        }
        private void IsCheckedAllPersonCommandExecute(object obj)
        {
            if (obj is bool)
            {
                var IsChecked = (bool)obj;
                var source = this.PersonInfoModelList;
                if (source == null) return;
                source.Where(T => T.IsEnabled).ToList().ForEach(T =>
                {
                    T.IsChecked = IsChecked;
                });
            }
        }
        private void IsCheckedAllBankCardCommandExecute(object obj)
        {
            if (obj is bool)
            {
                var IsChecked = (bool)obj;
                var source = this.BankCardInfoModelList;
                if (source == null) return;
                source.Where(T => T.IsEnabled).ToList().ForEach(T =>
                {
                    T.IsChecked = IsChecked;
                });
            }
        }

        #endregion


        //过滤条件选择-------------------------------------------------------
        private void TagFlagSelectedCommandExecute(object obj)
        {
            // Handles a toggle of any filter option. The flag's IsChecked has already changed when
            // this runs: the value is added when the flag is checked and removed otherwise. Phone
            // filters are applied inside the switch; bill filters are recomputed together after
            // it.
            TagFlag flag = obj as TagFlag;
            if (flag != null)
            {
                switch (flag.TypeName)
                {
                    case TagFlagType.归属地:
                        // Adds are guarded against duplicates. Remove on an absent value does
                        // nothing, so the else branch has no effect for a value that was never
                        // added.
                        if (flag.IsChecked && !fileter_OwnerShipPlaceList.Contains(flag.Name))
                        {
                            this.fileter_OwnerShipPlaceList.Add(flag.Name);
                        }
                        else
                        {
                            this.fileter_OwnerShipPlaceList.Remove(flag.Name);
                        }
                        // Within places, a row passes if its SF is any selected place. Within
                        // tags, it passes if any of its tags is selected. When both kinds are
                        // active a row must pass both. Example: places {A}, tags {x}: a row in A
                        // tagged "y;x" is kept, and a row in B tagged "x" is not.
                        if (fileter_OwnerShipPlaceList.Count > 0)
                        {


                            List<EPhoneInfoModel> temp = this.allPhooneInfoList.Where(t =>
                                fileter_OwnerShipPlaceList.Contains(t.SF)).ToList();

                            if (fileter_TagList.Count > 0)
                            {
                                List<EPhoneInfoModel> minusList = allPhooneInfoList.Where(t =>
                                 t.TagString != null && fileter_TagList.Intersect(t.TagString.Split(',', ';').ToList()).FirstOrDefault() != null).ToList();
                                // Intersect without a comparer compares references. That is enough
                                // here because both lists take their items from allPhooneInfoList.
                                temp = temp.Intersect(minusList).ToList();
                            }
                            // The result replaces the bound collection through the dispatcher, and
                            // the setter's PropertyChanged makes the grid rebind.
                            base.BeginInvokeOnUIThread(() =>
                            {
                                this.PhoneInfoModelList = new ObservableCollection<EPhoneInfoModel>(temp);
                            });

                        }
                        else if (fileter_TagList.Count > 0)
                        {
                            List<EPhoneInfoModel> temp = this.allPhooneInfoList.Where(t =>
                                 t.TagString != null && fileter_TagList.Intersect(t.TagString.Split(',', ';').ToList()).FirstOrDefault() != null).ToList();

                            base.BeginInvokeOnUIThread(() =>
                            {
                                this.PhoneInfoModelList = new ObservableCollection<EPhoneInfoModel>(temp);
                            });
                        }
                        else
                        {
                            // No phone filter is active, so the full list is shown again.
                            base.BeginInvokeOnUIThread(() =>
                            {
                                this.PhoneInfoModelList = new ObservableCollection<EPhoneInfoModel>(this.allPhooneInfoList);
                            });
                        }
                        break;
                    // Mirrors the place case with the roles swapped, which gives the same AND of
                    // the two filters.
                    case TagFlagType.对象标签:
                        if (flag.IsChecked && !fileter_TagList.Contains(flag.Name))
                        {
                            this.fileter_TagList.Add(flag.Name);
                        }
                        else
                        {
                            this.fileter_TagList.Remove(flag.Name);
                        }

                        if (fileter_TagList.Count > 0)
                        {
                            var temp = this.allPhooneInfoList.Where(t =>
                                 t.TagString != null && fileter_TagList.Intersect(t.TagString.Split(',', ';').ToList()).FirstOrDefault() != null).ToList();
                            if (fileter_OwnerShipPlaceList.Count > 0)
                            {
                                List<EPhoneInfoModel> minusList = allPhooneInfoList.Where(t =>
                                  fileter_OwnerShipPlaceList.Contains(t.SF)).ToList();
                                temp = temp.Intersect(minusList).ToList();
                            }
                            base.BeginInvokeOnUIThread(() =>
                            {
                                this.PhoneInfoModelList = new ObservableCollection<EPhoneInfoModel>(temp);
                            });

                        }
                        else if (fileter_OwnerShipPlaceList.Count > 0)
                        {
                            var temp = this.allPhooneInfoList.Where(t =>
                                fileter_OwnerShipPlaceList.Contains(t.SF)).ToList();

                            base.BeginInvokeOnUIThread(() =>
                            {
                                this.PhoneInfoModelList = new ObservableCollection<EPhoneInfoModel>(temp);
                            });

                        }
                        else
                        {
                            base.BeginInvokeOnUIThread(() =>
                            {
                                this.PhoneInfoModelList = new ObservableCollection<EPhoneInfoModel>(this.allPhooneInfoList);
                            });
                        }

                        break;
                    // Account-name types and bill tags only update their selection here; the card
                    // list is recomputed after the switch.
                    case TagFlagType.交易户名:
                        if (flag.IsChecked && !fileter_BillAccountNameTypeList.Contains(flag.Value))
                        {
                            this.fileter_BillAccountNameTypeList.Add(flag.Value);
                        }
                        else
                        {
                            this.fileter_BillAccountNameTypeList.Remove(flag.Value);
                        }
                        break;
                    case TagFlagType.出入账:

                        // Maps the option name to the direction code the queries use: 1 for out, 0
                        // for in. Any other name also maps to 0.
                        int inOutType = 0;
                        if (flag.Name == "出账")
                            inOutType = 1;
                        else if (flag.Name == "入账")
                            inOutType = 0;
                        if (flag.IsChecked && !fileter_InOutAccountTypeList.Contains(inOutType))
                        {
                            this.fileter_InOutAccountTypeList.Add(inOutType);
                        }
                        else
                        {
                            this.fileter_InOutAccountTypeList.Remove(inOutType);
                        }
                        break;
                    case TagFlagType.账单标签:
                        if (flag.IsChecked && !fileter_BillTagList.Contains(flag.Name))
                        {
                            this.fileter_BillTagList.Add(flag.Name);
                        }
                        else
                        {
                            this.fileter_BillTagList.Remove(flag.Name);
                        }
                        break;
                }
                // Recomputes the card list from all three bill filters. Tag and account-name
                // filters match locally against allBankCardInfoModels. The direction filter runs a
                // new query with the current date and amount bounds. Non-empty results are
                // intersected; with no filter active the full list returns.
                if (flag.TypeName == TagFlagType.账单标签 || flag.TypeName == TagFlagType.交易户名 || flag.TypeName == TagFlagType.出入账)
                {

                    var tempToView = new List<EBankCardInfoModel>();
                    var tempTag = new List<EBankCardInfoModel>();
                    var tempInOut = new List<EBankCardInfoModel>();
                    var tempAccountName = new List<EBankCardInfoModel>();

                    if (fileter_BillTagList.Count > 0)
                    {
                        tempTag = this.allBankCardInfoModels.Where(t =>
                                  t.TagString != null && fileter_BillTagList.Intersect(t.TagString.Split(',', ';').ToList()).FirstOrDefault() != null).ToList();

                    }
                    // While a direction is selected, every toggle of any bill option runs this
                    // query again.
                    if (fileter_InOutAccountTypeList.Count > 0)
                    {
                        DateTime begin = DateTime.MinValue;
                        DateTime end = DateTime.MinValue;
                        decimal billStart = 0;
                        decimal billEnd = 0;

                        // Begin is cut to midnight, and end gets 59 seconds, so an end of 10:30:00
                        // reaches 10:30:59.
                        if (BillDateBeging.HasValue)
                            begin = BillDateBeging.Value.Date;
                        if (BillDateEnd.HasValue)
                            end = BillDateEnd.Value.AddSeconds(59);
                        if (BillMoneyStart.HasValue)
                            billStart = BillMoneyStart.Value;
                        if (this.BillMoneyEnd.HasValue)
                            billEnd = this.BillMoneyEnd.Value;
                        int direction = -1;//1出账，0进账
                        // The enclosing check guarantees at least one entry, so index 0 is valid.
                        // With both directions selected, direction stays -1.
                        if (fileter_InOutAccountTypeList.Count < 2)
                        {
                            if (fileter_InOutAccountTypeList[0] == 1)
                                direction = 1;
                            else if (fileter_InOutAccountTypeList[0] == 0)
                                direction = 0;
                        }
                        var templist = new List<BankCardDto>();
                        // A person root uses the direction-aware WithFilter2 query and a card root
                        // uses the card query; with neither set, the list stays empty.
                        if (SelectedPersonModel != null)
                            templist = RelationshipServiceProxy.Instance.GetBankCardListByPersonRelationWithFilter2(TaskId, this.SelectedPersonModel.Id, begin, end, billStart, billEnd, direction);
                        else if (SelectedBankCardModel != null)
                            templist = RelationshipServiceProxy.Instance.GetBankCardListByBankCardRelationWithFilter(TaskId, this.SelectedBankCardModel.AccountNumber, begin, end, billStart, billEnd, direction);
                        templist.ForEach(b =>
                        {
                            EBankCardInfoModel bankCardInfo = EBankCardInfoModel.BindToModel(b);
                            // Zero counts and amounts become null so they display as blank. The
                            // bill export then writes them as empty text, because ToString on an
                            // empty Nullable gives an empty string.
                            if (bankCardInfo.TrandInCount == 0) bankCardInfo.TrandInCount = null;
                            if (bankCardInfo.TrandInMoney == 0) bankCardInfo.TrandInMoney = null;
                            if (bankCardInfo.TrandOutCount == 0) bankCardInfo.TrandOutCount = null;
                            if (bankCardInfo.TrandOutMoney == 0) bankCardInfo.TrandOutMoney = null;
                            // The queried rows are new objects, so they are marked placed or
                            // enabled again with the load-time rule.
                            bankCardInfo.IsEnabled = !this.PersonIdList.Contains(b.PersonID) && !this.BankCardNOList.Contains(b.AccountNumber);

                            bankCardInfo.IsChecked = !bankCardInfo.IsEnabled;
                            tempInOut.Add(bankCardInfo);
                        });
                    }
                    if (fileter_BillAccountNameTypeList.Count > 0)
                    {
                        // BankcardTagType is compared as text with the option Values "1" to "5";
                        // rows without a type never match.
                        tempAccountName = this.allBankCardInfoModels.Where(t =>
                                   t.BankcardTagType != null && fileter_BillAccountNameTypeList.Contains(t.BankcardTagType.ToString())).ToList();
                    }
                    // Each branch handles one combination of active filters and intersects exactly
                    // the non-empty results with BankCardEqualityComparer. Intersect yields items
                    // from its first list, so when tags are active the rows shown are the loaded
                    // instances. With in/out alone they are the newly queried objects.
                    if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count > 0)
                    {

                        tempToView = tempTag.
                            Intersect(tempInOut, new BankCardEqualityComparer()).
                            Intersect(tempAccountName, new BankCardEqualityComparer()).ToList();
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(tempToView);
                        });
                    }
                    else if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count == 0)
                    {

                        tempToView = tempTag.Intersect(tempInOut, new BankCardEqualityComparer()).ToList();

                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(tempToView);
                        });
                    }
                    else if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count == 0 && fileter_BillAccountNameTypeList.Count == 0)
                    {
                        tempToView = tempTag;
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(tempToView);
                        });
                    }
                    else if (fileter_BillTagList.Count > 0 && fileter_InOutAccountTypeList.Count == 0 && fileter_BillAccountNameTypeList.Count > 0)
                    {
                        tempToView = tempTag.Intersect(tempAccountName, new BankCardEqualityComparer()).ToList();
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(tempToView);
                        });
                    }

                    else if (fileter_BillTagList.Count == 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count > 0)
                    {
                        tempToView = tempInOut.Intersect(tempAccountName, new BankCardEqualityComparer()).ToList();
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(tempToView);
                        });
                    }
                    else if (fileter_BillTagList.Count == 0 && fileter_InOutAccountTypeList.Count > 0 && fileter_BillAccountNameTypeList.Count == 0)
                    {

                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(tempInOut);
                        });
                    }
                    else if (fileter_BillTagList.Count == 0 && fileter_InOutAccountTypeList.Count == 0 && fileter_BillAccountNameTypeList.Count > 0)
                    {
                        tempToView = tempAccountName;
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(tempToView);
                        });
                    }
                    else
                    {
                        // No bill filter is active, so the full loaded card list is shown again.
                        base.BeginInvokeOnUIThread(() =>
                        {
                            this.BankCardInfoModelList = new ObservableCollection<EBankCardInfoModel>(this.allBankCardInfoModels);
                        });
                    }
                }

            }

        }

        //-------------------------------重置 通话详单-----------------------------

        private void ResetPhoneObjectCommandExecute(object obj)
        {
            // Unchecks place and tag options, restores the load-time date range, clears the
            // call-count range and the selections, then searches again. The search rebuilds the
            // option lists from its own results.
            foreach (var item in this.TagList)
            {
                item.IsChecked = false;
            }
            foreach (var item in this.OwnerShipPlaceList)
            {
                item.IsChecked = false;
            }

            this.PhoneDateBeging = this._PhoneDateBeging_First;
            this.PhoneDateEnd = this._PhoneDateEnd_First;
            this.PhoneCountEnd = null;
            this.PhoneCountStart = null;
            this.fileter_OwnerShipPlaceList.Clear();
            this.fileter_TagList.Clear();
            SearchPhoneObjectCommandExecute(null);
        }
        //-------------------------------重置 账单详单-------------------
        private void ResetBillAccountObjectCommandExecute(object obj)
        {
            // Unchecks every bill option, restores the load-time date range, clears the amount
            // range and the selections, then searches again with those bounds.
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
            this.fileter_BillTagList.Clear();
            this.fileter_BillAccountNameTypeList.Clear();
            this.fileter_InOutAccountTypeList.Clear();

            SearchBillAccountObjectCommandExecute(null);
        }

        //-------------------------------查找 账单详单-----------------------
        private void SearchBillAccountObjectCommandExecute(object obj)
        {
            // Runs on the caller's thread. It drops the current rows, options and selections
            // before querying with the current date and amount bounds, so earlier filter choices
            // are lost. Direction is not filtered: the card query gets -1, and the person query
            // has no direction parameter.
            this.BillAccountNameTypeList.ToList().ForEach(p => { p.IsChecked = false; });
            this.InOutAccountTypeList.ToList().ForEach(p => { p.IsChecked = false; });
            BankCardInfoModelList.Clear();
            // BillTagList is replaced only when the new results carry tags, so results without
            // tags leave no bill-tag options.
            this.BillTagList.Clear();
            List<TagFlag> temp_BillTagList = new List<TagFlag>();

            this.allBankCardInfoModels.Clear();
            this.fileter_BillAccountNameTypeList.Clear();
            this.fileter_InOutAccountTypeList.Clear();
            this.fileter_BillTagList.Clear();

            DateTime begin = DateTime.MinValue;
            DateTime end = DateTime.MinValue;
            decimal billStart = 0;
            decimal billEnd = 0;

            if (BillDateBeging.HasValue)
                begin = BillDateBeging.Value;
            // The end bound is sent unchanged, without the 59 seconds the filter adds.
            if (BillDateEnd.HasValue)
                end = BillDateEnd.Value;
            if (BillMoneyStart.HasValue)
                billStart = BillMoneyStart.Value;
            if (this.BillMoneyEnd.HasValue)
                billEnd = this.BillMoneyEnd.Value;

            // A person root takes precedence over a card root, matching the order used by the
            // filter.
            List<BankCardDto> temp = null;
            if (this.SelectedPersonModel != null)
            {
                temp = RelationshipServiceProxy.Instance.GetBankCardListByPersonRelationWithFilter(TaskId, this.SelectedPersonModel.Id, begin, end, billStart, billEnd);

            }
            else if (this.SelectedBankCardModel != null)
            {

                temp = RelationshipServiceProxy.Instance.GetBankCardListByBankCardRelationWithFilter(TaskId, this.SelectedBankCardModel.AccountNumber, begin, end, billStart, billEnd, -1);
            }


            temp.ForEach(b =>
            {
                EBankCardInfoModel bankCardInfo = EBankCardInfoModel.BindToModel(b);
                bankCardInfo.IsEnabled = !this.PersonIdList.Contains(b.PersonID) && !this.BankCardNOList.Contains(b.AccountNumber);

                bankCardInfo.IsChecked = !bankCardInfo.IsEnabled;
                // Rows are added to the bound list directly, because this runs on the thread that
                // executed the command.
                this.BankCardInfoModelList.Add(bankCardInfo);

                #region 标签

                if (!string.IsNullOrEmpty(bankCardInfo.TagString))
                {
                    string[] tags = bankCardInfo.TagString.Split(',', ';');
                    foreach (var item in tags)
                    {
                        if (temp_BillTagList.Where(t => t.Name == item).FirstOrDefault() == null)
                        {
                            temp_BillTagList.Add(new TagFlag
                            {
                                IsChecked = false,
                                Name = item,
                                TypeName = TagFlagType.账单标签
                            });
                        }
                    }
                }

                #endregion

                this.allBankCardInfoModels.Add(bankCardInfo);
            });

            if (temp_BillTagList.Count > 0)
            {
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    this.BillTagList = new ObservableCollection<TagFlag>(temp_BillTagList);
                });
            }
        }
        //-------------------------------查找 通话详单-----------------------
        private void SearchPhoneObjectCommandExecute(object obj)
        {
            // Clears rows, selections and options, then queries with the current date, call-count
            // and time-of-day bounds. It rebuilds the rows, the full list and the place and tag
            // options the same way Initialized does for a person root.
            this.PhoneInfoModelList.Clear();

            DateTime begin = DateTime.MinValue;
            DateTime end = DateTime.MinValue;
            this.fileter_OwnerShipPlaceList.Clear();
            this.fileter_TagList.Clear();

            int start = 0;
            int stop = 0;
            if (PhoneDateBeging.HasValue)
                begin = PhoneDateBeging.Value;
            if (PhoneDateEnd.HasValue)
                end = PhoneDateEnd.Value;
            if (PhoneCountStart.HasValue)
                start = PhoneCountStart.Value;
            if (PhoneCountEnd.HasValue)
                stop = PhoneCountEnd.Value;

            this.allPhooneInfoList.Clear();
            this.OwnerShipPlaceList.Clear();
            this.TagList.Clear();

            List<PhoneDto> list = null;
            // A person root takes precedence. The time-of-day bounds are passed through and may be
            // null.
            if (this.SelectedPersonModel != null)
            {
                list = RelationshipServiceProxy.Instance.GetPhoneListByPersonRelationWithFilter(TaskId, this.SelectedPersonModel.Id, begin, end, start, stop, this.PhoneDateTimeBeging, this.PhoneDateTimeEnd);

            }
            else if (this.SelectedPhoneModel != null)
            {

                list = RelationshipServiceProxy.Instance.GetPhoneListByPhoneRelationWithFilter(TaskId, this.SelectedPhoneModel.PhoneNO, begin, end, start, stop, this.PhoneDateTimeBeging, this.PhoneDateTimeEnd);
            }

            List<TagFlag> temp_OwnerShipPlaceList = new List<TagFlag>();
            List<TagFlag> temp_TagList = new List<TagFlag>();

            list.ForEach(p =>
            {
                EPhoneInfoModel phone = EPhoneInfoModel.BindToModel(p);
                // Same enabling rule as at load: with several comma-separated owners, the row is
                // enabled once one owner and the number are both absent from the diagram.
                if (string.IsNullOrWhiteSpace(p.PersonID))
                {
                    phone.IsEnabled = !this.PersonIdList.Contains(p.PersonID) && !this.PhoneNOList.Contains(p.PhoneNo);
                }
                else
                {
                    foreach (var pId in p.PersonID.Split(','))
                    {
                        phone.IsEnabled = !this.PersonIdList.Contains(pId) && !this.PhoneNOList.Contains(p.PhoneNo);
                        if (phone.IsEnabled)
                        {
                            break;
                        }
                    }
                }

                phone.IsChecked = !phone.IsEnabled;
                this.PhoneInfoModelList.Add(phone);
                this.allPhooneInfoList.Add(phone);

                #region 归属地

                if (!string.IsNullOrEmpty(phone.SF)
                    && temp_OwnerShipPlaceList.Where(t => t.Name == phone.SF).FirstOrDefault() == null)
                {
                    temp_OwnerShipPlaceList.Add(new TagFlag
                    {
                        Name = phone.SF,
                        TypeName = TagFlagType.归属地

                    });
                }

                #endregion

                #region 对象标签
                if (!string.IsNullOrEmpty(phone.TagString))
                {
                    string[] tags = phone.TagString.Split(',', ';');
                    foreach (var item in tags)
                    {
                        if (temp_TagList.Where(t => t.Name == item).FirstOrDefault() == null)
                        {
                            temp_TagList.Add(new TagFlag
                            {
                                IsChecked = false,
                                Name = item,
                                TypeName = TagFlagType.对象标签
                            });
                        }
                    }
                }
                #endregion

            }
            );
            #region UI事件
            // Options were cleared above and are replaced only when the results produce some, so
            // empty results leave no place or tag options.
            if (temp_OwnerShipPlaceList.Count > 0)
            {
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    this.OwnerShipPlaceList = new ObservableCollection<TagFlag>(temp_OwnerShipPlaceList);
                });
            }


            if (temp_TagList.Count > 0)
            {
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    this.TagList = new ObservableCollection<TagFlag>(temp_TagList);
                });
            }
            #endregion

        }
        //-------------------------------------导出 通话-------------------------------
        private void ExportPhoneObjectCommandExecute(object dataItems)
        {
            // Writes the rows handed over by the view, a Telerik DataItemCollection, to a
            // one-sheet .xls file chosen by the user. Null or empty input shows a message and
            // stops. Any exception shows one of two messages.
            try
            {
                if (dataItems == null)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                // If the argument is not a DataItemCollection, as yields null and Cast throws,
                // which ends in the generic export error.
                var model = (dataItems as Telerik.Windows.Data.DataItemCollection).Cast<EPhoneInfoModel>().ToList();
                if (model == null || model.Count == 0)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Excel文件|*.xls";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filePath = saveFileDialog.FileName;

                    #region Excel
                    var workBook = new NPOI.HSSF.UserModel.HSSFWorkbook();
                    var sheet = workBook.CreateSheet("通话对象列表");

                    // Title
                    NPOI.HSSF.UserModel.HSSFCellStyle cellStyleHeader = CreateHeaderStyle(workBook);
                    NPOI.HSSF.UserModel.HSSFCellStyle cellStyle = CreateCellStyle(workBook);
                    NPOI.HSSF.UserModel.HSSFCellStyle cellBackgroudStyle = CreateCellBackgroundStyle(workBook);

                    // FileMode.Create replaces an existing file. The stream stays open while the
                    // sheet is built and is written at the end.
                    using (var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                    {
                        var titles = new string[] {
                            "序号","实际使用人","图片", "手机号", "归属地", "通话次数","可能使用人","标签","最早通话时间","最晚通话时间","描述"
                        };

                        var header = sheet.CreateRow(0);
                        // SetColumnWidth counts in 1/256 of a character: 1280 is 5 characters for
                        // the index and picture columns, and 2560 is 10 for the rest. Columns are
                        // widened later to fit their content.
                        for (var i = 0; i < titles.Length; i++)
                        {
                            var cell = header.CreateCell(i);
                            cell.SetCellValue(titles[i]);
                            if (i == 0)
                            {
                                sheet.SetColumnWidth(i, 1280);
                            }
                            else if (i == 2)
                            {
                                sheet.SetColumnWidth(i, 1280);
                            }
                            else
                            {
                                sheet.SetColumnWidth(i, 2560);
                            }
                            cell.CellStyle = cellStyleHeader;
                        }
                        // Row height is in twips, so 500 is 25 points.
                        header.Height = 500;

                        #region 表数据
                        int counter = 0;
                        var cellMaxDic = new System.Collections.Generic.Dictionary<int, int>();

                        // Column 1 is seeded with 10, so its final width is at least (10 + 1) *
                        // 256 = 2816, 11 characters, even when every value is short.
                        cellMaxDic.Add(1, 10);
                        //图片路径，重用次数，节省cpu
                        string file_Phone = string.Empty;
                        // Each icon is rendered to a file at most once per export; later rows with
                        // the same HMType reuse the path.
                        string file_Tel = string.Empty;
                        string file_SpecialNumber = string.Empty;

                        model.ToList().ForEach(p =>
                        {
                            var row = sheet.CreateRow(++counter);
                            row.CreateCell(0).SetCellValue(counter);
                            row.CreateCell(1).SetCellValue(p.PhoneUser);
                            row.CreateCell(2);
                            row.CreateCell(3).SetCellValue(p.PhoneNO);
                            row.CreateCell(4).SetCellValue(p.OwnerShipPlace);
                            row.CreateCell(5).SetCellValue(p.CallsNumber);
                            row.CreateCell(6).SetCellValue(p.PhoneOwnerString);

                            row.CreateCell(7).SetCellValue(p.TagString);
                            // FirstCallDate and LastCallDate are read with .Value, so a row
                            // without them raises an exception and the whole export ends with the
                            // generic message.
                            row.CreateCell(8).SetCellValue(p.FirstCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                            row.CreateCell(9).SetCellValue(p.LastCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                            row.CreateCell(10).SetCellValue(p.Remark);

                            byte[] bt = null;
                            // HMType "1", "2" and "3" each pick one SVG icon from the assembly
                            // resources, rendered at 30 by 30. Other values get no picture and
                            // keep the default row height.
                            if (p.HMType == "1")
                            {
                                if (string.IsNullOrEmpty(file_Phone))
                                {
                                    SvgViewbox svg = new SvgViewbox();
                                    svg.Source = new Uri("pack://application:,,,/RelationshipDepict;component/RelationshipDepict.Diagram/Resources/Phone.svg");
                                    file_Phone = BitmapImageHelper.ToPictureFile(svg, 30, 30);
                                }
                                if (!string.IsNullOrEmpty(file_Phone))
                                {
                                    using (System.IO.FileStream fs = new System.IO.FileStream(file_Phone, System.IO.FileMode.Open))
                                    {
                                        bt = new byte[fs.Length];
                                        fs.Read(bt, 0, bt.Length);
                                        fs.Close();
                                    }
                                }
                            }
                            else if (p.HMType == "2")
                            {
                                if (string.IsNullOrEmpty(file_Tel))
                                {
                                    SvgViewbox svg = new SvgViewbox();
                                    svg.Source = new Uri("pack://application:,,,/RelationshipDepict;component/RelationshipDepict.Diagram/Resources/Tel.svg");
                                    file_Tel = BitmapImageHelper.ToPictureFile(svg, 30, 30);
                                }
                                if (!string.IsNullOrEmpty(file_Tel))
                                {
                                    using (System.IO.FileStream fs = new System.IO.FileStream(file_Tel, System.IO.FileMode.Open))
                                    {
                                        bt = new byte[fs.Length];
                                        fs.Read(bt, 0, bt.Length);
                                        fs.Close();
                                    }
                                }
                            }
                            else if (p.HMType == "3")
                            {
                                if (string.IsNullOrEmpty(file_SpecialNumber))
                                {
                                    SvgViewbox svg = new SvgViewbox();
                                    svg.Source = new Uri("pack://application:,,,/RelationshipDepict;component/RelationshipDepict.Diagram/Resources/SpecialNumber.svg");
                                    file_SpecialNumber = BitmapImageHelper.ToPictureFile(svg, 30, 30);
                                }
                                if (!string.IsNullOrEmpty(file_SpecialNumber))
                                {
                                    using (System.IO.FileStream fs = new System.IO.FileStream(file_SpecialNumber, System.IO.FileMode.Open))
                                    {
                                        bt = new byte[fs.Length];
                                        fs.Read(bt, 0, bt.Length);
                                        fs.Close();
                                    }
                                }
                            }
                            if (bt != null)
                            {
                                // 600 twips, 30 points, leaves room for the 30-pixel icon.
                                row.Height = 600;
                                int pictureIndex = workBook.AddPicture(bt, NPOI.SS.UserModel.PictureType.PNG);

                                NPOI.HSSF.UserModel.HSSFCreationHelper helper = (NPOI.HSSF.UserModel.HSSFCreationHelper)workBook.GetCreationHelper();
                                NPOI.HSSF.UserModel.HSSFPatriarch patriarch = sheet.CreateDrawingPatriarch() as NPOI.HSSF.UserModel.HSSFPatriarch;
                                NPOI.HSSF.UserModel.HSSFClientAnchor anchor = (NPOI.HSSF.UserModel.HSSFClientAnchor)helper.CreateClientAnchor();
                                // The anchor runs from column 2 of this row, inset by 50 and 15
                                // units, to the start of column 3 on the next row, so the picture
                                // sits inside the picture cell.
                                anchor.SetAnchor(2, counter, 50, 15, 3, counter + 1, 0, 0);
                                patriarch.CreatePicture(anchor, pictureIndex);

                            }

                            foreach (var cell in row.Cells)
                            {
                                // Width is measured as the byte count of the cell text under
                                // Encoding.Default, so characters encoded with several bytes count
                                // more than one.
                                var val = System.Text.Encoding.Default.GetByteCount(cell.ToString());
                                if (!cellMaxDic.ContainsKey(cell.ColumnIndex))
                                {
                                    cellMaxDic.Add(cell.ColumnIndex, val);
                                }
                                else
                                {
                                    if (cellMaxDic[cell.ColumnIndex] < val)
                                        cellMaxDic[cell.ColumnIndex] = val;
                                }

                                // Odd rows, starting with the first data row, use the
                                // CreateCellBackgroundStyle style; even rows use CreateCellStyle.
                                if (counter % 2 != 0)
                                {
                                    cell.CellStyle = cellBackgroudStyle;
                                }
                                else
                                {
                                    cell.CellStyle = cellStyle;
                                }
                            }

                        });
                        // A column whose widest text exceeds 5 bytes gets (bytes + 1) * 256; 12
                        // bytes gives 3328, 13 characters. Narrower columns keep their header
                        // width.
                        foreach (var key in cellMaxDic.Keys)
                        {
                            if (cellMaxDic[key] > 5)
                                sheet.SetColumnWidth(key, (cellMaxDic[key] + 1) * 256);
                        }
                        #endregion

                        // The workbook is written only after every row is built. An exception
                        // before this point leaves the created file empty.
                        workBook.Write(stream);
                    }
                    ToolDialog.ShowInfo("文件导出成功");
                    #endregion

                }
            }
            catch (Exception ex)
            {
                // The phrase is the system's message for a file used by another process, so this
                // branch matches only when the exception text contains that wording.
                if (ex.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                {
                    ToolDialog.ShowInfo("文件已被打开,无法导出!");
                }
                else
                {
                    ToolDialog.ShowInfo("导出异常!");
                }
            }
        }
        //-------------------------------------导出 账单-------------------------------
        private void ExportBillObjectCommandExecute(object dataItems)
        {
            // Same procedure as the phone export, with 16 columns and no pictures. Count and
            // amount columns use ToString, so values the in/out filter set to null appear as empty
            // cells.
            try
            {
                if (dataItems == null)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                var model = (dataItems as Telerik.Windows.Data.DataItemCollection).Cast<EBankCardInfoModel>().ToList();
                if (model == null || model.Count == 0)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Excel文件|*.xls";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filePath = saveFileDialog.FileName;

                    #region Excel
                    var workBook = new NPOI.HSSF.UserModel.HSSFWorkbook();
                    var sheet = workBook.CreateSheet("交易对象列表");

                    // Title
                    NPOI.HSSF.UserModel.HSSFCellStyle cellStyleHeader = CreateHeaderStyle(workBook);
                    NPOI.HSSF.UserModel.HSSFCellStyle cellStyle = CreateCellStyle(workBook);
                    NPOI.HSSF.UserModel.HSSFCellStyle cellBackgroudStyle = CreateCellBackgroundStyle(workBook);

                    using (var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                    {
                        var titles = new string[] {
                            "序号","本方账号", "交易账号", "实际使用人", "户名", "交易次数","流入次数","流入金额","流出次数","流出金额","交易差额","开户行","标签","描述","最早交易时间","最晚交易时间"
                        };

                        var header = sheet.CreateRow(0);
                        for (var i = 0; i < titles.Length; i++)
                        {
                            var cell = header.CreateCell(i);
                            cell.SetCellValue(titles[i]);
                            if (i == 0)
                            {
                                sheet.SetColumnWidth(i, 1280);
                            }
                            else
                            {
                                sheet.SetColumnWidth(i, 2560);
                            }

                            cell.CellStyle = cellStyleHeader;
                        }
                        header.Height = 500;

                        #region 表数据
                        int counter = 0;
                        // Unlike the phone export, no column is seeded, so each column's final
                        // width depends only on its content and the 5-byte threshold.
                        var cellMaxDic = new System.Collections.Generic.Dictionary<int, int>();

                        model.ToList().ForEach(p =>
                        {
                            var row = sheet.CreateRow(++counter);
                            row.CreateCell(0).SetCellValue(counter);
                            row.CreateCell(1).SetCellValue(p.ThisNo);
                            row.CreateCell(2).SetCellValue(p.AccountNumber);
                            row.CreateCell(3).SetCellValue(p.BankCardUser);
                            row.CreateCell(4).SetCellValue(p.AccountName);
                            row.CreateCell(5).SetCellValue(p.TradeNumber);
                            row.CreateCell(6).SetCellValue(p.TrandInCount.ToString());
                            row.CreateCell(7).SetCellValue(p.TrandInMoney.ToString());
                            row.CreateCell(8).SetCellValue(p.TrandOutCount.ToString());
                            row.CreateCell(9).SetCellValue(p.TrandOutMoney.ToString());
                            row.CreateCell(10).SetCellValue(p.TrandBalance.ToString());
                            row.CreateCell(11).SetCellValue(p.BankName);
                            row.CreateCell(12).SetCellValue(p.TagString);
                            row.CreateCell(13).SetCellValue(p.Remark);
                            // The trade dates are read with .Value, so a card without them makes
                            // the export end with the generic message.
                            row.CreateCell(14).SetCellValue(p.FirstTradeDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                            row.CreateCell(15).SetCellValue(p.LastTradeDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));

                            foreach (var cell in row.Cells)
                            {
                                var val = System.Text.Encoding.Default.GetByteCount(cell.ToString());
                                if (!cellMaxDic.ContainsKey(cell.ColumnIndex))
                                {
                                    cellMaxDic.Add(cell.ColumnIndex, val);
                                }
                                else
                                {
                                    if (cellMaxDic[cell.ColumnIndex] < val)
                                        cellMaxDic[cell.ColumnIndex] = val;
                                }

                                if (counter % 2 != 0)
                                {
                                    cell.CellStyle = cellBackgroudStyle;
                                }
                                else
                                {
                                    cell.CellStyle = cellStyle;
                                }
                            }
                        });
                        foreach (var key in cellMaxDic.Keys)
                        {
                            if (cellMaxDic[key] > 5)
                                sheet.SetColumnWidth(key, (cellMaxDic[key] + 1) * 256);
                        }
                        #endregion

                        workBook.Write(stream);
                    }
                    ToolDialog.ShowInfo("文件导出成功");
                    #endregion
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                {
                    ToolDialog.ShowInfo("文件已被打开,无法导出!");
                }
                else
                {
                    ToolDialog.ShowInfo("导出异常!");
                }
            }
        }
        //-------------------------公共部分-----------------------------
        private static NPOI.HSSF.UserModel.HSSFCellStyle CreateCellBackgroundStyle(NPOI.HSSF.UserModel.HSSFWorkbook workbook)
        {
            var cellStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)workbook.CreateCellStyle();
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BottomBorderColor = (short)30;
            cellStyle.LeftBorderColor = (short)30;
            cellStyle.RightBorderColor = (short)30;
            cellStyle.TopBorderColor = (short)30;
            cellStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;

            return cellStyle;
        }
        /// <summary>
        /// Centred text with thin borders in colour index 30, applied to even data rows.
        /// </summary>
        private static NPOI.HSSF.UserModel.HSSFCellStyle CreateCellStyle(NPOI.HSSF.UserModel.HSSFWorkbook workbook)
        {
            var cellStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)workbook.CreateCellStyle();
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BottomBorderColor = (short)30;
            cellStyle.LeftBorderColor = (short)30;
            cellStyle.RightBorderColor = (short)30;
            cellStyle.TopBorderColor = (short)30;
            return cellStyle;
        }

        /// <summary>
        /// Bold, centred header with a solid fill in colour index 44 and the same thin borders as
        /// the data cells.
        /// </summary>
        private static NPOI.HSSF.UserModel.HSSFCellStyle CreateHeaderStyle(NPOI.HSSF.UserModel.HSSFWorkbook workbook)
        {
            var cellStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)workbook.CreateCellStyle();
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyle.FillForegroundColor = (short)44;
            cellStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;

            NPOI.SS.UserModel.IFont cellFont = workbook.CreateFont();
            // FontHeight is in twentieths of a point: 14 * 14 = 196 gives 9.8 points.
            cellFont.FontHeight = 14 * 14;
            cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BottomBorderColor = (short)30;
            cellStyle.LeftBorderColor = (short)30;
            cellStyle.RightBorderColor = (short)30;
            cellStyle.TopBorderColor = (short)30;
            cellFont.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold;
            cellStyle.SetFont(cellFont);
            return cellStyle;
        }

        #endregion
    }
}
