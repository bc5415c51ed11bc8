/*
 * Holds the filter values for a fund analysis: a trade date range plus frequency and money bounds,
 * all exposed with change notifications for binding. InitParm takes the card list from the
 * "targetlist" entry, and Initialized then fetches the earliest and latest dates for those cards
 * from the relationship service. That result sets both the picker limits and the default selected
 * range. The view class beside it only loads its XAML.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// SelectFundAnalysisFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFundAnalysisFilterView : UserControl
    {
        /// <summary>
        /// This view has no logic beyond loading its XAML.
        /// </summary>
        public SelectFundAnalysisFilterView()
        {
            this.InitializeComponent();
        }
    }

    /// <summary>
    /// 资金分析条件：交易时间、笔数与金额范围，时间范围默认取所选账号的首末交易日期
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(SelectFundAnalysisFilterView))]
    public class SelectFundAnalysisFilterViewModel : HViewModelBase
    {
        private DateTime? _minTime;
        private DateTime? _maxTime;
        private bool _beginTimeEnable;
        private bool _endTimeEnable;
        private DateTime? _beginTime;
        private DateTime? _endTime;
        private int? _beginDealFrequency;
        private int? _endDealFrequency;
        private decimal? _beginDealMoney;
        private decimal? _endDealMoney;

        /// <summary>
        /// Set once by the constructor and passed to the service call with the card list.
        /// </summary>
        private string taskID { get; set; }
        /// <summary>
        /// Stays null unless InitParm finds a List&lt;string&gt; under "targetlist".
        /// </summary>
        private List<string> cardlist { get; set; }

        public DateTime? MinTime
        {
            get { return _minTime; }
            set { _minTime = value; this.OnPropertyChanged("MinTime"); }
        }

        public DateTime? MaxTime
        {
            get { return _maxTime; }
            set { _maxTime = value; this.OnPropertyChanged("MaxTime"); }
        }

        public bool BeginTimeEnable
        {
            get { return _beginTimeEnable; }
            set { _beginTimeEnable = value; this.OnPropertyChanged("BeginTimeEnable"); }
        }

        public bool EndTimeEnable
        {
            get { return _endTimeEnable; }
            set { _endTimeEnable = value; this.OnPropertyChanged("EndTimeEnable"); }
        }

        public DateTime? BeginTime
        {
            get { return _beginTime; }
            set { _beginTime = value; this.OnPropertyChanged("BeginTime"); }
        }

        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; this.OnPropertyChanged("EndTime"); }
        }

        /// <summary>
        /// The frequency and money bounds get no default here, so they stay null until a binding or
        /// caller sets them.
        /// </summary>
        public int? BeginDealFrequency
        {
            get { return _beginDealFrequency; }
            set { _beginDealFrequency = value; this.OnPropertyChanged("BeginDealFrequency"); }
        }

        public int? EndDealFrequency
        {
            get { return _endDealFrequency; }
            set { _endDealFrequency = value; this.OnPropertyChanged("EndDealFrequency"); }
        }

        /// <summary>
        /// 最低交易金额
        /// </summary>
        public decimal? BeginDealMoney
        {
            get { return _beginDealMoney; }
            set { _beginDealMoney = value; this.OnPropertyChanged("BeginDealMoney"); }
        }

        /// <summary>
        /// 最高交易金额
        /// </summary>
        public decimal? EndDealMoney
        {
            get { return _endDealMoney; }
            set { _endDealMoney = value; this.OnPropertyChanged("EndDealMoney"); }
        }

        public SelectFundAnalysisFilterViewModel(string taskID)
        {
            this.taskID = taskID;
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // A value of any other type under this key leaves cardlist null, so Initialized skips
            // the service call and all dates stay null.
            if (param != null && param.ContainsKey("targetlist"))
            {
                this.cardlist = param["targetlist"] as List<string>;
            }
        }

        public override void Initialized()
        {
            // Runs on a worker thread so the service call does not block the UI, and the property
            // change notifications below are raised from that thread.
            Task.Factory.StartNew(() =>
            {
                DateTime? minTradeTime = null;
                DateTime? maxTradeTime = null;
                if (this.cardlist != null && this.cardlist.Count > 0)
                {
                    // Asks for the earliest and latest dates across the given cards within this
                    // task.
                    RelationshipDepict.Dto.RelationDateTime minMaxTime = RelationshipServiceProxy.Instance.GetBankCardMinAndMaxCallDate(this.taskID, this.cardlist);
                    minTradeTime = minMaxTime.MinDateTime;
                    maxTradeTime = minMaxTime.MaxDateTime;
                }
                // The limits are set before the selected range so the pickers have their bounds
                // before their values arrive.
                this.MinTime = minTradeTime;
                this.MaxTime = maxTradeTime;
                // Both pickers are enabled even when no cards were given and every date is null.
                this.BeginTimeEnable = true;
                this.EndTimeEnable = true;
                // By default the selection covers the whole span, from the first trade date to the
                // last.
                this.BeginTime = minTradeTime;
                this.EndTime = maxTradeTime;
            });
        }
    }
}
