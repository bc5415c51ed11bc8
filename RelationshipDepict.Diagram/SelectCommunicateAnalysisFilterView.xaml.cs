/*
 * Supplies the time-range and frequency filter for a communication analysis of a set of phone
 * numbers. The view model is built with a task ID and receives the phone list through InitParm
 * under the "targetlist" key. On Initialized it asks the relationship service, on a background
 * task, for the earliest and latest call dates of those numbers. Those dates become both the
 * selectable bounds (MinTime, MaxTime) and the initial begin and end times, and both date pickers
 * are enabled once the query finishes. The frequency bounds are only stored here, with a change
 * notification raised when they are set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using RelationshipDepict.Interface;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// SelectCommunicateAnalysisFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectCommunicateAnalysisFilterView : UserControl
    {
        public SelectCommunicateAnalysisFilterView()
        {
            this.InitializeComponent();
        }
    }

    /// <summary>
    /// The attribute links this view model to SelectCommunicateAnalysisFilterView.
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(SelectCommunicateAnalysisFilterView))]
    public class SelectCommunicateAnalysisFilterViewModel : HViewModelBase
    {
        #region Property

        /// <summary>
        /// 最小的联系时间
        /// </summary>
        private DateTime? _minTime;
        /// <summary>
        /// 最大的联系时间
        /// </summary>
        private DateTime? _maxTime;
        /// <summary>
        /// 开始时间可用
        /// </summary>
        private bool _beginTimeEnable;
        /// <summary>
        /// 结束时间可用
        /// </summary>
        private bool _endTimeEnable;
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime? _beginTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime? _endTime;

        /// <summary>
        /// 最小对话频次
        /// </summary>
        private int? _beginDealFrequency;
        /// <summary>
        /// 最大对话频次
        /// </summary>
        private int? _endDealFrequency;

        /// <summary>
        /// 任务ID
        /// </summary>
        private string taskID { get; set; }
        /// <summary>
        /// 手机号码列表
        /// </summary>
        private List<string> phonelist { get; set; }

        /// <summary>
        /// 最小的联系时间
        /// </summary>
        public DateTime? MinTime
        {
            get { return _minTime; }
            set { _minTime = value; this.OnPropertyChanged("MinTime"); }
        }

        /// <summary>
        /// 最大的联系时间
        /// </summary>
        public DateTime? MaxTime
        {
            get { return _maxTime; }
            set { _maxTime = value; this.OnPropertyChanged("MaxTime"); }
        }

        /// <summary>
        /// 开始时间可用
        /// </summary>
        public bool BeginTimeEnable
        {
            get { return _beginTimeEnable; }
            set { _beginTimeEnable = value; this.OnPropertyChanged("BeginTimeEnable"); }
        }

        /// <summary>
        /// 结束时间可用
        /// </summary>
        public bool EndTimeEnable
        {
            get { return _endTimeEnable; }
            set { _endTimeEnable = value; this.OnPropertyChanged("EndTimeEnable"); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? BeginTime
        {
            get { return _beginTime; }
            set
            {
                _beginTime = value;
                this.OnPropertyChanged("BeginTime");
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                this.OnPropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// 最小对话频次
        /// </summary>
        public int? BeginDealFrequency
        {
            get { return _beginDealFrequency; }
            set { _beginDealFrequency = value; this.OnPropertyChanged("BeginDealFrequency"); }
        }

        /// <summary>
        /// 最大对话频次
        /// </summary>
        public int? EndDealFrequency
        {
            get { return _endDealFrequency; }
            set { _endDealFrequency = value; this.OnPropertyChanged("EndDealFrequency"); }
        }
        #endregion


        /// <summary>
        /// The task ID is kept for the date query in Initialized.
        /// </summary>
        public SelectCommunicateAnalysisFilterViewModel(string taskID)
        {
            this.taskID = taskID;
        }

        /// <summary>
        /// The phone list is read only when the key exists. A value that is not a
        /// List&lt;string&gt; leaves it null, and Initialized then skips the query, so this must
        /// run before Initialized.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            if (param != null && param.ContainsKey("targetlist"))
            {
                this.phonelist = param["targetlist"] as List<string>;
            }
        }

        public override void Initialized()
        {
            // The work runs on a thread-pool task that is not awaited, so Initialized returns
            // before the dates arrive. Property change notifications are raised from that task.
            Task taskInit = Task.Factory.StartNew(() =>
            {
                DateTime? MinCallTime = null;
                DateTime? MaxCallTime = null;
                try
                {
                    // The service is called only for a non-empty phone list; otherwise both dates
                    // stay null.
                    if (this.phonelist != null && this.phonelist.Count > 0)
                    {
                        RelationshipDepict.Dto.RelationDateTime MinMaxTime = RelationshipServiceProxy.Instance.GetPhoneMinAndMaxCallDate(this.taskID, this.phonelist);
                        if (MinMaxTime != null)
                        {
                            MinCallTime = MinMaxTime.MinDateTime;
                            MaxCallTime = MinMaxTime.MaxDateTime;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message is copied out before posting, and the dispatcher shows it on the
                    // UI thread. The code after the catch still runs, leaving both dates null.
                    string message = ex.Message;
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(message)));
                    }
                }
                this.MinTime = MinCallTime;
                this.MaxTime = MaxCallTime;
                // Both pickers end up enabled whether or not a date was found; the checks only
                // avoid raising a change when a flag is already true.
                if (this.BeginTimeEnable == false)
                {
                    this.BeginTimeEnable = true;
                }
                if (this.EndTimeEnable == false)
                {
                    this.EndTimeEnable = true;
                }
                // Any earlier begin and end choice is overwritten with the full range, so the
                // filter initially covers every call of the listed numbers.
                this.BeginTime = MinCallTime;
                this.EndTime = MaxCallTime;
            });
        }
    }
}
