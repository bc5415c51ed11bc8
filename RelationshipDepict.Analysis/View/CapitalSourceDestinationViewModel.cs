/*
 * Shows where money flowing into and out of a chosen set of accounts comes from and goes to, split
 * by counterparty category. InitData asks the relationship service for per-counterparty statistics
 * and merges rows that share an account number and direction. It then fills paired inbound and
 * outbound collections, totals and header strings for the view, and starts background lookups that
 * attach tags. The tag commands narrow those lists through the tag service using the Ids and
 * Ids_Out gathered during loading, and restore the full lists when no tag is selected. Other
 * commands open the account picker or a transaction-detail window, publish accounts to the
 * diagram, or export grid rows to an .xls workbook on a worker task.
 */
#region

using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls.Tag;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using SharpVectors.Converters;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Data;
using Miverio.IA.Client.Controls.Attachment;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;
using RelationshipDepict.Diagram;

#endregion

namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrl(typeof(CapitalSourceDestinationView), "CapitalSourceDestinationViewModel")]
    public class CapitalSourceDestinationViewModel : RsWindowBase
    {
        /// <summary>
        /// Query criteria. The two time values and the two money values are sent to the service in
        /// InitData and forwarded to the detail window. The frequency pair is only stored and
        /// raised through its properties. A null value means the bound is not set.
        /// </summary>
        private DateTime? _beginTime;
        private DateTime? _endTime;
        /// <summary>
        /// Frequency bounds bound to the view; no method shown in this class reads them when
        /// building a query or a detail URI.
        /// </summary>
        private int? _beginDealFrequency;
        private int? _endDealFrequency;
        /// <summary>
        /// Money bounds copied into MoneyStart and MoneyEnd of the search DTO. The detail commands
        /// also forward them, where an unset bound becomes 0m.
        /// </summary>
        private decimal? _beginDealMoney;
        private decimal? _endDealMoney;

        /// <summary>
        /// Holds the merged rows, one per account number and direction, after InitData has run. The
        /// tag filter commands start from this list, so it must be filled before any filter is
        /// applied; until then it is empty and filters show nothing.
        /// </summary>
        private List<BankCardStaticModel> RivalCardNumberStatics = new List<BankCardStaticModel>();
        /// <summary>
        /// InitData assigns this the same list instance as RivalCardNumberStatics, so both names
        /// point at one list of merged rows. The "All" groups and their tag filtering read from it.
        /// </summary>
        private List<BankCardStaticModel> AccountNumberCardNumberStatics = new List<BankCardStaticModel>();

        //个人账户
        private bool _In_PersonTypeShow;
        /// <summary>
        /// Sum of TrandInCount over the matching rows, not the number of rows. For example, two
        /// personal accounts with 3 and 2 inbound trades give 5.
        /// </summary>
        private int _In_PersonType_TotalCount;
        /// <summary>
        /// Sum of TrandInMoney over the same rows. ConvertToMoneyShow formats it into the header
        /// text.
        /// </summary>
        private decimal _In_PersonType_TotalMoney;
        /// <summary>
        /// Text of the group header, composed from the count and the formatted money once both
        /// totals are set.
        /// </summary>
        private string _In_PersonType_HeaderShow;
        /// <summary>
        /// Rows for this group, sorted by descending inbound money. The init methods replace the
        /// whole collection instead of editing it, so the view sees one change notification per
        /// refresh.
        /// </summary>
        private ObservableCollection<BankCardStaticModel> _In_PersonTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //个人账户
        private bool _Out_PersonTypeShow;
        /// <summary>
        /// Outbound counterpart of the personal-account count: the sum of TrandOutCount for rows
        /// tagged with the personal category that have outbound trades.
        /// </summary>
        private int _Out_PersonType_TotalCount;
        private decimal _Out_PersonType_TotalMoney;
        private string _Out_PersonType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _Out_PersonTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //公司账户
        private bool _In_CompanyTypeShow;
        /// <summary>
        /// Inbound company-account totals. They are computed with the same rules as the personal
        /// group but filtered on the company category string.
        /// </summary>
        private int _In_CompanyType_TotalCount;
        private decimal _In_CompanyType_TotalMoney;
        private string _In_CompanyType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _In_CompanyTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //公司账户
        private bool _Out_CompanyTypeShow;
        private int _Out_CompanyType_TotalCount;
        private decimal _Out_CompanyType_TotalMoney;
        private string _Out_CompanyType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _Out_CompanyTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //第三方账户
        private bool _In_ThirdTypeShow;
        /// <summary>
        /// Inbound third-party payment totals. The rows are filtered on the exact literal "第三方支付",
        /// so a row whose BankcardTagType differs even slightly appears only in the "All" group.
        /// </summary>
        private int _In_ThirdType_TotalCount;
        private decimal _In_ThirdType_TotalMoney;
        private string _In_ThirdType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _In_ThirdTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //第三方账户
        private bool _Out_ThirdTypeShow;
        private int _Out_ThirdType_TotalCount;
        private decimal _Out_ThirdType_TotalMoney;
        private string _Out_ThirdType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _Out_ThirdTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //其他账户
        private bool _In_OtherTypeShow;
        /// <summary>
        /// Inbound totals for rows whose BankcardTagType equals "其他". Rows with any other unlisted
        /// type value fall into no category group at all.
        /// </summary>
        private int _In_OtherType_TotalCount;
        private decimal _In_OtherType_TotalMoney;
        private string _In_OtherType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _In_OtherTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //其他账户
        private bool _Out_OtherTypeShow;
        private int _Out_OtherType_TotalCount;
        private decimal _Out_OtherType_TotalMoney;
        private string _Out_OtherType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _Out_OtherTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //取现账户
        private bool _In_CashTypeShow;
        /// <summary>
        /// Inbound cash-withdrawal totals, filtered on the literal "取现".
        /// </summary>
        private int _In_CashType_TotalCount;
        private decimal _In_CashType_TotalMoney;
        private string _In_CashType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _In_CashTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //取现账户
        private bool _Out_CashTypeShow;
        private int _Out_CashType_TotalCount;
        private decimal _Out_CashType_TotalMoney;
        private string _Out_CashType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _Out_CashTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //调单账户
        private bool _In_AllTypeShow;
        /// <summary>
        /// Totals for the group with no category filter. It covers every merged row with inbound
        /// trades, so its count is at least the sum of the five category counts.
        /// </summary>
        private int _In_AllType_TotalCount;
        private decimal _In_AllType_TotalMoney;
        private string _In_AllType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _In_AllTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        //调单账户
        private bool _Out_AllTypeShow;
        /// <summary>
        /// Outbound group with no category filter. It is built from AccountNumberCardNumberStatics
        /// by InitGridDataSrouce_All_Out.
        /// </summary>
        private int _Out_AllType_TotalCount;
        private decimal _Out_AllType_TotalMoney;
        private string _Out_AllType_HeaderShow;
        private ObservableCollection<BankCardStaticModel> _Out_AllTypeStaticList = new ObservableCollection<BankCardStaticModel>();

        /// <summary>
        /// Sets the window size and wires each command to its handler. It then subscribes both
        /// tag-refresh handlers and registers this instance with the navigation service. No data is
        /// loaded here; InitData runs only after a source is picked or a search is issued.
        /// </summary>
        public CapitalSourceDestinationViewModel()
        {
            CanMaxBox = true;
            Width = 1040;
            Height = 600;
            CanMaxBox = true;

            //来源选取
            OpenSourceCommand = new DelegateCommand(OpenSourceCommandExecute);
            //查询
            SearchCommand = new DelegateCommand(SearchCommandExecute);
            //数据上图
            DataToMapCommand = new DelegateCommand(DataToMapCommandExecute);
            //Excel导出
            ExportDataCommand = new DelegateCommand(ExportRivalDataCommandExecuted);
            //传入标签
            TagFlagTypeSelectedCommand = new DelegateCommand(TagFlagSelectedCommandExecute);
            //传出标签
            OutTagFlagTypeSelectedCommand = new DelegateCommand(OutTagFlagSelectedCommandExecute);
            //交易细节
            ShowBankCardDetailsDirectionInCommand = new DelegateCommand(ShowBankCardDetailsDirectionInCommandExecute);
            //交易细节
            ShowBankCardDetailsDirectionOutCommand = new DelegateCommand(ShowBankCardDetailsDirectionOutCommandExecute);
            //交易细节
            ShowOtherBankCardDetailsDirectionInCommand = new DelegateCommand(ShowOtherBankCardDetailsDirectionInCommandExecute);
            //交易细节
            ShowOtherBankCardDetailsDirectionOutCommand = new DelegateCommand(ShowOtherBankCardDetailsDirectionOutCommandExecute);

            // Both handlers listen on the same token, so one tag-filter change event refreshes
            // both the inbound and the outbound tag lists. Dispose removes exactly these two
            // handlers, so any handler added here needs a matching UnSubscribe there.
            MessageEventBus.Instance.Subscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter);
            MessageEventBus.Instance.Subscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter_Out);

            NavigationService.SetModel(this);
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? BeginTime
        {
            get { return _beginTime; }
            set
            {
                // Every setter in this class stores the value and raises the notification without
                // checking for equality, so assigning the same value still makes bound controls
                // reread it. The name string must match the property name exactly or the binding
                // will not update.
                _beginTime = value;
                OnPropertyChanged("BeginTime");
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                OnPropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// 交易开始频率
        /// </summary>
        public int? BeginDealFrequency
        {
            get { return _beginDealFrequency; }
            set
            {
                _beginDealFrequency = value;
                OnPropertyChanged("BeginDealFrequency");
            }
        }

        /// <summary>
        /// 交易结束频率
        /// </summary>
        public int? EndDealFrequency
        {
            get { return _endDealFrequency; }
            set
            {
                _endDealFrequency = value;
                OnPropertyChanged("EndDealFrequency");
            }
        }

        /// <summary>
        /// 交易开始金额
        /// </summary>
        public decimal? BeginDealMoney
        {
            get { return _beginDealMoney; }
            set
            {
                _beginDealMoney = value;
                OnPropertyChanged("BeginDealMoney");
            }
        }

        /// <summary>
        /// 交易结束金额
        /// </summary>
        public decimal? EndDealMoney
        {
            get { return _endDealMoney; }
            set
            {
                _endDealMoney = value;
                OnPropertyChanged("EndDealMoney");
            }
        }

        #region 传入

        /// <summary>
        /// 个人账户
        /// </summary>
        public bool In_PersonTypeShow
        {
            // The Show flags are set by the init methods to whether the group's total count is
            // above zero. The view can use them to hide empty groups.
            get { return _In_PersonTypeShow; }
            set
            {
                _In_PersonTypeShow = value;
                OnPropertyChanged("In_PersonTypeShow");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> In_PersonTypeStaticList
        {
            // Setting a new collection replaces the grid's source. The init methods always build a
            // fresh ObservableCollection rather than clearing this one.
            get { return _In_PersonTypeStaticList; }
            set
            {
                _In_PersonTypeStaticList = value;
                OnPropertyChanged("In_PersonTypeStaticList");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public int In_PersonType_TotalCount
        {
            get { return _In_PersonType_TotalCount; }
            set
            {
                _In_PersonType_TotalCount = value;
                OnPropertyChanged("In_PersonType_TotalCount");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public decimal In_PersonType_TotalMoney
        {
            get { return _In_PersonType_TotalMoney; }
            set
            {
                _In_PersonType_TotalMoney = value;
                OnPropertyChanged("In_PersonType_TotalMoney");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public string In_PersonType_HeaderShow
        {
            get { return _In_PersonType_HeaderShow; }
            set
            {
                _In_PersonType_HeaderShow = value;
                OnPropertyChanged("In_PersonType_HeaderShow");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public bool In_CompanyTypeShow
        {
            get { return _In_CompanyTypeShow; }
            set
            {
                _In_CompanyTypeShow = value;
                OnPropertyChanged("In_CompanyTypeShow");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> In_CompanyTypeStaticList
        {
            get { return _In_CompanyTypeStaticList; }
            set
            {
                _In_CompanyTypeStaticList = value;
                OnPropertyChanged("In_CompanyTypeStaticList");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public int In_CompanyType_TotalCount
        {
            get { return _In_CompanyType_TotalCount; }
            set
            {
                _In_CompanyType_TotalCount = value;
                OnPropertyChanged("In_CompanyType_TotalCount");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public decimal In_CompanyType_TotalMoney
        {
            get { return _In_CompanyType_TotalMoney; }
            set
            {
                _In_CompanyType_TotalMoney = value;
                OnPropertyChanged("In_CompanyType_TotalMoney");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public string In_CompanyType_HeaderShow
        {
            get { return _In_CompanyType_HeaderShow; }
            set
            {
                _In_CompanyType_HeaderShow = value;
                OnPropertyChanged("In_CompanyType_HeaderShow");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public bool In_ThirdTypeShow
        {
            get { return _In_ThirdTypeShow; }
            set
            {
                _In_ThirdTypeShow = value;
                OnPropertyChanged("In_ThirdTypeShow");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> In_ThirdTypeStaticList
        {
            get { return _In_ThirdTypeStaticList; }
            set
            {
                _In_ThirdTypeStaticList = value;
                OnPropertyChanged("In_ThirdTypeStaticList");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public int In_ThirdType_TotalCount
        {
            get { return _In_ThirdType_TotalCount; }
            set
            {
                _In_ThirdType_TotalCount = value;
                OnPropertyChanged("In_ThirdType_TotalCount");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public decimal In_ThirdType_TotalMoney
        {
            get { return _In_ThirdType_TotalMoney; }
            set
            {
                _In_ThirdType_TotalMoney = value;
                OnPropertyChanged("In_ThirdType_TotalMoney");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public string In_ThirdType_HeaderShow
        {
            get { return _In_ThirdType_HeaderShow; }
            set
            {
                _In_ThirdType_HeaderShow = value;
                OnPropertyChanged("In_ThirdType_HeaderShow");
            }
        }


        /// <summary>
        /// 其他账户
        /// </summary>
        public bool In_OtherTypeShow
        {
            get { return _In_OtherTypeShow; }
            set
            {
                _In_OtherTypeShow = value;
                OnPropertyChanged("In_OtherTypeShow");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> In_OtherTypeStaticList
        {
            get { return _In_OtherTypeStaticList; }
            set
            {
                _In_OtherTypeStaticList = value;
                OnPropertyChanged("In_OtherTypeStaticList");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public int In_OtherType_TotalCount
        {
            get { return _In_OtherType_TotalCount; }
            set
            {
                _In_OtherType_TotalCount = value;
                OnPropertyChanged("In_OtherType_TotalCount");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public decimal In_OtherType_TotalMoney
        {
            get { return _In_OtherType_TotalMoney; }
            set
            {
                _In_OtherType_TotalMoney = value;
                OnPropertyChanged("In_OtherType_TotalMoney");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public string In_OtherType_HeaderShow
        {
            get { return _In_OtherType_HeaderShow; }
            set
            {
                _In_OtherType_HeaderShow = value;
                OnPropertyChanged("In_OtherType_HeaderShow");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public bool In_CashTypeShow
        {
            get { return _In_CashTypeShow; }
            set
            {
                _In_CashTypeShow = value;
                OnPropertyChanged("In_CashTypeShow");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public ObservableCollection<BankCardStaticModel> In_CashTypeStaticList
        {
            get { return _In_CashTypeStaticList; }
            set
            {
                _In_CashTypeStaticList = value;
                OnPropertyChanged("In_CashTypeStaticList");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public int In_CashType_TotalCount
        {
            get { return _In_CashType_TotalCount; }
            set
            {
                _In_CashType_TotalCount = value;
                OnPropertyChanged("In_CashType_TotalCount");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public decimal In_CashType_TotalMoney
        {
            get { return _In_CashType_TotalMoney; }
            set
            {
                _In_CashType_TotalMoney = value;
                OnPropertyChanged("In_CashType_TotalMoney");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public string In_CashType_HeaderShow
        {
            get { return _In_CashType_HeaderShow; }
            set
            {
                _In_CashType_HeaderShow = value;
                OnPropertyChanged("In_CashType_HeaderShow");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public bool In_AllTypeShow
        {
            get { return _In_AllTypeShow; }
            set
            {
                _In_AllTypeShow = value;
                OnPropertyChanged("In_AllTypeShow");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> In_AllTypeStaticList
        {
            get { return _In_AllTypeStaticList; }
            set
            {
                _In_AllTypeStaticList = value;
                OnPropertyChanged("In_AllTypeStaticList");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public int In_AllType_TotalCount
        {
            get { return _In_AllType_TotalCount; }
            set
            {
                _In_AllType_TotalCount = value;
                OnPropertyChanged("In_AllType_TotalCount");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public decimal In_AllType_TotalMoney
        {
            get { return _In_AllType_TotalMoney; }
            set
            {
                _In_AllType_TotalMoney = value;
                OnPropertyChanged("In_AllType_TotalMoney");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public string In_AllType_HeaderShow
        {
            get { return _In_AllType_HeaderShow; }
            set
            {
                _In_AllType_HeaderShow = value;
                OnPropertyChanged("In_AllType_HeaderShow");
            }
        }

        #endregion

        #region 传出

        /// <summary>
        /// 个人账户
        /// </summary>
        public bool Out_PersonTypeShow
        {
            get { return _Out_PersonTypeShow; }
            set
            {
                _Out_PersonTypeShow = value;
                OnPropertyChanged("Out_PersonTypeShow");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> Out_PersonTypeStaticList
        {
            get { return _Out_PersonTypeStaticList; }
            set
            {
                _Out_PersonTypeStaticList = value;
                OnPropertyChanged("Out_PersonTypeStaticList");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public int Out_PersonType_TotalCount
        {
            get { return _Out_PersonType_TotalCount; }
            set
            {
                _Out_PersonType_TotalCount = value;
                OnPropertyChanged("Out_PersonType_TotalCount");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public decimal Out_PersonType_TotalMoney
        {
            get { return _Out_PersonType_TotalMoney; }
            set
            {
                _Out_PersonType_TotalMoney = value;
                OnPropertyChanged("Out_PersonType_TotalMoney");
            }
        }

        /// <summary>
        /// 个人账户
        /// </summary>
        public string Out_PersonType_HeaderShow
        {
            get { return _Out_PersonType_HeaderShow; }
            set
            {
                _Out_PersonType_HeaderShow = value;
                OnPropertyChanged("Out_PersonType_HeaderShow");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public bool Out_CompanyTypeShow
        {
            get { return _Out_CompanyTypeShow; }
            set
            {
                _Out_CompanyTypeShow = value;
                OnPropertyChanged("Out_CompanyTypeShow");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> Out_CompanyTypeStaticList
        {
            get { return _Out_CompanyTypeStaticList; }
            set
            {
                _Out_CompanyTypeStaticList = value;
                OnPropertyChanged("Out_CompanyTypeStaticList");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public int Out_CompanyType_TotalCount
        {
            get { return _Out_CompanyType_TotalCount; }
            set
            {
                _Out_CompanyType_TotalCount = value;
                OnPropertyChanged("Out_CompanyType_TotalCount");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public decimal Out_CompanyType_TotalMoney
        {
            get { return _Out_CompanyType_TotalMoney; }
            set
            {
                _Out_CompanyType_TotalMoney = value;
                OnPropertyChanged("Out_CompanyType_TotalMoney");
            }
        }

        /// <summary>
        /// 公司账户
        /// </summary>
        public string Out_CompanyType_HeaderShow
        {
            get { return _Out_CompanyType_HeaderShow; }
            set
            {
                _Out_CompanyType_HeaderShow = value;
                OnPropertyChanged("Out_CompanyType_HeaderShow");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public bool Out_ThirdTypeShow
        {
            get { return _Out_ThirdTypeShow; }
            set
            {
                _Out_ThirdTypeShow = value;
                OnPropertyChanged("Out_ThirdTypeShow");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> Out_ThirdTypeStaticList
        {
            get { return _Out_ThirdTypeStaticList; }
            set
            {
                _Out_ThirdTypeStaticList = value;
                OnPropertyChanged("Out_ThirdTypeStaticList");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public int Out_ThirdType_TotalCount
        {
            get { return _Out_ThirdType_TotalCount; }
            set
            {
                _Out_ThirdType_TotalCount = value;
                OnPropertyChanged("Out_ThirdType_TotalCount");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public decimal Out_ThirdType_TotalMoney
        {
            get { return _Out_ThirdType_TotalMoney; }
            set
            {
                _Out_ThirdType_TotalMoney = value;
                OnPropertyChanged("Out_ThirdType_TotalMoney");
            }
        }

        /// <summary>
        /// 第三方账户
        /// </summary>
        public string Out_ThirdType_HeaderShow
        {
            get { return _Out_ThirdType_HeaderShow; }
            set
            {
                _Out_ThirdType_HeaderShow = value;
                OnPropertyChanged("Out_ThirdType_HeaderShow");
            }
        }


        /// <summary>
        /// 其他账户
        /// </summary>
        public bool Out_OtherTypeShow
        {
            get { return _Out_OtherTypeShow; }
            set
            {
                _Out_OtherTypeShow = value;
                OnPropertyChanged("Out_OtherTypeShow");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> Out_OtherTypeStaticList
        {
            get { return _Out_OtherTypeStaticList; }
            set
            {
                _Out_OtherTypeStaticList = value;
                OnPropertyChanged("Out_OtherTypeStaticList");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public int Out_OtherType_TotalCount
        {
            get { return _Out_OtherType_TotalCount; }
            set
            {
                _Out_OtherType_TotalCount = value;
                OnPropertyChanged("Out_OtherType_TotalCount");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public decimal Out_OtherType_TotalMoney
        {
            get { return _Out_OtherType_TotalMoney; }
            set
            {
                _Out_OtherType_TotalMoney = value;
                OnPropertyChanged("Out_OtherType_TotalMoney");
            }
        }

        /// <summary>
        /// 其他账户
        /// </summary>
        public string Out_OtherType_HeaderShow
        {
            get { return _Out_OtherType_HeaderShow; }
            set
            {
                _Out_OtherType_HeaderShow = value;
                OnPropertyChanged("Out_OtherType_HeaderShow");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public bool Out_CashTypeShow
        {
            get { return _Out_CashTypeShow; }
            set
            {
                _Out_CashTypeShow = value;
                OnPropertyChanged("Out_CashTypeShow");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public ObservableCollection<BankCardStaticModel> Out_CashTypeStaticList
        {
            get { return _Out_CashTypeStaticList; }
            set
            {
                _Out_CashTypeStaticList = value;
                OnPropertyChanged("Out_CashTypeStaticList");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public int Out_CashType_TotalCount
        {
            get { return _Out_CashType_TotalCount; }
            set
            {
                _Out_CashType_TotalCount = value;
                OnPropertyChanged("Out_CashType_TotalCount");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public decimal Out_CashType_TotalMoney
        {
            get { return _Out_CashType_TotalMoney; }
            set
            {
                _Out_CashType_TotalMoney = value;
                OnPropertyChanged("Out_CashType_TotalMoney");
            }
        }

        /// <summary>
        /// 现金
        /// </summary>
        public string Out_CashType_HeaderShow
        {
            get { return _Out_CashType_HeaderShow; }
            set
            {
                _Out_CashType_HeaderShow = value;
                OnPropertyChanged("Out_CashType_HeaderShow");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public bool Out_AllTypeShow
        {
            get { return _Out_AllTypeShow; }
            set
            {
                _Out_AllTypeShow = value;
                OnPropertyChanged("Out_AllTypeShow");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public ObservableCollection<BankCardStaticModel> Out_AllTypeStaticList
        {
            get { return _Out_AllTypeStaticList; }
            set
            {
                _Out_AllTypeStaticList = value;
                OnPropertyChanged("Out_AllTypeStaticList");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public int Out_AllType_TotalCount
        {
            get { return _Out_AllType_TotalCount; }
            set
            {
                _Out_AllType_TotalCount = value;
                OnPropertyChanged("Out_AllType_TotalCount");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public decimal Out_AllType_TotalMoney
        {
            get { return _Out_AllType_TotalMoney; }
            set
            {
                _Out_AllType_TotalMoney = value;
                OnPropertyChanged("Out_AllType_TotalMoney");
            }
        }

        /// <summary>
        /// 调单账户
        /// </summary>
        public string Out_AllType_HeaderShow
        {
            get { return _Out_AllType_HeaderShow; }
            set
            {
                _Out_AllType_HeaderShow = value;
                OnPropertyChanged("Out_AllType_HeaderShow");
            }
        }


        #endregion
        /// <summary>
        /// 缓存账户
        /// </summary>
        public List<string> CodeList { get; set; }
        /// <summary>
        /// 标签Id集
        /// </summary>
        private List<string> Ids = new List<string>();
        /// <summary>
        /// 传出标签Id集
        /// </summary>
        private List<string> Ids_Out = new List<string>();
        /// <summary>
        /// 标签集合
        /// </summary>
        private ObservableCollection<ECustomTagModel> _CustomTagList;
        /// <summary>
        /// 传出账户标签集合
        /// </summary>
        private ObservableCollection<ECustomTagModel> _Out_CustomTagList;
        /// <summary>
        /// 过滤标签集合
        /// </summary>
        private List<ECustomTagModel> fileter_CustomTagList = new List<ECustomTagModel>();
        /// <summary>
        /// 传出账户过滤标签集合
        /// </summary>
        private List<ECustomTagModel> out_fileter_CustomTagList = new List<ECustomTagModel>();
        /// <summary>
        /// 标签集合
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
        /// 传出账户标签集合
        /// </summary>
        public ObservableCollection<ECustomTagModel> Out_CustomTagList
        {
            get { return _Out_CustomTagList; }
            set
            {
                _Out_CustomTagList = value;
                OnPropertyChanged("Out_CustomTagList");
            }
        }

        /// <summary>
        /// 来源选取
        /// </summary>
        public DelegateCommand OpenSourceCommand { get; set; }
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand SearchCommand { get; set; }
        /// <summary>
        /// 数据上图
        /// </summary>
        public DelegateCommand DataToMapCommand { get; set; }
        /// <summary>
        /// 导出
        /// </summary>
        public DelegateCommand ExportDataCommand { get; set; }
        /// <summary>
        /// 设定标签
        /// </summary>
        public DelegateCommand AddTagsCommand { get; set; }
        /// <summary>
        /// 标签筛选过滤
        /// </summary>
        public DelegateCommand TagFlagTypeSelectedCommand { get; set; }
        /// <summary>
        /// 传出账户标签筛选过滤
        /// </summary>
        public DelegateCommand OutTagFlagTypeSelectedCommand { get; set; }

        /// <summary>
        /// 传入-资金交易流水（展开功能）
        /// </summary>
        public DelegateCommand ShowBankCardDetailsDirectionInCommand { get; set; }
        /// <summary>
        /// 传出-资金交易流水（展开功能）
        /// </summary>
        public DelegateCommand ShowBankCardDetailsDirectionOutCommand { get; set; }

        /// <summary>
        /// 传入-资金交易流水（展开功能）
        /// </summary>
        public DelegateCommand ShowOtherBankCardDetailsDirectionInCommand { get; set; }
        /// <summary>
        /// 传出-资金交易流水（展开功能）
        /// </summary>
        public DelegateCommand ShowOtherBankCardDetailsDirectionOutCommand { get; set; }
        #region 数据加载

        /// <summary>
        /// 初始化页面数据
        /// </summary>
        public void InitData()
        {
            // All loading happens inside the busy wrapper, with the status text set first. The
            // try/catch logs any failure from the service, the mapping or the grouping, so the
            // command returns without throwing to the UI.
            BusyIndicator.BeginAutoBusy(() => {
                BusyIndicator.SetBusyContent("正在分析....");
                try
                {
                    // The search covers the current task and the accounts in CodeList, bounded by
                    // the time and money criteria. CodeList is only set by the source picker, so a
                    // search before any pick sends whatever CodeList holds, which may be null.
                    var parameter = new OtherStaticsByAccountSearchDto
                    {
                        TaskId = SystemContext.CurrentOpenedTaskId,
                        AccountList = CodeList,
                        FirstCallDate = BeginTime,
                        LastCallDate = EndTime,
                        MoneyStart = BeginDealMoney,
                        MoneyEnd = EndDealMoney,
                    };

                    // The service returns one statistics row per counterparty and direction. If
                    // the call throws, the catch logs the error and the previously loaded lists
                    // stay untouched, because the resets below have not run yet.
                    var result = RelationshipServiceProxy.Instance.GetAccountNumberInAndOutStatics(parameter);

                    // The per-query state is replaced with new instances so that results from an
                    // earlier query do not accumulate. This includes the Ids and Ids_Out lists
                    // used later by the tag refresh.
                    RivalCardNumberStatics = new List<BankCardStaticModel>();
                    tempFinal = new List<BankCardStaticModel>();
                    Ids = new List<string>();
                    Ids_Out = new List<string>();
                    foreach (var r in result)
                    {
                        // Only rows with a non-empty Id can be looked up in the tag service. The
                        // row's direction counts decide which list it joins: inbound trades add it
                        // to Ids, outbound trades to Ids_Out, and a row with both is added to
                        // both.
                        if (!String.IsNullOrEmpty(r.Id))
                        {
                            if (r.TrandInCount > 0)
                            {
                                Ids.Add(r.Id);
                            }
                            if (r.TrandOutCount > 0)
                            {
                                Ids_Out.Add(r.Id);
                            }
                        }


                        // Converts the service DTO into the view model before the Children list is
                        // prepared.
                        var model = r.MapTo<BankCardStaticModel>();
                        // Replacing a null Children list with an empty one keeps the MapToList
                        // call and the later SelectMany over children from running into null.
                        if (r.Children == null)
                        {
                            r.Children = new List<BankCardDetailsDto>();
                        }

                        // Child transaction rows are mapped and sorted by ascending TradeDate, so
                        // each model's detail list starts with its earliest trade.
                        var children = r.Children.MapToList<BankCardFormDetailsModel>();
                        model.Children = new ObservableCollection<BankCardFormDetailsModel>(children.OrderBy(T =>
                            T.TradeDate));
                        RivalCardNumberStatics.Add(model);
                       // tempFinal receives the unmerged rows here. The tag filter commands
                       // overwrite it with their own cached subsets later.
                       tempFinal.Add(model);
                    }

                    // Rows are grouped by AccountNumber plus "_" plus Tradedirection. Two rows for
                    // account "A" with the same direction merge into one, while the same account
                    // in the opposite direction stays a separate row. A null AccountNumber simply
                    // becomes an empty prefix in the key.
                    var models = RivalCardNumberStatics.GroupBy(t => t.AccountNumber + "_" + t.Tradedirection).ToList();

                    if (models != null)
                    {
                        // Builds one merged model per group, replacing the unmerged list once the
                        // loop ends.
                        var list = new List<BankCardStaticModel>();
                        BankCardStaticModel model = null;
                        foreach (var cardGroup in models)
                        {
                            // Descriptive fields such as name, bank, status, type and Id come from
                            // the first row in the group. If the rows disagree on these, the first
                            // row wins.
                            var mod = cardGroup.FirstOrDefault();
                            // ThisNo values are joined with commas. For example, rows with ThisNo
                            // "111" and "222" give "111,222", which DataToMapCommandExecute later
                            // splits back apart. Dates take the earliest first trade and the
                            // latest last trade. MaxTrandMoney takes the largest value, counts and
                            // money values are summed, and children from every row are combined
                            // and re-sorted by date.
                            model = new BankCardStaticModel
                            {
                                ThisNo = String.Join(",", cardGroup.Select(t => t.ThisNo)),
                                AccountNumber = mod.AccountNumber,
                                AccountName = mod.AccountName,
                                Accountstatus = mod.Accountstatus,
                                BankName = mod.BankName,
                                IsHaveImportFileRecord = mod.IsHaveImportFileRecord,
                                Cardno = mod.Cardno,
                                Bankcardtype = mod.Bankcardtype,
                                BankCardUser = mod.BankCardUser,
                                Attribution = mod.Attribution,
                                BankcardTagType = mod.BankcardTagType,
                                FirstTradeDate = cardGroup.Min(t => t.FirstTradeDate),
                                LastTradeDate = cardGroup.Max(t => t.LastTradeDate),
                                Id = mod.Id,
                                MaxTrandMoney = cardGroup.Max(t => t.MaxTrandMoney),
                                TaskId = mod.TaskId,
                                TradeNumber = cardGroup.Sum(t => t.TradeNumber),
                                TrandBalance = cardGroup.Sum(t => t.TrandBalance),
                                Tradedirection = mod.Tradedirection,
                                TrandInCount = cardGroup.Sum(t => t.TrandInCount),
                                TradeNumberUSA = cardGroup.Sum(t => t.TradeNumberUSA),
                                TrandInMoney = cardGroup.Sum(t => t.TrandInMoney),
                                TrandMoney = cardGroup.Sum(t => t.TrandMoney),
                                TrandOutCount = cardGroup.Sum(t => t.TrandOutCount),
                                TrandOutMoney = cardGroup.Sum(t => t.TrandOutMoney),
                                TrandMoneyUSA = cardGroup.Sum(t => t.TrandMoneyUSA),
                                Children = new ObservableCollection<BankCardFormDetailsModel>(cardGroup.SelectMany(t => t.Children).OrderBy(T => T.TradeDate)),
                            };
                            list.Add(model);
                        }
                        // From here on the merged list is the basis for every grid, the filters,
                        // the export source and the detail commands.
                        RivalCardNumberStatics = list;
                    }


                    // For each merged row, four independent background tasks look up card and
                    // person archives for its children and attach tag models to them. None of
                    // these tasks is awaited, so the grids can show before the tags arrive.
                    foreach (var mode in RivalCardNumberStatics)
                    {
                        LoadMasterBankCardTags(mode.Children);
                        LoadOtherBankCardTags(mode.Children);
                        LoadPersonTags(mode.Children);
                        LoadOtherPersonTags(mode.Children);
                    }

                    // The category groups for both directions are filled first, then the "All"
                    // groups from the shared list instance. Each init method also starts a
                    // background tag lookup for the rows it is given.
                    InitGridDataSrouce_In(RivalCardNumberStatics);
                    InitGridDataSrouce_Out(RivalCardNumberStatics);
                    AccountNumberCardNumberStatics = RivalCardNumberStatics;
                    InitGridDataSrouce_All_In(AccountNumberCardNumberStatics);
                    InitGridDataSrouce_All_Out(AccountNumberCardNumberStatics);
                    // Calling the refresh handlers directly, with no sender, rebuilds both tag
                    // lists from the fresh Ids and Ids_Out. This also clears any previously
                    // selected tag filters, because each handler empties its filter list first.
                    RefreshTagFilter(null, new MessageEventArgs());
                    RefreshTagFilter_Out(null, new MessageEventArgs());
                }
                catch (Exception ex)
                {
                    // Errors are logged and shown locally. Whatever state the try block had
                    // already replaced stays as it is.
                    LoggerHelper.ShowLocalError(ex);
                }
            });
           
        }


        /// <summary>
        /// 资金来源明细-传入
        /// </summary>
        /// <param name="list">数据源</param>
        private void InitGridDataSrouce_In(List<BankCardStaticModel> list)
        {
            // Selects rows whose type string is exactly "个人" and that have at least one inbound
            // trade. ToList never returns null, so the block below always runs, and an empty
            // selection sets both totals to 0 and the list to empty.
            var personCards = list.Where(t => t.BankcardTagType == "个人" && t.TrandInCount > 0).ToList();
            if (personCards != null)
            {
                // Example: rows with inbound counts 3 and 2 and inbound money 5000 and 12000 give
                // a count of 5 and money of 17000. The list is ordered 12000 then 5000, and the
                // header shows "1.70万" as the formatted money.
                In_PersonType_TotalCount = personCards.Sum(t => t.TrandInCount);
                In_PersonType_TotalMoney = personCards.Sum(t => t.TrandInMoney);

                In_PersonTypeStaticList = new ObservableCollection<BankCardStaticModel>(personCards.OrderByDescending(t => t.TrandInMoney).ToList());
            }

            // The header is composed after the totals are assigned, so it reads the values just
            // computed. When the count is 0, the Show flag turns false.
            In_PersonType_HeaderShow = $"个人账户（笔数{In_PersonType_TotalCount}，交易额{ConvertToMoneyShow(In_PersonType_TotalMoney)}）";
            In_PersonTypeShow = In_PersonType_TotalCount > 0 ? true : false;

            // Same rules as the personal group, applied to the company category string, using
            // inbound counts and money.
            var companyCards = list.Where(t => t.BankcardTagType == "公司" && t.TrandInCount > 0).ToList();
            if (companyCards != null)
            {
                In_CompanyType_TotalCount = companyCards.Sum(t => t.TrandInCount);
                In_CompanyType_TotalMoney = companyCards.Sum(t => t.TrandInMoney);

                In_CompanyTypeStaticList = new ObservableCollection<BankCardStaticModel>(companyCards.OrderByDescending(t => t.TrandInMoney).ToList());
            }

            In_CompanyType_HeaderShow = $"公司账户（笔数{In_CompanyType_TotalCount}，交易额{ConvertToMoneyShow(In_CompanyType_TotalMoney)}）";
            In_CompanyTypeShow = In_CompanyType_TotalCount > 0 ? true : false;

            // Third-party payment rows. Only rows with TrandInCount above zero are counted, so an
            // account that only sent money is left out of this inbound group.
            var thirdCards = list.Where(t => t.BankcardTagType == "第三方支付" && t.TrandInCount > 0).ToList();
            if (thirdCards != null)
            {
                In_ThirdType_TotalCount = thirdCards.Sum(t => t.TrandInCount);
                In_ThirdType_TotalMoney = thirdCards.Sum(t => t.TrandInMoney);

                In_ThirdTypeStaticList = new ObservableCollection<BankCardStaticModel>(thirdCards.OrderByDescending(t => t.TrandInMoney).ToList());
            }

            In_ThirdType_HeaderShow = $"第三方账户（笔数{In_ThirdType_TotalCount}，交易额{ConvertToMoneyShow(In_ThirdType_TotalMoney)}）";
            In_ThirdTypeShow = In_ThirdType_TotalCount > 0 ? true : false;

            // Cash-withdrawal rows with inbound trades. The totals, sorting, header and flag
            // follow the same pattern as the groups above.
            var cashCards = list.Where(t => t.BankcardTagType == "取现" && t.TrandInCount > 0).ToList();
            if (cashCards != null)
            {
                In_CashType_TotalCount = cashCards.Sum(t => t.TrandInCount);
                In_CashType_TotalMoney = cashCards.Sum(t => t.TrandInMoney);

                In_CashTypeStaticList = new ObservableCollection<BankCardStaticModel>(cashCards.OrderByDescending(t => t.TrandInMoney).ToList());
            }

            In_CashType_HeaderShow = $"取现账户（笔数{In_CashType_TotalCount}，交易额{ConvertToMoneyShow(In_CashType_TotalMoney)}）";
            In_CashTypeShow = In_CashType_TotalCount > 0 ? true : false;


            // Rows of type "其他". A row whose type matches none of the five literals is counted
            // only in the "All" group.
            var otherCards = list.Where(t => t.BankcardTagType == "其他" && t.TrandInCount > 0).ToList();
            if (otherCards != null)
            {
                In_OtherType_TotalCount = otherCards.Sum(t => t.TrandInCount);
                In_OtherType_TotalMoney = otherCards.Sum(t => t.TrandInMoney);

                In_OtherTypeStaticList = new ObservableCollection<BankCardStaticModel>(otherCards.OrderByDescending(t => t.TrandInMoney).ToList());
            }
            In_OtherType_HeaderShow = $"其他账户（笔数{In_OtherType_TotalCount}，交易额{ConvertToMoneyShow(In_OtherType_TotalMoney)}）";
            In_OtherTypeShow = In_OtherType_TotalCount > 0 ? true : false;
            // Starts a background tag lookup for every row passed in, not only the rows placed in
            // a category, so tags are attached to all rows in the list.
            LoadTags(list);
        }
        /// <summary>
        /// 全部-传入
        /// </summary>
        /// <param name="list"></param>
        private void InitGridDataSrouce_All_In(List<BankCardStaticModel> list)
        {
            // No category filter: every row with inbound trades is included. After InitData this
            // is the same set as the union of the category groups plus any rows with unmatched
            // types.
            var allTypeCards = list.Where(t => t.TrandInCount > 0).ToList();
            if (allTypeCards != null)
            {
                In_AllType_TotalCount = allTypeCards.Sum(t => t.TrandInCount);
                In_AllType_TotalMoney = allTypeCards.Sum(t => t.TrandInMoney);

                In_AllTypeStaticList = new ObservableCollection<BankCardStaticModel>(allTypeCards.OrderByDescending(t => t.TrandInMoney).ToList());
            }

            // The header wording here differs slightly from the outbound "All" header, which adds
            // an extra unit character after the count.
            In_AllType_HeaderShow = $"调单账户（笔数{In_AllType_TotalCount}，交易额{ConvertToMoneyShow(In_AllType_TotalMoney)}）";
            In_AllTypeShow = In_AllType_TotalCount > 0 ? true : false;
            // Starts another background tag lookup over the given list. After InitData, the same
            // rows are looked up by each init method that receives them.
            LoadTags(list);
        }
        /// <summary>
        /// 资金去向明细
        /// </summary>
        /// <param name="list">数据源</param>
        private void InitGridDataSrouce_Out(List<BankCardStaticModel> list)
        {
            // Outbound mirror of InitGridDataSrouce_In. It filters on TrandOutCount above zero and
            // sums TrandOutCount and TrandOutMoney, sorting by outbound money.
            var personCards = list.Where(t => t.BankcardTagType == "个人" && t.TrandOutCount > 0).ToList();
            if (personCards != null)
            {
                // Example: two personal rows with outbound counts 1 and 4 and outbound money 300
                // and 9999.994 give a count of 5. The money 10299.994 is shown as "1.03万", because
                // 1.0299994 rounds to 1.03.
                Out_PersonType_TotalCount = personCards.Sum(t => t.TrandOutCount);
                Out_PersonType_TotalMoney = personCards.Sum(t => t.TrandOutMoney);

                Out_PersonTypeStaticList = new ObservableCollection<BankCardStaticModel>(personCards.OrderByDescending(t => t.TrandOutMoney).ToList());
            }

            Out_PersonType_HeaderShow = $"个人账户（笔数{Out_PersonType_TotalCount}，交易额{ConvertToMoneyShow(Out_PersonType_TotalMoney)}）";
            Out_PersonTypeShow = Out_PersonType_TotalCount > 0 ? true : false;

            // Company rows with outbound trades, summed and sorted on the outbound fields.
            var CompanyCards = list.Where(t => t.BankcardTagType == "公司" && t.TrandOutCount > 0).ToList();
            if (CompanyCards != null)
            {
                Out_CompanyType_TotalCount = CompanyCards.Sum(t => t.TrandOutCount);
                Out_CompanyType_TotalMoney = CompanyCards.Sum(t => t.TrandOutMoney);

                Out_CompanyTypeStaticList = new ObservableCollection<BankCardStaticModel>(CompanyCards.OrderByDescending(t => t.TrandOutMoney).ToList());
            }

            Out_CompanyType_HeaderShow = $"公司账户（笔数{Out_CompanyType_TotalCount}，交易额{ConvertToMoneyShow(Out_CompanyType_TotalMoney)}）";
            Out_CompanyTypeShow = Out_CompanyType_TotalCount > 0 ? true : false;

            // Third-party payment rows with outbound trades.
            var thirdCards = list.Where(t => t.BankcardTagType == "第三方支付" && t.TrandOutCount > 0).ToList();
            if (thirdCards != null)
            {
                Out_ThirdType_TotalCount = thirdCards.Sum(t => t.TrandOutCount);
                Out_ThirdType_TotalMoney = thirdCards.Sum(t => t.TrandOutMoney);

                Out_ThirdTypeStaticList = new ObservableCollection<BankCardStaticModel>(thirdCards.OrderByDescending(t => t.TrandOutMoney).ToList());
            }

            Out_ThirdType_HeaderShow = $"第三方账户（笔数{Out_ThirdType_TotalCount}，交易额{ConvertToMoneyShow(Out_ThirdType_TotalMoney)}）";
            Out_ThirdTypeShow = Out_ThirdType_TotalCount > 0 ? true : false;

            // Cash-withdrawal rows with outbound trades. The header shows count and formatted
            // money as in the other groups.
            var cashCards = list.Where(t => t.BankcardTagType == "取现" && t.TrandOutCount > 0).ToList();
            if (cashCards != null)
            {
                Out_CashType_TotalCount = cashCards.Sum(t => t.TrandOutCount);
                Out_CashType_TotalMoney = cashCards.Sum(t => t.TrandOutMoney);

                Out_CashTypeStaticList = new ObservableCollection<BankCardStaticModel>(cashCards.OrderByDescending(t => t.TrandOutMoney).ToList());
            }

            Out_CashType_HeaderShow = $"取现账户（笔数{Out_CashType_TotalCount}，交易额{ConvertToMoneyShow(Out_CashType_TotalMoney)}）";
            Out_CashTypeShow = Out_CashType_TotalCount > 0 ? true : false;

            // Rows of the "其他" type with outbound trades.
            var otherCards = list.Where(t => t.BankcardTagType == "其他" && t.TrandOutCount > 0).ToList();
            if (otherCards != null)
            {
                Out_OtherType_TotalCount = otherCards.Sum(t => t.TrandOutCount);
                Out_OtherType_TotalMoney = otherCards.Sum(t => t.TrandOutMoney);

                Out_OtherTypeStaticList = new ObservableCollection<BankCardStaticModel>(otherCards.OrderByDescending(t => t.TrandOutMoney).ToList());
            }
            Out_OtherType_HeaderShow = $"其他账户（笔数{Out_OtherType_TotalCount}，交易额{ConvertToMoneyShow(Out_OtherType_TotalMoney)}）";
            Out_OtherTypeShow = Out_OtherType_TotalCount > 0 ? true : false;
            // Starts the background tag lookup for the outbound source list, as the inbound method
            // does.
            LoadTags(list);
        }
        /// <summary>
        /// Fills the outbound "All" group with every row that has outbound trades, regardless of
        /// category. The tag filter commands call it with either the full list or a filtered list.
        /// </summary>
        private void InitGridDataSrouce_All_Out(List<BankCardStaticModel> list)
        {
            var allTypeCards = list.Where(t => t.TrandOutCount > 0).ToList();
            if (allTypeCards != null)
            {
                Out_AllType_TotalCount = allTypeCards.Sum(t => t.TrandOutCount);
                Out_AllType_TotalMoney = allTypeCards.Sum(t => t.TrandOutMoney);

                Out_AllTypeStaticList = new ObservableCollection<BankCardStaticModel>(allTypeCards.OrderByDescending(t => t.TrandOutMoney).ToList());
            }

            // The header includes an extra unit character after the count, which the inbound "All"
            // header does not have.
            Out_AllType_HeaderShow = $"调单账户（笔数{Out_AllType_TotalCount}笔，交易额{ConvertToMoneyShow(Out_AllType_TotalMoney)}）";
            Out_AllTypeShow = Out_AllType_TotalCount > 0 ? true : false;
            LoadTags(list);
        }
        #endregion
        #region 数据交互

        /// <summary>
        /// Builds counterparty aggregates keyed by account name from RivalCardNumberStatics, using
        /// the account numbers found in the children of the given rows. The aggregates are kept in
        /// a local dictionary inside the method.
        /// </summary>
        private void RivalChenged(List<BankCardStaticModel> list)
        {
            // A deferred query. Each later Contains call enumerates all children of all given rows
            // again.
            var callTimeLinesAccountNum = list.SelectMany(T => T.Children.Select(K => K.AccountNumber));
            // Distinct makes the keys unique, so ToDictionary cannot fail on duplicates. A null
            // account number among the children would still make it throw, because dictionary keys
            // cannot be null.
            var numberDic = callTimeLinesAccountNum.Distinct().ToDictionary(T => T, T => T);

            // Both selections are deferred over RivalCardNumberStatics. One matches rows whose
            // ThisNo is a child account, the other rows whose AccountNumber is. A merged
            // comma-joined ThisNo only matches if the same joined string is itself a child account
            // number.
            var rivalcardList = RivalCardNumberStatics.Where(T => numberDic.ContainsKey(T.ThisNo));
            var AccountcardList = RivalCardNumberStatics.Where(T => numberDic.ContainsKey(T.AccountNumber));

            var tempCardDic = new Dictionary<String, BankCardStaticModel>();
            foreach (var item in rivalcardList)
            {
                // A null name is replaced with an empty string so that it can serve as a
                // dictionary key below. Rows without a name therefore all gather under one
                // empty-name aggregate.
                if (item.AccountName == null)
                {
                    item.AccountName = "";
                }

                // Rows whose own AccountNumber is also one of the child accounts are skipped, so
                // accounts inside the queried set are not counted as their own counterparties.
                if (callTimeLinesAccountNum.Contains(item.AccountNumber))
                {
                    continue;
                }

                item.AccountName = String.IsNullOrEmpty(item.AccountName) ? "" : item.AccountName;
                BankCardStaticModel temp;
                // The first row with a given name creates the aggregate with an empty child list,
                // and later rows with the same name add into it.
                if (!tempCardDic.TryGetValue(item.AccountName, out temp))
                {
                    temp = new BankCardStaticModel
                    {
                        AccountName = item.AccountName
                    };
                    temp.Children = new ObservableCollection<BankCardFormDetailsModel>();
                    tempCardDic.Add(item.AccountName, temp);
                }
                // Each added row overwrites the flag, so the aggregate keeps the value of the last
                // row added.
                temp.IsHaveImportFileRecord = item.IsHaveImportFileRecord;
                temp.Children.AddRange(item.Children);
                temp.TradeNumber += item.TradeNumber;
                temp.TrandInCount += item.TrandInCount;
                temp.TrandInMoney += item.TrandInMoney;
                temp.TrandOutCount += item.TrandOutCount;
                temp.TrandOutMoney += item.TrandOutMoney;
                temp.TrandBalance += item.TrandBalance;
                temp.TrandMoney += item.TrandMoney;
                temp.TrandMoneyUSA += item.TrandMoneyUSA;
                temp.TradeNumberUSA += item.TradeNumberUSA;
            }



            // The second pass looks at the opposite side of each record, keyed by ThisName. If a
            // name already has an aggregate from the first pass, its totals are added into that
            // same aggregate.
            foreach (var item in AccountcardList)
            {
                if (item.ThisName == null)
                {
                    item.ThisName = "";
                }
                // Rows whose ThisNo is itself a child account are skipped, just as the first pass
                // skips on AccountNumber.
                if (callTimeLinesAccountNum.Contains(item.ThisNo))
                {
                    continue;
                }

                item.ThisName = String.IsNullOrEmpty(item.ThisName) ? "" : item.ThisName;
                BankCardStaticModel temp;
                if (!tempCardDic.TryGetValue(item.ThisName, out temp))
                {
                    temp = new BankCardStaticModel
                    {
                        AccountName = item.ThisName
                    };
                    temp.Children = new ObservableCollection<BankCardFormDetailsModel>();
                    tempCardDic.Add(item.ThisName, temp);
                }
                temp.IsHaveImportFileRecord = item.IsHaveImportFileRecord;
                temp.Children.AddRange(item.Children);
                temp.TradeNumber += item.TradeNumber;
                // In and out are swapped because this row is seen from the other side. For
                // example, an item with TrandOutCount 4 and TrandOutMoney 800 adds 4 and 800 to
                // the aggregate's inbound count and money.
                temp.TrandInCount += item.TrandOutCount;
                temp.TrandInMoney += item.TrandOutMoney;

                temp.TrandOutCount += item.TrandInCount;
                temp.TrandOutMoney += item.TrandInMoney;
                temp.TrandMoney += item.TrandMoney;
                temp.TrandMoneyUSA += item.TrandMoneyUSA;
                temp.TradeNumberUSA += item.TradeNumberUSA;
                // The balance is recomputed from the running totals instead of added. Example:
                // inbound 800 and outbound 300 give 500, replacing any balance added for the same
                // name in the first pass.
                temp.TrandBalance = temp.TrandInMoney - temp.TrandOutMoney;
            }
            // Children are re-sorted by date, and the first and last trade dates are taken from
            // the ends of the sorted list. An aggregate with no children gets null dates through
            // the null-conditional access.
            foreach (var item in tempCardDic.Values)
            {
                item.Children = new ObservableCollection<BankCardFormDetailsModel>(item.Children.OrderBy(T => T.TradeDate));
                item.FirstTradeDate = item.Children.FirstOrDefault()?.TradeDate;
                item.LastTradeDate = item.Children.LastOrDefault()?.TradeDate;
            }
        }


        //标记按钮切换后的操作
        public void UpdateBind()
        {
            // Raises notifications for the two time bounds and the two money bounds so that bound
            // controls reread them after a mode switch. The frequency bounds are not included.
            OnPropertyChanged("BeginTime");
            OnPropertyChanged("EndTime");
            OnPropertyChanged("BeginDealMoney");
            OnPropertyChanged("EndDealMoney");

        }

        /// <summary>
        /// 来源选取
        /// </summary>
        /// <param name="obj"></param>
        private void OpenSourceCommandExecute(object obj)
        {
            // The DTO carries the current CodeList to the picker and receives the chosen criteria
            // back. Its fields are read as soon as OpenWindow returns.
            var data = new TacticsSearchDto
            {
                CodeList = CodeList
            };

            // Opens the account picker for the current task, passing the task id and name, a
            // filter type value and a window title in the query string, plus the DTO as data.
            NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://SelectTargetAccountNumberViewModel?taskid={SystemContext.CurrentOpenedTaskId}&taskname={SystemContext.CurrentOpenedTaskName}&filtertype=2&title=资金来源去向"), null, data);

            // Only when the picker sets IsActive are the criteria copied and the data reloaded.
            // Otherwise the screen keeps its current results.
            if (data != null && data.IsActive)
            {
                BeginTime = data.BeginTime;
                EndTime = data.EndTime;
                BeginDealMoney = data.BeginDealMoney;
                EndDealMoney = data.EndDealMoney;
                CodeList = data.CodeList;
                // Reload runs after all five values are set, because InitData reads them when
                // building the search DTO.
                InitData();
            }
        }


        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="obj"></param>
        private void SearchCommandExecute(object obj)
        {
            // Reruns the full load with the criteria currently held. The filter selections are
            // reset by the tag refresh at the end of InitData.
            InitData();
        }


        /// <summary>
        /// 数据上图
        /// </summary>
        /// <param name="obj">账户列表</param>
        private void DataToMapCommandExecute(object obj)
        {

            // Only an ObservableCollection of statistics rows is handled. Any other argument,
            // including null, does nothing.
            if (obj is ObservableCollection<BankCardStaticModel>)
            {
                var models = (ObservableCollection<BankCardStaticModel>)obj;

                var AccountList = new List<string>();
                // Every non-empty AccountNumber is added, with no removal of duplicates. The same
                // account can appear twice if it has both an inbound and an outbound row.
                AccountList =
                    models.Where(t => !string.IsNullOrEmpty(t.AccountNumber))
                        .Select(t => t.AccountNumber).ToList();

                // Distinct ThisNo strings are expanded. A merged value such as "111,222"
                // contributes "111" and "222", while a single value is added as is. Values split
                // from different strings are not de-duplicated against each other or against the
                // account numbers.
                foreach (var str in models.Where(t => !string.IsNullOrEmpty(t.ThisNo)).Select(t => t.ThisNo).Distinct().ToList())
                {
                    if (str.Contains(','))
                    {
                        AccountList.AddRange(str.Split(','));
                    }
                    else
                    {
                        AccountList.Add(str);
                    }
                }

                // The combined list is published as the event argument on the DataToMap token,
                // with this view model as the sender.
                var args = new MessageEventArgs();
                args.Argument = AccountList;
                MessageEventBus.Instance.Publish(MessageTokens.DataToMap, this, args);
            }

        }
        #endregion

        #region 标签
        /// <summary>
        /// Clears the selected inbound filter tags, then asks the tag service for the tags of the
        /// distinct ids in Ids. Tags are de-duplicated by Id across the returned collections, and
        /// every tag is marked enabled.
        /// </summary>
        private void RefreshTagFilter(object sender, MessageEventArgs eventArgs)
        {
            fileter_CustomTagList.Clear();
            var tagCollection = CustomTagClient.Instance.GetTagsByTagValues(SystemContext.CurrentOpenedTaskId, Ids.Distinct().ToList());

            var tags = new List<ECustomTagModel>();
            // The Any check makes this quadratic in the number of tags, but it keeps the first
            // copy of each Id, so a tag shared by several accounts appears once.
            tagCollection.ForEach(t => t.Tags.ForEach(p =>
            {
                if (!tags.Any(q => q.Id == p.Id))
                {
                    tags.Add(p.MapTo<ECustomTagModel>());
                }
            }));
            // The list is replaced, on the UI thread, only when at least one tag is found. With no
            // tags, CustomTagList keeps its previous contents.
            if (tags.Count > 0)
            {
                tags.ForEach(t => t.IsEnabled = true);
                InvokeOnUIThread(() => { CustomTagList = new ObservableCollection<ECustomTagModel>(tags); });
            }

        }

        /// <summary>
        /// Outbound counterpart of RefreshTagFilter. It uses Ids_Out, clears
        /// out_fileter_CustomTagList and fills Out_CustomTagList.
        /// </summary>
        private void RefreshTagFilter_Out(object sender, MessageEventArgs eventArgs)
        {
            out_fileter_CustomTagList.Clear();
            var tagCollection = CustomTagClient.Instance.GetTagsByTagValues(SystemContext.CurrentOpenedTaskId, Ids_Out.Distinct().ToList());

            var tags = new List<ECustomTagModel>();
            tagCollection.ForEach(t => t.Tags.ForEach(p =>
            {
                if (!tags.Any(q => q.Id == p.Id))
                {
                    tags.Add(p.MapTo<ECustomTagModel>());
                }
            }));
            if (tags.Count > 0)
            {
                tags.ForEach(t => t.IsEnabled = true);
               InvokeOnUIThread(() => { Out_CustomTagList = new ObservableCollection<ECustomTagModel>(tags); });
            }

        }
        /// <summary>
        /// 开启标签绑定
        /// </summary>
        /// <param name="models"></param>
        private void LoadTags(IEnumerable<BankCardStaticModel> models)
        {
            // Attaches tag data to each row that has an Id. The lookup runs on a background task
            // that is not awaited, so it finishes after the caller has returned.
            if (models == null)
            {
                return;
            }

            // A deferred query. It is evaluated here by Any, and again inside the task both for
            // the id list and for the loop, so it must stay in step with the rows passed in.
            var banks = models.Where(t => !string.IsNullOrEmpty(t.Id));
            if (banks.Any())
            {
                Task.Factory.StartNew(() =>
                {


                    var SearchBankCardIDList = banks.Select(t => t.Id).ToList();
                    var resulte = CustomTagClient.Instance.GetTagsByTagValues(
                        SystemContext.CurrentOpenedTaskId, SearchBankCardIDList);
                    // A null or empty result leaves every row's tag fields as they were.
                    if (resulte != null&& resulte.Count>0)
                    {
                     
                            foreach (var bank in banks)
                            {
                                // Each row takes the first result whose tagValue equals its Id.
                                // TagValue is set to the Id and TagObject gets the tags of that
                                // result. Rows without a matching result keep any earlier tag
                                // object.
                                var results = resulte.FirstOrDefault(t => t.tagValue == bank.Id);
                                if (results != null)
                                {
                                    bank.TagValue = bank.Id;
                                    bank.TagObject = new TagsModel
                                    {
                                        Tags = new ObservableCollection<CustomTagModel>(results.Tags)
                                    };
                                }
                            }
                        
                       
                    }
                });
            }

        }


        #region 标签筛选过滤
        /// <summary>
        /// 过滤标签
        /// </summary>
        /// <param name="obj">标签</param>
        private void TagFlagSelectedCommandExecute(object obj)
        {
            // A null eTag, from a null or non-tag argument, skips the add/remove step and simply
            // reapplies the current selection.
            var eTag = obj as ECustomTagModel;
         
            //缓存
            tempFinal = RivalCardNumberStatics.Where(t => t.TrandInCount > 0).ToList();
          
            // The cache of inbound rows is rebuilt on every call from the full merged lists, so
            // filtering always starts from unfiltered data rather than from an earlier filtered
            // result.
            var tempAccountNumberCardNumberStatics = AccountNumberCardNumberStatics.Where(t => t.TrandInCount > 0).ToList();
            if (eTag != null)
            {
                if (eTag.IsChecked)
                {
                    // The check by Id keeps the selection free of duplicates when the same tag is
                    // checked twice. Unchecking removes every entry with that Id.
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

            //当前过滤条件
            if (fileter_CustomTagList.Count > 0)
            {
                // This local list hides the field of the same name, so the Ids gathered in
                // InitData are not changed here. Ids from both lists are collected and
                // de-duplicated before the service call.
                List<string> Ids = new List<string>();
                tempFinal.ForEach(t =>
                {
                    if (!string.IsNullOrEmpty(t.Id))
                    {
                        Ids.Add(t.Id);
                    }
                });

                tempAccountNumberCardNumberStatics.ForEach(t =>
                {
                    if (!string.IsNullOrEmpty(t.Id))
                    {
                        Ids.Add(t.Id);
                    }
                });

                // The service returns the ids of the candidate rows that match the selected tags.
                // How several selected tags are combined is decided by the service.
                List<string> ResultIds =
                    CustomTagClient.Instance.TagFilterByTagValues(SystemContext.CurrentOpenedTaskId,
                        fileter_CustomTagList.MapToList<CustomTagModel>(), Ids.Distinct().ToList());

                // The inner Join keeps only rows whose Id appears in ResultIds, once per matching
                // id. A duplicate id in ResultIds would therefore repeat a row.
                var newTempFinal = tempFinal.Join(ResultIds, bankCard => bankCard.Id, keyValue => keyValue, (bankCard, keyValue) => bankCard).ToList();

                var newTotalTempFinal = tempAccountNumberCardNumberStatics.Join(ResultIds, bankCard => bankCard.Id, keyValue => keyValue,
                   (bankCard, keyValue) => bankCard).ToList();

                // The grids are refilled on the UI thread, asynchronously. Each init method then
                // recomputes totals and headers from the filtered rows and starts a tag lookup for
                // them.
                BeginInvokeOnUIThread(() =>
                {
                    tempFinal = new List<BankCardStaticModel>(newTempFinal);
                    InitGridDataSrouce_In(newTempFinal);
                    InitGridDataSrouce_All_In(newTotalTempFinal);
                });
            }
            else
            {
                //重载所有
                InitGridDataSrouce_In(RivalCardNumberStatics);
                // With no tag selected, both inbound views are rebuilt from the full merged lists
                // on the calling thread.
                InitGridDataSrouce_All_In(AccountNumberCardNumberStatics);
            }


        }
        /// <summary>
        /// 传出账户标签筛选过滤
        /// </summary>
        /// <param name="obj">标签</param>
        private void OutTagFlagSelectedCommandExecute(object obj)
        {
            // Outbound mirror of TagFlagSelectedCommandExecute. It caches rows with TrandOutCount
            // above zero, keeps out_fileter_CustomTagList up to date, and refills the outbound
            // groups.
            var eTag = obj as ECustomTagModel;

            //缓存
            tempFinal = RivalCardNumberStatics.Where(t => t.TrandOutCount > 0).ToList();
        
            var tempAccountNumberCardNumberStatics = AccountNumberCardNumberStatics.Where(t => t.TrandOutCount > 0).ToList();
            if (eTag != null)
            {
                if (eTag.IsChecked)
                {
                    // Prevents the same tag from being added twice to the outbound selection.
                    if (!out_fileter_CustomTagList.Any(t => t.Id == eTag.Id))
                    {
                        out_fileter_CustomTagList.Add(eTag);
                    }
                }
                else
                {
                    out_fileter_CustomTagList.RemoveAll(t => t.Id == eTag.Id);
                }
            }

            //当前过滤条件
            if (out_fileter_CustomTagList.Count > 0)
            {
                // A local list that hides the field. It collects ids from both outbound candidate
                // lists, which is the same list instance after InitData, so Distinct removes the
                // doubles.
                List<string> Ids = new List<string>();
                tempFinal.ForEach(t =>
                {
                    if (!string.IsNullOrEmpty(t.Id))
                    {
                        Ids.Add(t.Id);
                    }
                });

                tempAccountNumberCardNumberStatics.ForEach(t =>
                {
                    if (!string.IsNullOrEmpty(t.Id))
                    {
                        Ids.Add(t.Id);
                    }
                });


                // Filters the candidate ids against the selected outbound tags through the tag
                // service.
                List<string> ResultIds =
                    CustomTagClient.Instance.TagFilterByTagValues(SystemContext.CurrentOpenedTaskId,
                        out_fileter_CustomTagList.MapToList<CustomTagModel>(), Ids.Distinct().ToList());

                var newTempFinal = tempFinal.Join(ResultIds, bankCard => bankCard.Id, keyValue => keyValue, (bankCard, keyValue) => bankCard).ToList();

                var newTotalTempFinal = tempAccountNumberCardNumberStatics.Join(ResultIds, bankCard => bankCard.Id, keyValue => keyValue,
                   (bankCard, keyValue) => bankCard).ToList();

                // Applied on the UI thread asynchronously. Note that tempFinal is shared with the
                // inbound filter, so it holds whichever direction was filtered last.
                BeginInvokeOnUIThread(() =>
                {
                    tempFinal = new List<BankCardStaticModel>(newTempFinal);
                    InitGridDataSrouce_Out(newTempFinal);
                    InitGridDataSrouce_All_Out(newTotalTempFinal);
                });
            }
            else
            {
                //重载所有
                InitGridDataSrouce_Out(RivalCardNumberStatics);
                // With no outbound tag selected, both outbound views return to the full merged
                // lists.
                InitGridDataSrouce_All_Out(AccountNumberCardNumberStatics);
            }


        }
        #endregion
        #endregion

        #region  百万万单位转换
        /// <summary>
        /// Formats an amount with two decimals. Values from 10000 up, or from -10000 down, are
        /// divided by 10000 and given the "万" suffix. Examples: 0 gives "0.00", 1234.5 gives
        /// "1234.50", 10000 gives "1.00万", 123456 gives "12.35万", -5000 gives "-5000.00" and -25000
        /// gives "-2.50万".
        /// </summary>
        public string ConvertToMoneyShow(decimal value)
        {
            if (value != decimal.Zero)
            {
                if (value < decimal.Zero)
                {
                    // The boundary is exclusive on the negative side: -9999.99 stays plain, while
                    // -10000 itself becomes "-1.00万".
                    if (value > -10000)
                    {
                        // Math.Round without a mode uses banker's rounding, so 1.005 becomes 1.00
                        // and 1.015 becomes 1.02. After rounding to two places, the "###0.00##"
                        // format always prints exactly two decimals, using the current culture's
                        // decimal separator.
                        var res = Math.Round(value, 2);
                        return res.ToString("###0.00##");
                    }
                    var res1 = Math.Round(value / 10000m, 2);
                    return res1.ToString("###0.00##") + "万";
                }

                if (value < 10000)
                {
                    var res = Math.Round(value, 2);
                    return res.ToString("###0.00##");
                }
                var res2 = Math.Round(value / 10000m, 2);
                return res2.ToString("###0.00##") + "万";
            }
            else
            {
                return "0.00";
            }
        }
        #endregion
        #region 导出

        /// <summary>
        ///调单账户 导出
        /// </summary>
        /// <param name="obj"></param>
        private void ExportRivalDataCommandExecuted(object obj)
        {
            //原始参数
            var param = obj as DataItemCollection;
            // Rows come from the grid's item collection cast to the statistics model. Cast throws
            // if any item is of another type. ToList never returns null, so only the empty case
            // triggers the message below.
            var Datas = param.Cast<BankCardStaticModel>().ToList();

            if (Datas == null || Datas.Count == 0)
            {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }


            // 创建保存
            string FilePath = "";
            // A WinForms save dialog restricted to .xls. The file name is read only after the user
            // confirms.
            var save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = "Excel文件|*.xls";
            //判定用户是否正确地点击了确定按钮
            if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The busy state is set before the worker starts, and the finally block clears it
                // whether the export succeeds or fails.
                var temp = "正在导出，请稍后...";
                BusyContent = temp;
                IsBusy = true;

                // The workbook is built and written on a thread-pool task, so the UI stays
                // responsive. Messages shown from inside the task are raised from that worker
                // thread.
                Task.Run(() =>
                {

                    try
                    {
                        FilePath = save.FileName;
                        // HSSFWorkbook writes the legacy binary .xls format, which matches the
                        // dialog filter.
                        HSSFWorkbook workbook = new HSSFWorkbook();
                        // With this flag false, the 15-column title set and the matching 15-value
                        // row list are used. Both lists must stay the same length and order,
                        // because CreateDataRow indexes them by column.
                        bool IsRivalNameStatic = false;
                        ISheet sheet = workbook.CreateSheet("来源去向分析");

                        //表头
                        ICellStyle styleHeader = CreateHeaderStyle(workbook);

                        ICellStyle style = CreateCellStyle(workbook);
                        HSSFCellStyle backgroudstyle = CreateCellBackgroundStyle(workbook);


                        // FileMode.Create truncates an existing file. If the file is locked, the
                        // exception reaches the catch below.
                        using (FileStream fs = new FileStream(FilePath, FileMode.Create))
                        {
                            Dictionary<int, int> cellMaxDic;
                            string[] titleArray;

                            // Maps each column index to the longest text length seen, in encoded
                            // bytes. It is filled by the header and every data row, then used to
                            // size the columns.
                            cellMaxDic = new Dictionary<int, int>();
                            if (!IsRivalNameStatic)
                            {
                                titleArray = new[] { "序号", "交易对手账卡号", "对手账户名称", "是否调单", "标签", "开户银行", "交易额", "交易笔数", "交易差额", "资金流入总额", "资金流入笔数", "资金流出总额", "资金流出笔数", "最早交易时间", "最后交易时间" };
                            }
                            else
                            {
                                titleArray = new[] { "序号", "对手账户名称", "交易额", "交易笔数", "交易差额", "资金流入总额", "资金流入笔数", "资金流出总额", "资金流出笔数", "外币交易额", "外币交易次数", "最早交易时间", "最后交易时间" };
                            }

                            // The header goes in row 0. Its titles also seed the width map, so a
                            // column is at least as wide as its title.
                            CreateHeaderRow(sheet, 0, titleArray, styleHeader, style, ref cellMaxDic);

                            //填充行
                            var counter = 0;
                            // One style object per export is shared by all data cells. Creating a
                            // style per cell would run into the file format's limit on the number
                            // of cell styles.
                            ICellStyle styleRivalDetailsItem = CreateCellStyle(workbook);
                            HSSFCellStyle styleRivalBackgroundDetailsItem = CreateCellBackgroundStyle(workbook);
                            Datas.ToList().ForEach(p =>
                            {
                                List<object> objList;
                                if (!IsRivalNameStatic)
                                {
                                    // Money columns go through GetRound2 and are written as text
                                    // cells. Counts are ints and become numeric cells. Dates are
                                    // formatted yyyy-MM-dd, and a null date leaves its cell empty
                                    // because CreateDataRow skips null values.
                                    objList = new List<object>
                                    {
                                        (++counter).ToString(),
                                        p.AccountNumber,
                                        p.AccountName,
                                        p.IsHaveImportFileRecord,
                                        p.TagObjectFilter,
                                        p.BankName,
                                        GetRound2(p.TrandMoney),
                                        p.TradeNumber,
                                        GetRound2(p.TrandBalance),
                                        GetRound2(p.TrandInMoney),
                                        p.TrandInCount,
                                        GetRound2(p.TrandOutMoney),
                                        p.TrandOutCount,
                                        p.FirstTradeDate?.ToString("yyyy-MM-dd"),
                                        p.LastTradeDate?.ToString("yyyy-MM-dd")

                                    };
                                }
                                else
                                {
                                    objList = new List<object>
                                    {
                                        (++counter).ToString(),
                                        p.AccountName,
                                        GetRound2(p.TrandMoney),
                                        p.TradeNumber,
                                        GetRound2(p.TrandBalance),
                                        GetRound2(p.TrandInMoney),
                                        p.TrandInCount,
                                        GetRound2(p.TrandOutMoney),
                                        p.TrandOutCount,
                                        GetRound2(p.TrandMoneyUSA),
                                        p.TradeNumberUSA,
                                        p.FirstTradeDate?.ToString("yyyy-MM-dd"),
                                        p.LastTradeDate?.ToString("yyyy-MM-dd")
                                    };
                                }
                                // Writes row counter using the shared title array and the width
                                // map, which is updated in place through ref.
                                CreateDataRow(workbook, sheet, counter, titleArray, objList, styleRivalBackgroundDetailsItem, styleRivalDetailsItem, ref cellMaxDic);
                            });

                            // Only columns whose longest text is over 5 bytes are resized. Width
                            // is in 1/256 of a character: a longest value of 19 bytes gives
                            // (19+1)*256 = 5120. The cap of 65000 stays below the sheet's
                            // 255-character column limit.
                            foreach (var item in cellMaxDic.Keys)
                            {
                                if (cellMaxDic[item] > 5)
                                {
                                    var maxWidth = (cellMaxDic[item] + 1) * 256;
                                    if (maxWidth > 65000) maxWidth = 65000;
                                    sheet.SetColumnWidth(item, maxWidth);
                                }
                            }

                            // The workbook is serialized into the open stream, which the using
                            // block then closes.
                            workbook.Write(fs);
                        }


                        ToolDialog.ShowInfo("文件导出成功");
                    }
                    catch (Exception ex)
                    {
                        // Detects a locked file by matching the localized system message text. On
                        // systems with another UI language the generic message is shown instead.
                        // Both paths log the exception.
                        if (ex.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                        {
                            ToolDialog.ShowInfo("文件已被打开,无法导出!");
                        }
                        else
                        {
                            ToolDialog.ShowInfo("导出异常!");
                        }
                        ExceptionHelper.CatchAndLog(ex);
                    }
                    finally
                    {
                        IsBusy = false;
                    }

                });

            }

        }

        /// <summary>
        /// 传入账户交易细节
        /// </summary>
        /// <param name="obj"></param>
        private void ShowOtherBankCardDetailsDirectionInCommandExecute(object obj)
        {
            // Opens the transaction detail between a merged row's ThisNo and its AccountNumber,
            // with direction 0. Arguments that are not a statistics model are ignored.
            if (obj != null)
            {
                var param = obj as BankCardStaticModel;
                if (param != null)
                {
                    var type = 4;
                    var personId1 = "";
                    var personId2 = "";
                    // After merging, ThisNo may hold several comma-joined numbers. It is passed on
                    // as a single value.
                    var bankCard0 = param.ThisNo.ToString();
                    var bankCard1 = param.AccountNumber;
                    // Unset criteria are sent as DateTime.MinValue and 0m rather than left out of
                    // the URI, so the receiving window gets all parameters either way.
                    var Begindate = DateTime.MinValue;
                    var endDate = DateTime.MinValue;
                    var startmoney = 0m;
                    var endmoney = 0m;
                    int direction = 0;
                    if (this.BeginTime != null)
                    {
                        Begindate = this.BeginTime.Value;
                    }
                    if (this.EndTime != null)
                    {
                        endDate = this.EndTime.Value;
                    }
                    if (BeginDealMoney != null)
                    {
                        startmoney = BeginDealMoney.Value;
                    }
                    if (EndDealMoney != null)
                    {
                        endmoney = EndDealMoney.Value;
                    }
                    // Values are interpolated straight into the query string. The dates use the
                    // current culture's default DateTime format. Type 4 and the two empty person
                    // ids are sent as fixed values.
                    NavigationService.OpenWindow<RsToolWindow>(
                     new Uri(
                         $"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={SystemContext.CurrentOpenedTaskId}&personid0={personId1}&personid1={personId2}&bankcard0={bankCard0}" +
                         $"&bankcard1={bankCard1}&begindate={Begindate}&enddate={endDate}&startmoney={startmoney}&endmoney={endmoney}&direction={direction}"));
                }
            }
        }

        /// <summary>
        /// 传出账户交易细节
        /// </summary>
        /// <param name="obj"></param>
        private void ShowOtherBankCardDetailsDirectionOutCommandExecute(object obj)
        {
            // Identical to the inbound variant except that direction is 1.
            if (obj != null)
            {
                var param = obj as BankCardStaticModel;
                if (param != null)
                {
                    var type = 4;
                    var personId1 = "";
                    var personId2 = "";
                    var bankCard0 = param.ThisNo.ToString();
                    var bankCard1 = param.AccountNumber;
                    var Begindate = DateTime.MinValue;
                    var endDate = DateTime.MinValue;
                    var startmoney = 0m;
                    var endmoney = 0m;
                    int direction = 1;
                    if (this.BeginTime != null)
                    {
                        Begindate = this.BeginTime.Value;
                    }
                    if (this.EndTime != null)
                    {
                        endDate = this.EndTime.Value;
                    }
                    if (BeginDealMoney != null)
                    {
                        startmoney = BeginDealMoney.Value;
                    }
                    if (EndDealMoney != null)
                    {
                        endmoney = EndDealMoney.Value;
                    }
                    NavigationService.OpenWindow<RsToolWindow>(
                     new Uri(
                         $"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={SystemContext.CurrentOpenedTaskId}&personid0={personId1}&personid1={personId2}&bankcard0={bankCard0}" +
                         $"&bankcard1={bankCard1}&begindate={Begindate}&enddate={endDate}&startmoney={startmoney}&endmoney={endmoney}&direction={direction}"));
                }
            }
        }
        /// <summary>
        /// 传入交易细节
        /// </summary>
        /// <param name="obj"></param>
        private void ShowBankCardDetailsDirectionInCommandExecute(object obj)
        {
            // The command parameter is turned into the account number with ToString, so the view
            // must pass the account identifier itself. The second card is left empty, so the
            // detail covers all counterparties of that account, with direction 0.
            if (obj != null)
            {
                var type = 4;
                var personId1 = "";
                var personId2 = "";
                var bankCard0 = obj.ToString();
                var bankCard1 = "";
                var Begindate = DateTime.MinValue;
                var endDate = DateTime.MinValue;
                var startmoney = 0m;
                var endmoney = 0m;
                int direction = 0;
                if (this.BeginTime != null)
                {
                    Begindate = this.BeginTime.Value;
                }
                if (this.EndTime != null)
                {
                    endDate = this.EndTime.Value;
                }
                if (BeginDealMoney != null)
                {
                    startmoney = BeginDealMoney.Value;
                }
                if (EndDealMoney != null)
                {
                    endmoney = EndDealMoney.Value;
                }
                // Builds the same detail URI layout as the row-based commands, with an empty
                // bankcard1.
                NavigationService.OpenWindow<RsToolWindow>(
                     new Uri(
                         $"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={SystemContext.CurrentOpenedTaskId}&personid0={personId1}&personid1={personId2}&bankcard0={bankCard0}" +
                         $"&bankcard1={bankCard1}&begindate={Begindate}&enddate={endDate}&startmoney={startmoney}&endmoney={endmoney}&direction={direction}"));
            }
        }

        /// <summary>
        /// 传出交易细节
        /// </summary>
        /// <param name="obj"></param>
        private void ShowBankCardDetailsDirectionOutCommandExecute(object obj)
        {
            // Outbound version of the single-account detail, sending direction 1.
            if (obj != null)
            {
                var type = 4;
                var personId1 = "";
                var personId2 = "";
                var bankCard0 = obj.ToString();
                var bankCard1 = "";
                var Begindate = DateTime.MinValue;
                var endDate = DateTime.MinValue;
                var startmoney = 0m;
                var endmoney = 0m;
                int direction = 1;
                if (this.BeginTime != null)
                {
                    Begindate = this.BeginTime.Value;
                }
                if (this.EndTime != null)
                {
                    endDate = this.EndTime.Value;
                }
                if (BeginDealMoney != null)
                {
                    startmoney = BeginDealMoney.Value;
                }
                if (EndDealMoney != null)
                {
                    endmoney = EndDealMoney.Value;
                }
                NavigationService.OpenWindow<RsToolWindow>(
                     new Uri(
                         $"tortavio://ShowBankCardDetailsViewModel?type={type}&taskid={SystemContext.CurrentOpenedTaskId}&personid0={personId1}&personid1={personId2}&bankcard0={bankCard0}" +
                         $"&bankcard1={bankCard1}&begindate={Begindate}&enddate={endDate}&startmoney={startmoney}&endmoney={endmoney}&direction={direction}"));
            }
        }

        /// <summary>
        /// Writes a title row at row index counter and sets starting column widths of 5 characters
        /// for column 0 and 10 for the others. It records each title's byte length in the width
        /// map.
        /// </summary>
        private void CreateHeaderRow(ISheet sheet, int counter, string[] titleArray, ICellStyle styleHeader, ICellStyle style, ref Dictionary<int, int> cellMaxDic, int skipColCount = 0)
        {


            IRow rowTitle = sheet.CreateRow(counter);

            for (int i = 0; i < titleArray.Length; i++)
            {
                ICell cell = rowTitle.CreateCell(i);

                cell.SetCellValue(titleArray[i]);
                if (i == 0)
                {
                    sheet.SetColumnWidth(i, 5 * 256);
                }
                else
                {
                    sheet.SetColumnWidth(i, 10 * 256);
                }

                // Titles containing "额" (amount columns) right-align, the rest center. Only the
                // style passed as style is changed here.
                if (titleArray[i].Contains("额"))
                {
                    style.Alignment = HorizontalAlignment.Right;
                }
                else
                {
                    style.Alignment = HorizontalAlignment.Center;
                }

                // With the default skipColCount of 0, every header cell gets styleHeader. With
                // skipColCount n, the first n columns get the plain style.
                if (i > skipColCount - 1)
                    cell.CellStyle = styleHeader;
                else
                    cell.CellStyle = style;

                // Measures text with Encoding.Default, so a character that takes several bytes in
                // that encoding counts as several. This roughly follows the wider display of such
                // characters.
                int colLen = Encoding.Default.GetByteCount(titleArray[i].ToString());
                if (!cellMaxDic.ContainsKey(i))
                {
                    cellMaxDic.Add(i, colLen);
                }
                else if (cellMaxDic[i] < colLen)
                {
                    cellMaxDic[i] = colLen;
                }

            }
            // Row height is in twentieths of a point, so 500 gives a 25-point header row.
            rowTitle.Height = 500;
        }

        private void CreateDataRow(HSSFWorkbook workbook, ISheet sheet, int counter, string[] titleArray,
            List<object> valueList, ICellStyle backgroudstyle, ICellStyle style, ref Dictionary<int, int> cellMaxDic, PersonStaticModel p = null)
        {
            // Creates data row counter and fills one cell per title. A null value leaves its cell
            // empty and unstyled, and does not affect the column width.
            IRow rowTitle = sheet.CreateRow(counter);
            // The cell style passed in by the caller is shared by all data rows.
            ICellStyle cellstyle = style;
            for (int i = 0; i < titleArray.Length; i++)
            {
                ICell cell = rowTitle.CreateCell(i);
                if (valueList[i] != null)
                {
                    // Alignment follows the title as in the header: amount columns right, others
                    // centered. It is set on the shared style objects just before this cell is
                    // styled.
                    if (titleArray[i].Contains("额"))
                    {
                        cellstyle.Alignment = HorizontalAlignment.Right;
                        backgroudstyle.Alignment = HorizontalAlignment.Right;
                    }
                    else
                    {
                        cellstyle.Alignment = HorizontalAlignment.Center;
                        backgroudstyle.Alignment = HorizontalAlignment.Center;
                    }

                    // The icon column, matched by the title "图标", embeds a picture instead of
                    // text. Without a person model the cell stays blank.
                    if (titleArray[i].Equals("图标"))
                    {
                        cell.SetCellValue("");
                        if (p == null)
                        {
                            continue;
                        }

                        byte[] icondata = null;
                        // A stored photo is downloaded by its Guid and read in one call for the
                        // full stream length. Otherwise a known icon key, or the "man" icon, is
                        // rendered through GetIconByte.
                        if (!String.IsNullOrEmpty(p.PersonTarget?.Photo))
                        {
                            using (var itemData = NewFileServiceProxy.Instance.DownloadFile(Guid.Parse(p.PersonTarget?.Photo)))
                            {
                                icondata = new byte[itemData.Length];
                                itemData.Read(icondata, 0, icondata.Length);
                                itemData.Close();
                            }
                        }
                        else if ((SystemContext.IconResource != null) && SystemContext.IconResource.Contains(p.PersonTarget?.Icon))
                        {
                            icondata = GetIconByte(p.PersonTarget?.Icon);
                        }
                        else
                        {
                            icondata = GetIconByte("man");
                        }

                        // A taller row, 40 points, gives the picture room.
                        rowTitle.Height = 800;

                        var pictureIdx = workbook.AddPicture(icondata, NPOI.SS.UserModel.PictureType.PNG);
                        HSSFCreationHelper helper = (HSSFCreationHelper)workbook.GetCreationHelper();
                        HSSFPatriarch patriarch = (HSSFPatriarch)sheet.CreateDrawingPatriarch();
                        HSSFClientAnchor anchor = (HSSFClientAnchor)helper.CreateClientAnchor();
                        // The picture is anchored from cell (i, counter) with a 50 by 15 offset to
                        // the top-left of the next cell, so it fills a single cell.
                        anchor.SetAnchor((short)i, counter, 50, 15, (short)(i + 1), counter + 1, 0, 0);
                        patriarch.CreatePicture(anchor, pictureIdx);

                        // The icon column's width entry is fixed at 8, so the resize loop widens
                        // it to (8+1)*256.
                        if (!cellMaxDic.ContainsKey(i))
                        {
                            cellMaxDic.Add(i, 8);
                        }
                        else
                        {
                            cellMaxDic[i] = 8;
                        }
                    }
                    else
                    {
                        int colLen = Encoding.Default.GetByteCount(valueList[i].ToString());
                        var type = valueList[i].GetType();
                        // Only double, decimal and int values are written as numbers. Strings,
                        // bools and any other type are written as text, which is why money
                        // formatted by GetRound2 lands as text.
                        if (type == typeof(double) || type == typeof(decimal) || type == typeof(int))
                        {
                            cell.SetCellValue(Convert.ToDouble(valueList[i]));
                        }
                        else
                        {
                            cell.SetCellValue(valueList[i].ToString());
                        }

                        if (!cellMaxDic.ContainsKey(i))
                        {
                            cellMaxDic.Add(i, colLen);
                        }
                        else if (cellMaxDic[i] < colLen)
                        {
                            cellMaxDic[i] = colLen;
                        }
                    }

                    if ((counter % 2) != 0)
                    {
                        cell.CellStyle = cellstyle;
                    }
                    else
                    {
                        cell.CellStyle = cellstyle;
                    }
                }
            }
        }

        /// <summary>
        /// A centered style with thin borders in palette color index 30 on all four sides and
        /// vertical centering. The export passes it as the background style.
        /// </summary>
        private HSSFCellStyle CreateCellBackgroundStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BottomBorderColor = 30;
            style.LeftBorderColor = 30;
            style.RightBorderColor = 30;
            style.TopBorderColor = 30;
            style.VerticalAlignment = VerticalAlignment.Center;
            return style;
        }

        /// <summary>
        /// The base data-cell style with the same alignment and border settings as
        /// CreateCellBackgroundStyle. Callers may change its alignment afterwards.
        /// </summary>
        private ICellStyle CreateCellStyle(HSSFWorkbook workbook)
        {
            ICellStyle style = workbook.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BottomBorderColor = 30;
            style.LeftBorderColor = 30;
            style.RightBorderColor = 30;
            style.TopBorderColor = 30;
            return style;
        }

        /// <summary>
        /// The header style: centered, solid fill in palette index 44, the same thin borders, and a
        /// bold font. FontHeight is in twentieths of a point, so 14*14 = 196 gives a 9.8-point
        /// font.
        /// </summary>
        private HSSFCellStyle CreateHeaderStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.FillForegroundColor = 44;
            style.FillPattern = FillPattern.SolidForeground;
            IFont font = workbook.CreateFont();
            font.FontHeight = 14 * 14;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BottomBorderColor = 30;
            style.LeftBorderColor = 30;
            style.RightBorderColor = 30;
            style.TopBorderColor = 30;
            font.IsBold = true;
            style.SetFont(font);
            return style;
        }
        /// <summary>
        /// Renders an icon from the IconResource dictionary into a 36 by 36 PNG. It loads the
        /// DataTemplate, finds its SvgCanvas, hosts it in a uniformly stretched Viewbox, lays it
        /// out and renders it at 96 DPI. Any failure is logged and an empty array is returned.
        /// </summary>
        private byte[] GetIconByte(string icon)
        {
            byte[] pngData = new byte[0];
            try
            {
                var viewbox = new Viewbox();
                var svgCanvas = VisualHelper.GetChild<SvgCanvas>(((DataTemplate)SystemContext.IconResource[icon]).LoadContent());
                viewbox.Child = svgCanvas;
                viewbox.Stretch = Stretch.Uniform;
                // The Viewbox needs an explicit measure, arrange and layout update before
                // rendering, because it is never placed in a window. Without them the bitmap would
                // render at zero size.
                viewbox.Measure(new System.Windows.Size(36, 36));
                viewbox.Arrange(new Rect(0, 0, 36, 36));
                viewbox.InvalidateArrange();
                viewbox.InvalidateMeasure();
                viewbox.UpdateLayout();
                var bitmap = new RenderTargetBitmap(36, 36, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);

                bitmap.Render(viewbox);

                using (var memoryStream = new MemoryStream())
                {

                    PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                    pngBitmapEncoder.Frames.Add(BitmapFrame.Create(bitmap));
                    // The PNG is encoded into memory, then the stream is rewound and copied into a
                    // byte array of exactly its length.
                    pngBitmapEncoder.Save(memoryStream);
                    pngData = new byte[memoryStream.Length];
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.Read(pngData, 0, pngData.Length);
                    memoryStream.Close();
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }



            return pngData;
        }

        /// <summary>
        /// Rounds to two places with banker's rounding and formats with at least two decimals. For
        /// example 1234.5678 becomes "1234.57", 7 becomes "7.00", and null gives "0.00".
        /// </summary>
        private string GetRound2(decimal? origianal)
        {
            if (origianal.HasValue)
            {
                return Math.Round(origianal.Value, 2).ToString("###0.00##");
            }
            else
            {
                return "0.00";
            }
        }
        #endregion

        #region 缓存不符合条件的账户 并加载标签 
        /// <summary>
        /// 传入
        /// </summary>
        private List<BankCardStaticModel> tempFinal = new List<BankCardStaticModel>();

        /// <summary>
        /// Attaches card-archive tags to child transactions by MasterAccount. Empty input, or a
        /// first child without a task id, returns early. The service call and the assignment run on
        /// an unawaited background task, so the models are changed after this method has returned.
        /// </summary>
        private static void LoadMasterBankCardTags(IEnumerable<BankCardFormDetailsModel> models)
        {
            if (models == null)
            {
                return;
            }

            if (models.Count() == 0)
            {
                return;
            }

            // The task id is taken from the first child only and applied to the whole batch.
            var taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }

            var cards = models.Select(t => t.MasterAccount).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                var tags = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (tags != null)
                {
                    // Each archive with a non-empty account number is matched against every child,
                    // so one archive can tag many rows. If several archives share an account
                    // number, the last one processed wins.
                    foreach (var tag in tags)
                    {
                        if (!string.IsNullOrEmpty(tag.AccountNumber))
                        {
                            foreach (var telInfo in models)
                            {
                                if (telInfo.MasterAccount == tag.AccountNumber)
                                {
                                    BankCardFormCardTagModel bankCardFormCardTagModel = new BankCardFormCardTagModel
                                    {
                                        Id = tag.Id,
                                        Account = tag.AccountNumber,
                                        TaskId = taskId
                                    };

                                    telInfo.MasterBankCardTagModel = bankCardFormCardTagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as LoadMasterBankCardTags, but it matches on OtherAccountNumber and fills
        /// OtherBankCardTagModel.
        /// </summary>
        private static void LoadOtherBankCardTags(IEnumerable<BankCardFormDetailsModel> models)
        {
            if (models == null)
            {
                return;
            }

            if (models.Count() == 0)
            {
                return;
            }

            var taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }

            var cards = models.Select(t => t.OtherAccountNumber).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                var tags = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (tags != null)
                {
                    foreach (var tag in tags)
                    {
                        if (!string.IsNullOrEmpty(tag.AccountNumber))
                        {
                            foreach (var telInfo in models)
                            {
                                if (telInfo.OtherAccountNumber == tag.AccountNumber)
                                {
                                    BankCardFormCardTagModel bankCardFormCardTagModel = new BankCardFormCardTagModel
                                    {
                                        Id = tag.Id,
                                        Account = tag.AccountNumber,
                                        TaskId = taskId
                                    };

                                    telInfo.OtherBankCardTagModel = bankCardFormCardTagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Attaches person-archive tags by AccountName. Empty names are excluded from the query,
        /// and archives without a name are never matched.
        /// </summary>
        private static void LoadPersonTags(IEnumerable<BankCardFormDetailsModel> models)
        {
            if (models == null)
            {
                return;
            }

            if (models.Count() == 0)
            {
                return;
            }

            var taskId = models.First().TaskId;

            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }

            // Distinct non-empty names are sent in one request for the batch.
            var personNames = models.Where(t => !string.IsNullOrEmpty(t.AccountName)).Select(t => t.AccountName).Distinct().ToList();

            Task.Factory.StartNew(() =>
            {
                var tags = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);

                if (tags != null)
                {
                    foreach (var tag in tags)
                    {
                        if (!string.IsNullOrEmpty(tag.Name))
                        {
                            foreach (var telInfo in models)
                            {
                                if (telInfo.AccountName == tag.Name)
                                {
                                    BankCardFormPersonTagModel bankCardFormPersonTagModel = new BankCardFormPersonTagModel
                                    {
                                        Id = tag.Id,
                                        PersonName = tag.Name,
                                        TaskId = taskId
                                    };
                                    telInfo.PersonTagModel = bankCardFormPersonTagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Attaches person-archive tags by OtherAccountName. Unlike LoadPersonTags, null or empty
        /// names are not filtered out of the query list. Only archives with a non-empty Name are
        /// matched, so rows without a name stay untagged.
        /// </summary>
        private static void LoadOtherPersonTags(IEnumerable<BankCardFormDetailsModel> models)
        {
            if (models == null)
            {
                return;
            }

            if (models.Count() == 0)
            {
                return;
            }
 
            var taskId = models.First().TaskId;

            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }

            var personNames = models.Select(t => t.OtherAccountName).Distinct().ToList();

            Task.Factory.StartNew(() =>
            {
                var tags = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);

                if (tags != null)
                {
                    foreach (var tag in tags)
                    {
                        if (!string.IsNullOrEmpty(tag.Name))
                        {
                            foreach (var telInfo in models)
                            {
                                if (telInfo.OtherAccountName == tag.Name)
                                {
                                    BankCardFormPersonTagModel bankCardFormPersonTagModel = new BankCardFormPersonTagModel
                                    {
                                        Id = tag.Id,
                                        PersonName = tag.Name,
                                        TaskId = taskId
                                    };

                                    telInfo.OtherPersonTagModel = bankCardFormPersonTagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Like LoadMasterBankCardTags, but it takes the task id from the caller and matches on
        /// AccountNumber, still writing into MasterBankCardTagModel.
        /// </summary>
        private static void LoadAccountNumberTags(IEnumerable<BankCardFormDetailsModel> models, string taskId)
        {
            if (models == null)
            {
                return;
            }

            if (models.Count() == 0)
            {
                return;
            }



            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }

            var codes = models.Select(t => t.AccountNumber).Distinct().ToList();

            Task.Factory.StartNew(() =>
            {
                var tags = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, codes);

                if (tags != null)
                {
                    foreach (var tag in tags)
                    {
                        if (!string.IsNullOrEmpty(tag.AccountNumber))
                        {
                            foreach (var telInfo in models)
                            {
                                if (telInfo.AccountNumber == tag.AccountNumber)
                                {
                                    BankCardFormCardTagModel bankCardFormCardTagModel = new BankCardFormCardTagModel
                                    {
                                        Id = tag.Id,
                                        Account = tag.AccountNumber,
                                        TaskId = taskId
                                    };

                                    telInfo.MasterBankCardTagModel = bankCardFormCardTagModel;
                                }
                            }
                        }
                    }
                }
            });
        }
        #endregion

        #region 卸载
        /// <summary>
        /// Removes the two tag-refresh handlers registered in the constructor, using the same
        /// method groups, so the event bus stops calling into this instance. The base class is
        /// disposed afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagFilterChangeEvent, RefreshTagFilter_Out);
            base.Dispose(disposing);
        }
        #endregion

    }





}
