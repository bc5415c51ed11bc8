/*
 * Backs a fixed-size dialog that collects a date range, a trend granularity and seven row limits
 * for one bank account, then exports a Word analysis report for that account. InitParm loads the
 * limits from saved settings and takes the account from the passed parameters or from a service
 * lookup, then presets the range to the account's first and last trade dates. The export command
 * validates every input, asks for a .docx path and queries the account's counterparty statistics
 * three times: unfiltered, with direction 0 and with direction 1. It keeps the results in fields,
 * which the builder methods turn into a parent table, six child tables and up to two chart models
 * for PrintHelps.PrintBills. The fields are filled only during export, so the builders are
 * meaningful only after those queries have run.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using Aspose.Words.Drawing.Charts;
using Microsoft.Win32;
using Point = System.Windows.Point;
using ChartType = Aspose.Words.Drawing.Charts.ChartType;
using LegendPosition = Aspose.Words.Drawing.Charts.LegendPosition;
using RelationshipDepict.Diagram;
using RelationshipDepict.Analysis.Utils;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AccountportaitReportFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountportaitReportFilterView : System.Windows.Controls.UserControl
    {
        public AccountportaitReportFilterView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// AccountportaitReportFilterView.xaml 的交互逻辑
    /// </summary>
    [RegisterViewModelUrl(typeof(AccountportaitReportFilterView))]
    public class AccountportaitReportFilterViewModel : RsWindowBase
    {
        #region 属性，字段
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskID
        {
            // Set by InitParm from the "taskid" parameter and sent with every service query in the
            // export.
            get;
            set;
        }
        /// <summary>
        /// 对象ID
        /// </summary>
        public string ObjectID
        {
            // Not assigned or read anywhere in this class.
            get;
            set;
        }
        /// <summary>
        /// 银行账号
        /// </summary>
        public string AccountNumber
        {
            // Set from the "accountnumber" parameter; the export queries and the trend chart
            // filter on this value, while the file name and parent table use
            // BankCardModel.AccountNumber instead.
            get;
            set;
        }

        private DateTime? _beginTime;
        /// <summary>
        /// Start of the analysis range; raises change notification so the bound date picker updates
        /// when InitParm presets it, and every export query and the parent table's FirstTradeDate
        /// use it.
        /// </summary>
        public DateTime? BeginTime
        {
            get { return _beginTime; }
            set
            {
                _beginTime = value;
                OnPropertyChanged("BeginTime");
            }
        }

        private DateTime? _endTime;
        /// <summary>
        /// End of the analysis range, handled the same way as BeginTime; the parent table prints it
        /// as LastTradeDate in yyyy-MM-dd form.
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
        /// Row limits shown in the dialog: InitParm reads the ones saved in the analysis report
        /// settings (AnalysisReportSettingViewModel), these defaults stand where none is saved. The
        /// export refuses to run while any of them is empty.
        /// </summary>
        private int? _rivalShowCount = 10;
        /// <summary>
        /// Caps how many counterparties the rival chart shows, taken from the top by total traded
        /// amount.
        /// </summary>
        public int? RivalShowCount
        {
            get { return _rivalShowCount; }
            set
            {
                _rivalShowCount = value;
                OnPropertyChanged("RivalShowCount");
            }
        }

        private int? _personShowCount = 20;
        /// <summary>
        /// Caps the personal-account child table and also the number of periods kept for the trend
        /// chart.
        /// </summary>
        public int? PersonShowCount
        {
            get { return _personShowCount; }
            set 
            { 
                _personShowCount = value;
                OnPropertyChanged("PersonShowCount");
            }
        }

        private int? _companyShowCount = 20;
        public int? CompanyShowCount
        {
            get { return _companyShowCount; }
            set
            {
                _companyShowCount = value;
                OnPropertyChanged("CompanyShowCount");
            }
        }

        private int? _thirdPayShowCount = 20;
        public int? ThirdPayShowCount
        {
            get { return _thirdPayShowCount; }
            set
            {
                _thirdPayShowCount = value;
                OnPropertyChanged("ThirdPayShowCount");
            }
        }

        private int? _nullShowCount = 20;
        public int? NullShowCount
        {
            get { return _nullShowCount; }
            set
            {
                _nullShowCount = value;
                OnPropertyChanged("NullShowCount");
            }
        }

        private int? _inShowCount = 20;
        public int? InShowCount
        {
            get { return _inShowCount; }
            set
            {
                _inShowCount = value;
                OnPropertyChanged("InShowCount");
            }
        }

        private int? _outShowCount = 20;
        public int? OutShowCount
        {
            get { return _outShowCount; }
            set
            {
                _outShowCount = value;
                OnPropertyChanged("OutShowCount");
            }
        }

        /// <summary>
        /// Trend granularity bound to the combo box; CreatePersonStaticImgData maps 年 (year), 季度
        /// (quarter) and 月 (month) to trend types 0, 1 and 2, and any other text falls through to
        /// type 0.
        /// </summary>
        private string _selectedComboBox = "年";
        public string SelectedComboBox
        {
            get { return _selectedComboBox; }
            set
            {
                _selectedComboBox = value;
                OnPropertyChanged("SelectedComboBox");
            }
        }

        /// <summary>
        /// The account being reported on; its AccountNumber and BankCardUser build the default file
        /// name and the parent table header, and GetTagString turns it into the parent RelationInfo
        /// text.
        /// </summary>
        private BankCardStaticModel _BankCardModel;
        public BankCardStaticModel BankCardModel
        {
            get { return _BankCardModel; }
            set
            {
                _BankCardModel = value;
                OnPropertyChanged("BankCardModel");
            }
        }

        /// <summary>
        /// The options offered to the combo box; each entry must match one of the switch cases in
        /// CreatePersonStaticImgData to select its granularity.
        /// </summary>
        public List<string> _searchTypeList = new List<string>{"年", "季度", "月"};
        public List<string> SearchTypeList
        {
            get { return _searchTypeList; }
            set
            {
                _searchTypeList = value;
                OnPropertyChanged("SearchTypeList");
            }
        }
        #endregion

        /// <summary>
        /// Custom .NET format that groups thousands and shows two to four decimals, for example
        /// 1234567.5 becomes "1,234,567.50" and 0 becomes "0.00".
        /// </summary>
        public string MoneyFormString = "###,###0.00##";

        /// <summary>
        /// Counterparty statistics for the whole range, rebuilt as models on each export; the four
        /// type-filtered child tables and the rival chart all read this list.
        /// </summary>
        private List<BankCardStaticModel> bankDtoList = new List<BankCardStaticModel>();
        /// <summary>
        /// Statistics returned for Direction 0; only CreateChildIn reads them.
        /// </summary>
        private List<RelationshipDepict.Dto.BankCardStaticDto> bankDtoInList = new List<RelationshipDepict.Dto.BankCardStaticDto>();
        /// <summary>
        /// Statistics returned for Direction 1; only CreateChildOut reads them.
        /// </summary>
        private List<RelationshipDepict.Dto.BankCardStaticDto> bankDtoOutList = new List<RelationshipDepict.Dto.BankCardStaticDto>();

        public AccountportaitReportFilterViewModel()
        {
            // Fixed dialog size with no maximize, minimize or resize; both commands are wired here
            // so the view can bind to them as soon as it is created.
            this.Width = 340;
            this.Height = 410;
            this.CanMaxBox = false;
            this.CanMinBox = false;
            this.Name = "资金分析报告参数设置";
            this.ResizeMode = ResizeMode.NoResize;
            CancelCommand = new DelegateCommand(CancelExecute);
            ExportAccountReportCommand = new DelegateCommand(ExportAccountReportCommandExecute);
        }

        /// <summary>
        /// 参数初始化
        /// </summary>
        /// <param name="param"></param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Each limit passes its own current value as the second argument, so a limit keeps its
            // field default when ReadCount supplies nothing else; these reads happen even when
            // param is null.
            RivalShowCount = AnalysisReportSettingViewModel.ReadCount(nameof(RivalShowCount), RivalShowCount);
            PersonShowCount = AnalysisReportSettingViewModel.ReadCount(nameof(PersonShowCount), PersonShowCount);
            CompanyShowCount = AnalysisReportSettingViewModel.ReadCount(nameof(CompanyShowCount), CompanyShowCount);
            ThirdPayShowCount = AnalysisReportSettingViewModel.ReadCount(nameof(ThirdPayShowCount), ThirdPayShowCount);
            NullShowCount = AnalysisReportSettingViewModel.ReadCount(nameof(NullShowCount), NullShowCount);
            InShowCount = AnalysisReportSettingViewModel.ReadCount(nameof(InShowCount), InShowCount);
            OutShowCount = AnalysisReportSettingViewModel.ReadCount(nameof(OutShowCount), OutShowCount);
            // Without parameters TaskID, AccountNumber, BankCardModel and the date range stay
            // unset.
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    TaskID = param["taskid"].ToString();
                }
                if (param.ContainsKey("accountnumber"))
                {
                    AccountNumber = param["accountnumber"].ToString();
                }

                if (param.ContainsKey("data"))
                {
                    BankCardModel = param["data"] as BankCardStaticModel;
                }
                // When the caller passed no model under "data", or passed something that is not a
                // BankCardStaticModel, the account is fetched by TaskID and AccountNumber and
                // converted through the DTO mapping into a model.
                if (BankCardModel == null)
                {
                    var bank = RelationshipServiceProxy.Instance.GetBankCardInfoByNO(TaskID, AccountNumber);
                    BankCardModel = BankCardStaticModel.BindToModel(bank.MapTo<BankCardStaticDto>());
                }
                // Presets the range to the account's whole trading span; .Value requires both
                // trade dates to be present on the model.
                BeginTime = BankCardModel.FirstTradeDate.Value;
                EndTime = BankCardModel.LastTradeDate.Value;
            }
        }

        /// <summary>
        /// 关闭对话框
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// 导出报告
        /// </summary>
        public DelegateCommand ExportAccountReportCommand { get; set; }
        /// <summary>
        /// 关闭对话框
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes without exporting; nothing is saved.
            Windowbase.Close();
        }

        /// <summary>
        /// 导出报告
        /// </summary>
        /// <param name="obj"></param>
        private void ExportAccountReportCommandExecute(object obj)
        {
            // The checks run in this order and stop at the first empty field, so only one message
            // is shown per attempt and nothing is queried until every field has a value.
            if (!BeginTime.HasValue)
            {
                ToolDialog.ShowInfo("分析时间段开始时间不能为空！");
                return;
            }
            if (!EndTime.HasValue)
            {
                ToolDialog.ShowInfo("分析时间段结束时间不能为空！");
                return;
            }
            if (!RivalShowCount.HasValue) 
            {
                ToolDialog.ShowInfo("交易对手统计显示位数不能为空！");
                return;
            }
            if (!PersonShowCount.HasValue)
            {
                ToolDialog.ShowInfo("个人账户统计显示位数不能为空！");
                return;
            }
            if (!CompanyShowCount.HasValue)
            {
                ToolDialog.ShowInfo("公司账户统计显示位数不能为空！");
                return;
            }
            if (!ThirdPayShowCount.HasValue)
            {
                ToolDialog.ShowInfo("第三方支付统计显示位数不能为空！");
                return;
            }
            if (!NullShowCount.HasValue)
            {
                ToolDialog.ShowInfo("空账户统计显示位数不能为空！");
                return;
            }
            if (!InShowCount.HasValue)
            {
                ToolDialog.ShowInfo("流入统计显示位数不能为空！");
                return;
            }
            if (!OutShowCount.HasValue)
            {
                ToolDialog.ShowInfo("流出统计显示位数不能为空！");
                return;
            }
            try
            {
                string filePath = "";
                // Uses the Windows Forms save dialog, so the result is compared with
                // System.Windows.Forms.DialogResult.OK below.
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Word文件|*.docx";
                // Default name is the account number, then the user in brackets when there is one,
                // then 资产报告.docx; for account A and user U this gives "A(U)资产报告.docx", and without
                // a user "A资产报告.docx".
                string fileName = BankCardModel.AccountNumber;
                if (!string.IsNullOrEmpty(BankCardModel.BankCardUser))
                {
                    fileName = fileName + "(" + BankCardModel.BankCardUser + ")";
                }
                fileName += "资产报告.docx";
                saveFileDialog.FileName = fileName;
                // Nothing is queried or written unless the user confirms a path; the window still
                // closes below after a cancel.
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filePath = saveFileDialog.FileName;
                    PrintHelps printHelp = new PrintHelps();
                    // One search object is reused for all three statistics calls and carries this
                    // single account with the dialog's date range.
                    var search = new BankRelationSearchDto { TaskId = TaskID, BankCodeList = new List<string> { AccountNumber } };
                    if (BeginTime.HasValue)
                    {
                        search.StartDateTime = BeginTime;
                    }
                    if (EndTime.HasValue)
                    {
                        search.EndDateTime = EndTime;
                    }
                    // The first call runs before Direction is assigned, so it returns unsplit
                    // statistics; the two later calls mutate the same object, so this order must
                    // be kept.
                    var bankDtoList1 = RelationshipServiceProxy.Instance.GetBankCardStatistics(search);
                    search.Direction = 0;
                    bankDtoInList = RelationshipServiceProxy.Instance.GetBankCardStatistics(search);
                    search.Direction = 1;
                    bankDtoOutList = RelationshipServiceProxy.Instance.GetBankCardStatistics(search);
                   
                    // Rebuilt on every export so a second export in the same dialog does not keep
                    // rows from the first.
                    bankDtoList = new List<BankCardStaticModel>();
                    if (bankDtoList1 != null)
                    {
                        foreach (var item in bankDtoList1)
                        {
                            var model = BankCardStaticModel.BindToModel(item);
                            bankDtoList.Add(model);
                        }
                        List<string> tagvalueids = new List<string>();
                        // Only non-empty Ids are sent to the tag lookup; counterparties without an
                        // Id never receive tags.
                        tagvalueids = bankDtoList1.Where(t => !string.IsNullOrEmpty(t.Id)).Select(t => t.Id).ToList();
                        var cTags = CustomTagClient.Instance.GetTagsByTagValues(this.TaskID, tagvalueids);
                        if (cTags != null && cTags.Count > 0)
                        {
                            foreach (var item in cTags)
                            {
                                // Attaches each tag group to the first model whose Id equals its
                                // tagValue; groups with no matching model are ignored.
                                var temp = bankDtoList.FirstOrDefault(t => t.Id == item.tagValue);
                                if (temp != null)
                                {
                                    var model = new TagsModel();
                                    model.Tags = new ObservableCollection<CustomTagModel>(item.Tags);
                                    temp.TagObject = model;
                                }
                            }
                        }
                    }
                    // The parent table stays outside the DataSet and is passed separately; all six
                    // child tables are built from the fields filled above and added in a fixed
                    // order.
                    DataSet ds = new DataSet();
                    DataTable dt = CreateParentData();
                    DataTable dti = CreateChildPersonData();
                    DataTable dto = CreateChildCommpany();
                    DataTable dtt = CreateChildThirdPay();
                    DataTable dtn = CreateChildNull();
                    DataTable dti1 = CreateChildIn();
                    DataTable dto1 = CreateChildOut();
                    ds.Tables.Add(dti);
                    ds.Tables.Add(dto);
                    ds.Tables.Add(dtt);
                    ds.Tables.Add(dtn);
                    ds.Tables.Add(dti1);
                    ds.Tables.Add(dto1);
                    // A chart is added only when its builder returns data, so the list may hold
                    // zero, one or two models.
                    List<CharDataModel> charModels=new List<CharDataModel>();
                    var test = CreatePersonStaticImgData();
                    if (test != null)
                    {
                        charModels.Add(test);
                    }
                    var test2= CreateRivalStaticImgData();
                    if (test2 != null)
                    {
                        charModels.Add(test2);
                    }
                    // PrintHelps writes the .docx to the chosen path using the parent table, the
                    // child tables and the chart models.
                    printHelp.PrintBills(dt, ds, "资金分析报告", filePath, charModels);//生成文档
                }
                // Runs after a save or a cancel, but not after an exception, so a failed export
                // leaves the dialog open for another try.
                Windowbase.Close();
            }
            catch (Exception ex)
            {
                // The error is logged and its message shown through the UI thread.
                LoggerHelper.ShowCommunicationError(ex, "");
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    ToolDialog.ShowInfo(ex.Message);
                });
            }
        }

        /// <summary>
        /// Builds the stacked column trend chart for the account: one column per period with a
        /// positive total, and rows for outflow, inflow and total in units of 10,000. Returns null
        /// when no period qualifies.
        /// </summary>
        private CharDataModel CreatePersonStaticImgData()
        {
            CharDataModel charmodel = new CharDataModel { Title = "交易趋势统计图", Data = new DataTable(), BookMarkKey = "PersonStaticImg", CurrentChartType = ChartType.ColumnStacked, CurrentChartLegend = LegendPosition.Top };
            int x = 0;
            switch (SelectedComboBox)
            {
                case "年":
                    x = 0;
                    break;
                case "季度":
                    x = 1;
                    break;
                case "月":
                    x = 2;
                    break;
            }
            var searchDtoTotal = new BillTrendSearchDto()
            {
                TaskId = TaskID,
                Cards = new List<string> { AccountNumber },
                Type = x,
                StartDateTime = BeginTime,
                EndDateTime = EndTime
            };           

            // Keeps at most PersonShowCount periods, in the order the service returns them.
            var entityPageTotal = RelationshipServiceProxy.Instance.GetBillTrendStatistics(searchDtoTotal).Take(PersonShowCount.Value).ToList();

            List<string> categories = new List<string>();
            var current = new string[] { "出账(万)", "入账(万)", "总额(万)" };
            // The table is transposed for the chart: the first column holds series labels, and
            // each later column is one period whose name is also its category.
            DataTable ExcelDataTab = new DataTable();          
            //创建列
            ExcelDataTab.Columns.Add("类型");
            Dictionary<string, double[]> rivalInfos = new Dictionary<string, double[]>();
            foreach (var i in entityPageTotal)
            {
                // Periods whose total is zero or negative get no column at all.
                if(i.TradeMoneySum<=0) continue;
                string name = i.Year.ToString();
                // A year shows as the year alone, a quarter as "{Year}.{Quarter}季度" and a month as
                // "{Year}-{Month}月"; each name is both a column name and a dictionary key, so it
                // must differ between periods.
                if (x == 0)
                {
                    name = i.Year.ToString();
                }else if (x == 1)
                {
                    name = string.Format("{0}.{1}季度", i.Year, i.Quarter);
                }
                else if (x == 2)
                {
                    name = string.Format("{0}-{1}月", i.Year, i.Month);
                }
                ExcelDataTab.Columns.Add(name, typeof(double));
                // Amounts become units of 10,000 rounded to two places, for example an outflow of
                // 123456 becomes 12.35; the array order out, in, total matches the row labels in
                // current.
                double[] datas = new double[] { (double)Math.Round(i.TradeOutMoney / 10000, 2), (double)Math.Round(i.TradeInMoney / 10000, 2), (double)Math.Round(i.TradeMoneySum / 10000, 2) };
                rivalInfos.Add(name, datas);
                categories.Add(name);
            }

            // Writes three rows, and row j takes element j of every period's array.
            for (int j = 0; j < current.Count(); j++)
            {
                DataRow dr = ExcelDataTab.NewRow();

                dr[0] = current[j];

                foreach (var info in rivalInfos)
                {
                    dr[info.Key] = info.Value[j];
                }

                ExcelDataTab.Rows.Add(dr);
            }
            charmodel.Categories = categories.ToArray();
            charmodel.Data = ExcelDataTab;
            // Only the label column exists when no period had a positive total, and the null
            // return keeps the chart out of the report.
            if (ExcelDataTab.Columns.Count > 1)
            {
                return charmodel;
            }

            return null;         
        }
        /// <summary>
        /// Builds the stacked column counterparty chart from bankDtoList: the top RivalShowCount
        /// counterparties by total amount become columns, with rows for outflow, inflow and total
        /// in units of 10,000. Returns null when the list is empty or yields no column.
        /// </summary>
        private CharDataModel CreateRivalStaticImgData()
        {
            CharDataModel charmodel = new CharDataModel { Title = "交易对手统计图", Data = new DataTable(), BookMarkKey = "RivalStaticImg", CurrentChartType = ChartType.ColumnStacked, CurrentChartLegend = LegendPosition.Top, Height = 300 };

            DataTable ExcelDataTab = new DataTable();       
            List<string> categories = new List<string>();
            var current = new string[] { "出账(万)", "入账(万)", "总额(万)" };
            //创建列
            if (bankDtoList.Count > 0)
            {
                ExcelDataTab.Columns.Add("类型");
                // Counterparties without an account number are dropped before ranking, then the
                // rest are sorted by total traded amount, largest first.
                var first = bankDtoList.Where(t => !string.IsNullOrEmpty(t.AccountNumber)).OrderByDescending(t => t.TrandMoney);
                Dictionary<string, double[]> rivalInfos = new Dictionary<string, double[]>();
                foreach (var i in first.Take(RivalShowCount.Value).ToList())
                {
                    // The label is the account name, replaced by the card user when present; when
                    // both are empty it becomes the account number prefixed with a backtick.
                    string name = i.AccountName?.ToString();
                    if (!string.IsNullOrEmpty(i.BankCardUser))
                    {
                        name = i.BankCardUser;
                    }
                    if (string.IsNullOrEmpty(name))
                    {
                        name = !string.IsNullOrEmpty(i.AccountNumber) ? "`" + i.AccountNumber : " ";
                    }
                    // Counterparties that end up with the same label share one column, and their
                    // amounts are added together.
                    if (!rivalInfos.ContainsKey(name))
                    {
                        categories.Add(name);
                        ExcelDataTab.Columns.Add(name, typeof(double));
                        double[] datas = new double[] { (double)Math.Round(i.TrandOutMoney / 10000, 2), (double)Math.Round(i.TrandInMoney / 10000, 2), (double)Math.Round(i.TrandMoney / 10000, 2) };
                        rivalInfos.Add(name, datas);
                    }
                    else
                    {
                        // Each amount is rounded before it is added, so two entries labelled X
                        // with outflows of 10000 and 25000 give 1 + 2.5 = 3.5.
                        rivalInfos[name][0] = rivalInfos[name][0] + (double)Math.Round(i.TrandOutMoney / 10000, 2);
                        rivalInfos[name][1] = rivalInfos[name][1] + (double)Math.Round(i.TrandInMoney / 10000, 2);
                        rivalInfos[name][2] = rivalInfos[name][2] + (double)Math.Round(i.TrandMoney / 10000, 2);
                    }                   
                }
                for (int j = 0; j < current.Count(); j++)
                {
                    DataRow dr = ExcelDataTab.NewRow();

                    dr[0] = current[j];

                    foreach (var info in rivalInfos)
                    {
                        dr[info.Key] = info.Value[j];
                    }

                    ExcelDataTab.Rows.Add(dr);
                }
            }
            charmodel.Categories = categories.ToArray();
            charmodel.Data = ExcelDataTab;
            // A single remaining column means no counterparty was charted.
            if (ExcelDataTab.Columns.Count > 1)
            {
                return charmodel;
            }

            return null;
        }

        /// <summary>
        /// 创建父级数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateParentData()
        {
            // Builds the single-row "parent" table with the report's header fields; every column
            // is untyped, so counts and limits go in as their boxed values.
            DataTable dt = new DataTable("parent");
            dt.Columns.Add("BankCode");
            dt.Columns.Add("BankCardUser");
            dt.Columns.Add("BankCardUserTitle");
            dt.Columns.Add("TradeNumber");
            dt.Columns.Add("TrandMoneyShow");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("LastTradeDate");
            dt.Columns.Add("BankSource");
            dt.Columns.Add("ArchiveName");
            dt.Columns.Add("RelationInfo");
            dt.Columns.Add("RivalShowCount");
            dt.Columns.Add("PersonShowCount");
            dt.Columns.Add("CompanyShowCount");
            dt.Columns.Add("ThirdPayShowCount");
            dt.Columns.Add("NullShowCount");
            dt.Columns.Add("InShowCount");
            dt.Columns.Add("OutShowCount");

            DataRow row = dt.NewRow();
            row["BankCode"] = BankCardModel.AccountNumber;
            // Without a card user both user columns stay empty, so the header shows no bracketed
            // name.
            if (!string.IsNullOrEmpty(BankCardModel.BankCardUser))
            {
                row["BankCardUser"] = BankCardModel.BankCardUser;
                row["BankCardUserTitle"] = "(" + BankCardModel.BankCardUser + ")";
            }
            // Loads the account's individual transaction details over the same range to count and
            // total them.
            var search = new BankCardDetailsSearchDto();
            search.TaskId = TaskID;
            search.BeginDate = BeginTime;
            search.EndDate = EndTime;
            search.AccountList = new List<string> { AccountNumber };
                    
            var list1=RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(search);
            if(list1!=null)
            {
                // TradeNumber is the number of detail records, and TrandMoneyShow is their summed
                // MoneyCNY passed through ConvertToMoneyShow, for example 123456 becomes "12.35万";
                // when the query returns null both columns stay empty.
                row["TradeNumber"] =list1.Count;
                row["TrandMoneyShow"] = ConvertToMoneyShow(list1.Sum(t => (decimal)t.MoneyCNY));
            }         
            // The printed dates come from the dialog's range, not from the card's own trade dates.
            row["FirstTradeDate"] = BeginTime.Value.ToString("yyyy-MM-dd");
            row["LastTradeDate"] = EndTime.Value.ToString("yyyy-MM-dd");
            row["BankSource"] = "";
            row["ArchiveName"] = SystemContext.CurrentOpenedTaskName;
            // The row limits are written into the header so the report can state the limits that
            // were used.
            row["RivalShowCount"] = RivalShowCount;
            row["PersonShowCount"] = PersonShowCount;
            row["CompanyShowCount"] = CompanyShowCount;
            row["ThirdPayShowCount"] = ThirdPayShowCount;
            row["NullShowCount"] = NullShowCount;
            row["InShowCount"] = InShowCount;
            row["OutShowCount"] = OutShowCount;
            // Combines the account name from bank opening records with any attached tags.
            row["RelationInfo"] = GetTagString(BankCardModel);
            dt.Rows.Add(row);
            return dt;
        }
        /// <summary>
        /// 获取个人子表数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildPersonData()
        {
            // Builds the personal-counterparty table from bankDtoList; tagging rows with the card
            // user as well is specific to this table.
            DataTable dt = new DataTable("ChildPerson");
            dt.Columns.Add("BankCode");
            dt.Columns.Add("BankName");
            dt.Columns.Add("TradeNumber");
            dt.Columns.Add("TrandMoneyShow");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("LastTradeDate");
            dt.Columns.Add("MaxTrandMoneyShow");
            dt.Columns.Add("Tags");
            if (bankDtoList != null)
            {
                // Keeps rows whose type text is 个人 (personal), sorted by total traded amount,
                // largest first, and takes at most PersonShowCount; a limit of zero or less takes
                // nothing.
                var list = bankDtoList.Where(t => t.BankcardTagType == "个人").OrderByDescending(t => t.TrandMoney).ToList()
                    .Take(PersonShowCount.Value).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        DataRow row = dt.NewRow();
                        row["BankCode"] = item.AccountNumber;
                        row["BankName"] = item.AccountName;
                        row["TradeNumber"] = item.TradeNumber;
                        row["TrandMoneyShow"] = item.TrandMoney.ToString(MoneyFormString);
                        row["FirstTradeDate"] = item.FirstTradeDate;
                        row["MaxTrandMoneyShow"] = item.MaxTrandMoney.ToString(MoneyFormString);
                        // The tag text lists tags first, then the actual card user, one per line.
                        row["Tags"] = GetTagWithBankCardUserString(item);
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    // When nothing matches, one blank row is added so the table is never empty.
                    DataRow row = dt.NewRow();
                    dt.Rows.Add(row);
                }
            }
            else
            {
                DataRow row = dt.NewRow();
                dt.Rows.Add(row);
            }            
            return dt;
        }
        /// <summary>
        /// 获取公司子表数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildCommpany()
        {
            // Builds the company-counterparty table the same way as the personal one, filtered on
            // type 公司 (company) and limited by CompanyShowCount.
            DataTable dt = new DataTable("ChildCommpany");
            dt.Columns.Add("BankCode");
            dt.Columns.Add("BankName");
            dt.Columns.Add("TradeNumber");
            dt.Columns.Add("TrandMoneyShow");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("LastTradeDate");
            dt.Columns.Add("MaxTrandMoneyShow");
            dt.Columns.Add("Tags");
            if (bankDtoList != null)
            {
                // Sorted by total traded amount, largest first, and then cut to CompanyShowCount
                // rows.
                var list = bankDtoList.Where(t => t.BankcardTagType == "公司").OrderByDescending(t => t.TrandMoney).ToList()
                    .Take(CompanyShowCount.Value).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        DataRow row = dt.NewRow();
                        row["BankCode"] = item.AccountNumber;
                        row["BankName"] = item.AccountName;
                        row["TradeNumber"] = item.TradeNumber;
                        row["TrandMoneyShow"] = item.TrandMoney.ToString(MoneyFormString);
                        row["FirstTradeDate"] = item.FirstTradeDate;
                        row["MaxTrandMoneyShow"] = item.MaxTrandMoney.ToString(MoneyFormString);
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    DataRow row = dt.NewRow();
                    dt.Rows.Add(row);
                }
            }
            else
            {
                DataRow row = dt.NewRow();
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Builds the parent RelationInfo text from the bank-opening account name followed by the
        /// tag text on a new line, each with its source in brackets; with no account name the text
        /// starts with the line break.
        /// </summary>
        private string GetTagString(BankCardStaticModel bank)
        {
            string name = "";
            if (string.IsNullOrEmpty(bank.AccountName) == false)
            {
                name = name + bank.AccountName + "(来源于银行开户信息)";
            }
            // Relies on TagObject's string form, and tags are added only when that text is
            // non-empty.
            if (bank.TagObject != null && bank.TagObject.ToString() != "")
            {
                name = name + Environment.NewLine + bank.TagObject + "(来源于标签)";
            }
            return name;
        }
        /// <summary>
        /// Builds the personal-table tag text: tags marked 来源于标签 (from tags), then the card user
        /// marked 实际使用人 (actual user).
        /// </summary>
        private string GetTagWithBankCardUserString(BankCardStaticModel bank)
        {
            string name = "";
            if (bank.TagObject != null && bank.TagObject.ToString() != "")
            {
                name = bank.TagObject + "(来源于标签)";
            }
            if (bank.BankCardUser != null && bank.BankCardUser.ToString() != "")
            {
                // The line break is added only when both parts are present, so a single part never
                // gets a leading newline.
                if (name != "")
                {
                    name = name + Environment.NewLine;
                }
                name = name + bank.BankCardUser + "(实际使用人)";
            }
            return name;
        }

        /// <summary>
        /// 获取第三方子表数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildThirdPay()
        {
            // Builds the third-party-payment table, filtered on type 第三方支付 and limited by
            // ThirdPayShowCount, otherwise laid out like the company table.
            DataTable dt = new DataTable("ChildThirdPay");
            dt.Columns.Add("BankCode");
            dt.Columns.Add("BankName");
            dt.Columns.Add("TradeNumber");
            dt.Columns.Add("TrandMoneyShow");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("LastTradeDate");
            dt.Columns.Add("MaxTrandMoneyShow");
            dt.Columns.Add("Tags");
            if (bankDtoList != null)
            {
                // Sorted by total traded amount, largest first, and then cut to ThirdPayShowCount
                // rows.
                var list = bankDtoList.Where(t => t.BankcardTagType == "第三方支付").OrderByDescending(t => t.TrandMoney).ToList()
                    .Take(ThirdPayShowCount.Value).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        DataRow row = dt.NewRow();
                        row["BankCode"] = item.AccountNumber;
                        row["BankName"] = item.AccountName;
                        row["TradeNumber"] = item.TradeNumber;
                        row["TrandMoneyShow"] = item.TrandMoney.ToString(MoneyFormString);
                        row["FirstTradeDate"] = item.FirstTradeDate;
                        row["MaxTrandMoneyShow"] = item.MaxTrandMoney.ToString(MoneyFormString);
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    DataRow row = dt.NewRow();
                    dt.Rows.Add(row);
                }
            }
            else
            {
                DataRow row = dt.NewRow();
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// 获取空子表数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildNull()
        {
            // Builds the table for counterparties typed 空, limited by NullShowCount; unlike the
            // other type tables, it also shows inflow and outflow totals.
            DataTable dt = new DataTable("ChildNull");
            dt.Columns.Add("BankCode");
            dt.Columns.Add("BankName");
            dt.Columns.Add("TradeNumber");
            dt.Columns.Add("TrandMoneyShow");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("LastTradeDate");
            dt.Columns.Add("MaxTrandMoneyShow");
            dt.Columns.Add("TrandInMoneyShow");
            dt.Columns.Add("TrandOutMoneyShow");
            dt.Columns.Add("Tags");
            if (bankDtoList != null)
            {
                // Sorted by total traded amount, largest first, and then cut to NullShowCount
                // rows.
                var list = bankDtoList.Where(t => t.BankcardTagType == "空").OrderByDescending(t => t.TrandMoney).ToList()
                    .Take(NullShowCount.Value).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        DataRow row = dt.NewRow();
                        row["BankCode"] = item.AccountNumber;
                        row["BankName"] = item.AccountName;
                        row["TradeNumber"] = item.TradeNumber;
                        row["TrandMoneyShow"] = item.TrandMoney.ToString(MoneyFormString);
                        row["FirstTradeDate"] = item.FirstTradeDate;
                        row["MaxTrandMoneyShow"] = item.MaxTrandMoney.ToString(MoneyFormString);
                        row["TrandInMoneyShow"] = item.TrandInMoney.ToString(MoneyFormString);
                        row["TrandOutMoneyShow"] = item.TrandOutMoney.ToString(MoneyFormString);
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    DataRow row = dt.NewRow();
                    dt.Rows.Add(row);
                }
            }
            else
            {
                DataRow row = dt.NewRow();
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// 获取流入子表数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildIn()
        {
            // Builds the inflow table from the Direction 0 statistics: the top InShowCount
            // counterparties by inflow amount, with both trade dates and the balance.
            DataTable dt = new DataTable("ChildIn");
            dt.Columns.Add("BankCode");
            dt.Columns.Add("BankName");
            dt.Columns.Add("TradeNumber");
            dt.Columns.Add("TrandMoneyShow");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("LastTradeDate");
            dt.Columns.Add("MaxTrandMoneyShow");
            dt.Columns.Add("TrandInMoneyShow");
            dt.Columns.Add("TrandOutMoneyShow");
            dt.Columns.Add("TrandBalanceShow");
            dt.Columns.Add("Tags");
            if (bankDtoInList != null)
            {
                // Ranked by inflow rather than by total; the DTO amounts are nullable, and a null
                // amount sorts below any value.
                var list = bankDtoInList.OrderByDescending(t => t.TrandInMoney).ToList()
                    .Take(InShowCount.Value).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        DataRow row = dt.NewRow();
                        row["BankCode"] = item.AccountNumber;
                        row["BankName"] = item.AccountName;
                        row["TradeNumber"] = item.TradeNumber;
                        // GetValueOrDefault turns a missing amount into 0, which prints as "0.00".
                        row["TrandMoneyShow"] = item.TrandMoney.GetValueOrDefault().ToString(MoneyFormString);
                        row["FirstTradeDate"] = item.FirstTradeDate;
                        row["LastTradeDate"] = item.LastTradeDate;
                        row["MaxTrandMoneyShow"] = item.MaxTrandMoney.ToString(MoneyFormString);
                        row["TrandInMoneyShow"] = item.TrandInMoney.GetValueOrDefault().ToString(MoneyFormString);
                        row["TrandOutMoneyShow"] = item.TrandOutMoney.GetValueOrDefault().ToString(MoneyFormString);
                        row["TrandBalanceShow"] = item.TrandBalance.GetValueOrDefault().ToString(MoneyFormString);
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    DataRow row = dt.NewRow();
                    dt.Rows.Add(row);
                }
            }
            else
            {
                DataRow row = dt.NewRow();
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// 获取流出子表数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildOut()
        {
            // Builds the outflow table from the Direction 1 statistics: the top OutShowCount
            // counterparties by outflow amount, with the same columns as the inflow table.
            DataTable dt = new DataTable("ChildOut");
            dt.Columns.Add("BankCode");
            dt.Columns.Add("BankName");
            dt.Columns.Add("TradeNumber");
            dt.Columns.Add("TrandMoneyShow");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("LastTradeDate");
            dt.Columns.Add("MaxTrandMoneyShow");
            dt.Columns.Add("TrandInMoneyShow");
            dt.Columns.Add("TrandOutMoneyShow");
            dt.Columns.Add("TrandBalanceShow");
            dt.Columns.Add("Tags");
            if (bankDtoOutList != null)
            {
                // Ranked by outflow amount, largest first; missing amounts are printed as 0 below.
                var list = bankDtoOutList.OrderByDescending(t => t.TrandOutMoney).ToList()
                    .Take(OutShowCount.Value).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        DataRow row = dt.NewRow();
                        row["BankCode"] = item.AccountNumber;
                        row["BankName"] = item.AccountName;
                        row["TradeNumber"] = item.TradeNumber;
                        row["TrandMoneyShow"] = item.TrandMoney.GetValueOrDefault().ToString(MoneyFormString);
                        row["FirstTradeDate"] = item.FirstTradeDate;
                        row["LastTradeDate"] = item.LastTradeDate;
                        row["MaxTrandMoneyShow"] = item.MaxTrandMoney.ToString(MoneyFormString);
                        row["TrandInMoneyShow"] = item.TrandInMoney.GetValueOrDefault().ToString(MoneyFormString);
                        row["TrandOutMoneyShow"] = item.TrandOutMoney.GetValueOrDefault().ToString(MoneyFormString);
                        row["TrandBalanceShow"] = item.TrandBalance.GetValueOrDefault().ToString(MoneyFormString);
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    DataRow row = dt.NewRow();
                    dt.Rows.Add(row);
                }
            }
            else
            {
                DataRow row = dt.NewRow();
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// 转换为可显示的为金额
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ConvertToMoneyShow(decimal value)
        {
            // Zero returns null, which leaves the cell empty; any other value is shown as-is below
            // 10,000 in size, or otherwise in units of 10,000 with the 万 suffix.
            if (value != 0)
            {
                if (value < 0)
                {
                    // Negative values mirror the positive rule: -5000 comes back unchanged, while
                    // -25000 becomes -2.5 and prints as "-2.5万".
                    if (value > -10000)
                    {
                        return value.ToString();
                    }
                    else
                    {
                        var r = Math.Round(value / 10000, 2);
                        return r.ToString("###0.##") + "万";
                    }
                }
                else
                {
                    // Exactly 10000 already takes the 万 form and prints as "1万", because the
                    // "###0.##" format drops trailing zeros.
                    if (value < 10000)
                    {
                        return value.ToString();
                    }
                    return Math.Round(value / 10000, 2).ToString("###0.##") + "万";
                }
            }
            return null;
        }
    }
}
