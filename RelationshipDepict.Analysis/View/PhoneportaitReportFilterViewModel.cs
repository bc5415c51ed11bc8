/*
 * Collects the parameters for a Word call-record report on one phone number and produces that
 * report. InitParm fills the dialog's defaults from the phone's model.
 * ExportPhoneReportCommandExecute validates the inputs, asks for a .docx path and queries the
 * relationship service for statistics, call details and base-station analysis. It then has the
 * Create* builders turn that data into one parent table, four child tables and three chart models
 * for PrintHelps.PrintBills. The builders share the list fields that the export method fills.
 * Order matters: CreateChildJZCountData loads JzmDtosList, which CreateJZMTimeIntervalImgData
 * reads afterwards.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Analysis.View;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;
using RelationshipDepict.Analysis.Utils;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Registered as the view model behind PhoneportaitReportFilterView and shown as a fixed-size
    /// window. It holds the report settings the user edits, plus intermediate query results that
    /// live only for the duration of one export.
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(PhoneportaitReportFilterView))]
    public class PhoneportaitReportFilterViewModel : RsWindowBase
    {
        #region Field
        /// <summary>
        /// Analysis range that bounds the statistics query, the base-station query, the pie chart
        /// and the parent table's date columns.
        /// </summary>
        private DateTime? _beginTime;
        private DateTime? _endTime;
        /// <summary>
        /// Window of the 24-hour bubble chart; InitParm defaults it to the ten days up to the last
        /// call.
        /// </summary>
        private DateTime? _begin24HourTime;
        private DateTime? _end24HourTime;
        /// <summary>
        /// Optional range for the time-interval statistics; when both ends are null that query is
        /// skipped.
        /// </summary>
        private DateTime? _beginTimeIntervalTime;
        private DateTime? _endTimeIntervalTime;
        /// <summary>
        /// Top-N limit for the call-count table, and also for the time-interval table.
        /// </summary>
        private int? _phoneShowCount = 20;
        private int? _maxLongTimeShowCount = 20;
        private int? _timePercentShowCount = 20;
        private int? _jZMPercentShowCount = 20;
        /// <summary>
        /// Top-N limit for the base-station interval chart; values above 5 also grow that chart's
        /// height.
        /// </summary>
        private int? _jZMTimeIntervalShowCount = 10;
        private object _selectedComboBox;
        private PhonePortraitInfoModel _PhoneModel;
        /// <summary>
        /// Statistics rows for the analysis range, refreshed on each export and mapped into
        /// PhoneModelList.
        /// </summary>
        List<PhoneStaticDto> phoneDtoList;
        /// <summary>
        /// Contacts for the call-count and longest-call tables, rebuilt from phoneDtoList on each
        /// export.
        /// </summary>
        List<PhonePortraitInfoModel> PhoneModelList = new List<PhonePortraitInfoModel>();
        /// <summary>
        /// Contacts for the time-interval table; stays empty when no interval bound is set.
        /// </summary>
        List<PhonePortraitInfoModel> TimeIntervalList = new List<PhonePortraitInfoModel>();
        /// <summary>
        /// Base-station results written by CreateChildJZCountData and read later by
        /// CreateJZMTimeIntervalImgData, so the first must run before the second.
        /// </summary>
        List<PhoneJzmAnalysisDto> JzmDtosList = new List<PhoneJzmAnalysisDto>();
        List<PhoneDto> phoneDtoInList;
        List<PhoneDto> phoneDtoOutList;

        /// <summary>
        /// Every call detail of PhoneNO, unfiltered; the pie chart and bubble chart each filter it
        /// by their own date range.
        /// </summary>
        List<PhoneDetailsDto> PhoneDetailsLists;
        #endregion

        public PhoneportaitReportFilterViewModel()
        {
            // Fixed 340x450 window with no maximize, minimize or resize.
            this.Width = 340;
            this.Height = 450;
            this.CanMaxBox = false;
            this.CanMinBox = false;
            this.Name = "话单分析报告参数设置";
            this.ResizeMode = ResizeMode.NoResize;
            // Both commands take an unused parameter; cancel just closes the window.
            CancelCommand = new DelegateCommand(CancelExecute);
            ExportPhoneReportCommand = new DelegateCommand(ExportPhoneReportCommandExecute);
        }

        #region Property
        public string TaskID { get; set; }

        public string ObjectID { get; set; }

        public string PhoneNO { get; set; }

        /// <summary>
        /// 分析时间段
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
        /// 二十四小时图时间
        /// </summary>
        public DateTime? Begin24HourTime
        {
            get { return _begin24HourTime; }
            set
            {
                _begin24HourTime = value;
                OnPropertyChanged("Begin24HourTime");
            }
        }



        public DateTime? End24HourTime
        {
            get { return _end24HourTime; }
            set
            {
                _end24HourTime = value;
                OnPropertyChanged("End24HourTime");
            }
        }
        /// <summary>
        /// 时段分布图时间
        /// </summary>
        public DateTime? BeginTimeIntervalTime
        {
            get { return _beginTimeIntervalTime; }
            set
            {
                _beginTimeIntervalTime = value;
                OnPropertyChanged("BeginTimeIntervalTime");
            }
        }
        public DateTime? EndTimeIntervalTime
        {
            get { return _endTimeIntervalTime; }
            set
            {
                _endTimeIntervalTime = value;
                OnPropertyChanged("EndTimeIntervalTime");
            }
        }

        public int? PhoneShowCount
        {
            get { return _phoneShowCount; }
            set
            {
                _phoneShowCount = value;
                OnPropertyChanged("PhoneShowCount");
            }
        }

        public int? MaxLongTimeShowCount
        {
            get { return _maxLongTimeShowCount; }
            set
            {
                _maxLongTimeShowCount = value;
                OnPropertyChanged("MaxLongTimeShowCount");
            }
        }

        public int? TimePercentShowCount
        {
            get { return _timePercentShowCount; }
            set
            {
                _timePercentShowCount = value;
                OnPropertyChanged("TimePercentShowCount");
            }
        }

        public int? JZMPercentShowCount
        {
            get { return _jZMPercentShowCount; }
            set
            {
                _jZMPercentShowCount = value;
                OnPropertyChanged("JZMPercentShowCount");
            }
        }

        public int? JZMTimeIntervalShowCount
        {
            get { return _jZMTimeIntervalShowCount; }
            set
            {
                _jZMTimeIntervalShowCount = value;
                OnPropertyChanged("JZMTimeIntervalShowCount");
            }
        }

        public object SelectedComboBox
        {
            get { return _selectedComboBox; }
            set
            {
                _selectedComboBox = value;
                OnPropertyChanged("SelectedComboBox");
            }
        }

        public PhonePortraitInfoModel PhonedModel
        {
            get
            {
                return this._PhoneModel;
            }
            set
            {
                this._PhoneModel = value;
                OnPropertyChanged("PhonedModel");
            }
        }
        #endregion

        /// <summary>
        /// Reads "taskid", "phoneno" and "data" from the navigation parameters. When no model is
        /// passed as "data", or the value is not a PhonePortraitInfoModel, it loads the phone by
        /// task and number and maps it. It then derives the default date ranges from that model. A
        /// null dictionary leaves every property unset.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {

                if (param.ContainsKey("taskid"))
                {
                    TaskID = param["taskid"].ToString();
                }
                if (param.ContainsKey("phoneno"))
                {
                    PhoneNO = param["phoneno"].ToString();
                }

                if (param.ContainsKey("data"))
                {
                    PhonedModel = param["data"] as PhonePortraitInfoModel;
                }

                // A passed model takes priority; the service lookup uses TaskID and PhoneNO as
                // already read above.
                if (PhonedModel == null)
                {
                    var dto = RelationshipServiceProxy.Instance.GetPhoneByNO(TaskID, PhoneNO);

                    PhonedModel = PhonePortraitInfoModel.BindToModel(dto);
                }

                BeginTime = PhonedModel.FirstCallDate;
                EndTime = PhonedModel.LastCallDate;
                // The 24-hour window ends at the last call and starts ten days before it, at the
                // same time of day.
                Begin24HourTime = PhonedModel.LastCallDate.Value.AddDays(-10);
                End24HourTime = PhonedModel.LastCallDate;
            }
        }

        #region Command Definition

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand ExportPhoneReportCommand { get; set; }

        #region Command Implement 

        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }

        /// <summary>
        /// Checks the required fields first and shows a message for the first one that is missing.
        /// TimePercentShowCount and the interval range are not required. It then asks for a target
        /// file and, only if the user confirms, gathers data and writes the report. The window
        /// closes afterwards whether or not a file was chosen. Any exception in the try block is
        /// logged and shown in a dialog, and the window stays open.
        /// </summary>
        private void ExportPhoneReportCommandExecute(object obj)
        {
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

            if (!PhoneShowCount.HasValue)
            {
                ToolDialog.ShowInfo("通话次数统计显示位数不能为空！");
                return;
            }

            if (!MaxLongTimeShowCount.HasValue)
            {
                ToolDialog.ShowInfo("单次联系最长时间统计显示位数不能为空！");
                return;
            }
            if (!JZMPercentShowCount.HasValue)
            {
                ToolDialog.ShowInfo("移动基站次数显示位数不能为空！");
                return;
            }

            if (!JZMTimeIntervalShowCount.HasValue)
            {
                ToolDialog.ShowInfo("移动基站时段分布图显示位数不能为空！");
                return;
            }

            try
            {
                string fileAddress = "";

                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Word文件|*.docx";

                // Suggested name is the phone number, then the user in parentheses when known,
                // then the report suffix and ".docx". Without a user it is just the number plus
                // suffix.
                string FileName = PhonedModel.PhoneNO;
                if (!string.IsNullOrEmpty(PhonedModel.PhoneUser))
                {
                    FileName += "(" + PhonedModel.PhoneUser + ")";
                }
                FileName += "话单报告" + ".docx";
                saveFileDialog.FileName = FileName;

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    fileAddress = saveFileDialog.FileName;

                    Utils.PrintHelps printHelps = new Utils.PrintHelps();

                    //求占比数据
                    PhoneRelationSearchDto dto = new PhoneRelationSearchDto();
                    // One search object is used for both statistics queries. The interval bounds
                    // below overwrite the analysis bounds, so a bound that is not set keeps the
                    // analysis value. For example, setting only BeginTimeIntervalTime queries from
                    // that time up to EndTime.
                    dto.TaskId = TaskID;
                    dto.PhoneList = new List<string>() { this.PhoneNO };
                    if (BeginTime.HasValue)
                    {
                        dto.StartDateTime = BeginTime;
                    }
                    if (EndTime.HasValue)
                    {
                        dto.EndDateTime = EndTime;
                    }
                    phoneDtoList = RelationshipServiceProxy.Instance.GetPhoneStatistics(dto);

                    //时段分布統计
                    List<PhoneStaticDto> TimeIntervalDto = null;
                    if (BeginTimeIntervalTime.HasValue)
                    {
                        dto.StartDateTime = BeginTimeIntervalTime;
                    }
                    if (EndTimeIntervalTime.HasValue)
                    {
                        dto.EndDateTime = EndTimeIntervalTime;
                    }
                    // Runs the second query only when at least one interval bound is set;
                    // otherwise TimeIntervalDto stays null.
                    if (BeginTimeIntervalTime.HasValue || EndTimeIntervalTime.HasValue)
                    {
                        TimeIntervalDto = RelationshipServiceProxy.Instance.GetPhoneStatistics(dto);
                    }


                    //联系频率图数据
                    PhoneModelList = new List<PhonePortraitInfoModel>();
                    if (phoneDtoList != null)
                    {
                        foreach (var item in phoneDtoList)
                        {
                            var dtoModel = PhonePortraitInfoModel.BindToModel(item);
                            PhoneModelList.Add(dtoModel);
                        }

                        List<string> tagValues = new List<string>();
                        tagValues = phoneDtoList.Select(t => t.Id).ToList();

                        // Tags are looked up by contact Id in one call. Each returned tag set is
                        // attached to the first contact whose Id equals its tagValue, and tag sets
                        // that match no contact are ignored.
                        var tags = CustomTagClient.Instance.GetTagsByTagValues(TaskID, tagValues);

                        if (tags != null && tags.Count > 0)
                        {
                            foreach (var item in tags)
                            {
                                var m = PhoneModelList.FirstOrDefault(t => t.Id == item.tagValue);

                                if (m != null)
                                {
                                    m.TagObject = new TagsModel { Tags = new ObservableCollection<CustomTagModel>(item.Tags) };
                                }
                            }
                        }
                    }
                    //时段分布統计
                    TimeIntervalList = new List<PhonePortraitInfoModel>();
                    if (TimeIntervalDto != null)
                    {
                        foreach (var item in TimeIntervalDto)
                        {
                            var dtoModel = PhonePortraitInfoModel.BindToModel(item);
                            TimeIntervalList.Add(dtoModel);
                        }

                        List<string> tagValues = new List<string>();
                        tagValues = TimeIntervalDto.Select(t => t.Id).ToList();

                        var tags = CustomTagClient.Instance.GetTagsByTagValues(TaskID, tagValues);

                        if (tags != null && tags.Count > 0)
                        {
                            foreach (var item in tags)
                            {
                                var m = TimeIntervalList.FirstOrDefault(t => t.Id == item.tagValue);

                                if (m != null)
                                {
                                    m.TagObject = new TagsModel { Tags = new ObservableCollection<CustomTagModel>(item.Tags) };
                                }
                            }
                        }
                    }

                    // Loads all call details for the phone without a date filter; the chart
                    // builders apply their own ranges.
                    PhoneDetailsLists = RelationshipServiceProxy.Instance.GetPhoneDetailsList(TaskID, new List<string>() { this.PhoneNO });

                    DataSet ds = new DataSet();
                    // The child-table builders read PhoneModelList, TimeIntervalList and the show
                    // counts. CreateChildJZCountData also queries the base-station analysis and
                    // stores it in JzmDtosList.
                    var TableParent = CreateParentData();
                    var TableChildPhoneCount = CreateChildPhoneCountData();
                    var TableChildPhoneLongTime = CreateChildPhoneLongTimeData();
                    var TableChildJZCount = CreateChildJZCountData();
                    var TableChildPhoneTimeInterval = CreateChildPhoneTimeIntervalData();
                    // The parent table is passed to PrintBills on its own; only the four child
                    // tables go into the DataSet.
                    ds.Tables.Add(TableChildPhoneCount);
                    ds.Tables.Add(TableChildPhoneLongTime);
                    ds.Tables.Add(TableChildJZCount);
                    ds.Tables.Add(TableChildPhoneTimeInterval);

                    List<CharDataModel> cMs = new List<CharDataModel>();
                    // Chart models are added as pie, base-station interval and then bubble. Each
                    // one names the bookmark it targets through BookMarkKey.
                    var PhoneTimePercentImg = CreatePhoneTimePercentImgData();
                    cMs.Add(PhoneTimePercentImg);

                    var JZMTimeIntervalImg = CreateJZMTimeIntervalImgData();
                    cMs.Add(JZMTimeIntervalImg);

                    var DayHourTimeImg = CreateDayHourTimeImgData();
                    cMs.Add(DayHourTimeImg);

                    printHelps.PrintBills(TableParent, ds, "话单分析报告", fileAddress, cMs);
                }
                // This line is reached after a cancelled dialog too, so cancelling the save also
                // closes the settings window.
                this.Windowbase.Close();


            }
            catch (Exception exception)
            {
                LoggerHelper.ShowCommunicationError(exception, "");
                // The message box is marshalled to the UI thread.
                InvokeOnUIThread(() => { ToolDialog.ShowInfo(exception.Message); });
            }


        }

        /// <summary>
        /// 24小时次数统计图
        /// </summary>
        /// <returns></returns>
        private CharDataModel CreateDayHourTimeImgData()
        {
            // Builds bubble-chart data with one series per calendar day in the 24-hour window and
            // 24 points per series, one for each hour. Every point has y = 1, so the days appear
            // as rows and bubble size shows call volume. The result is a map from category label
            // to "x", "y" and "b" lists.
            CharDataModel Model = new CharDataModel
            {
                Title = " ",
                BookMarkKey = "DayHourTimeImg",
                CurrentChartType = Aspose.Words.Drawing.Charts.ChartType.Bubble,
                CurrentChartLegend = Aspose.Words.Drawing.Charts.LegendPosition.Left,
                Height = 80
            };

            PhoneRelationSearchDto dto = new PhoneRelationSearchDto();
            dto.TaskId = TaskID;
            dto.PhoneList = new List<string>() { this.PhoneNO };
            if (BeginTime.HasValue)
            {
                dto.StartDateTime = Begin24HourTime;
            }
            if (EndTime.HasValue)
            {
                dto.EndDateTime = End24HourTime;
            }

            // Keeps only details whose CallDate lies inclusively between Begin24HourTime and
            // End24HourTime. Both bounds must have values, or .Value throws.
            var PhoneDetailsLists24 = PhoneDetailsLists.Where(t => t.CallDate >= Begin24HourTime.Value && t.CallDate <= End24HourTime.Value).ToList();

            Dictionary<string, Dictionary<string, List<double>>> CategSeriMap = new Dictionary<string, Dictionary<string, List<double>>>();

            // Groups by the date part only, so all calls on one day fall into the same series
            // whatever their time.
            var PhoneDetailsLists24Group = PhoneDetailsLists24.GroupBy(t => t.CallDate.Value.Date);

            foreach (var item in PhoneDetailsLists24Group)
            {
                string CatgName = "";
                // The label is the date as yyyy-MM-dd, then a line break and the Chinese weekday
                // name added by the switch below.
                CatgName = item.Key.ToString("yyyy-MM-dd");

                var v = new Dictionary<string, List<double>>();

                switch (item.Key.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        CatgName += Environment.NewLine + "周一";
                        break;
                    case DayOfWeek.Tuesday:
                        CatgName += Environment.NewLine + "周二";
                        break;
                    case DayOfWeek.Wednesday:
                        CatgName += Environment.NewLine + "周三";
                        break;
                    case DayOfWeek.Thursday:
                        CatgName += Environment.NewLine + "周四";
                        break;
                    case DayOfWeek.Friday:
                        CatgName += Environment.NewLine + "周五";
                        break;
                    case DayOfWeek.Saturday:
                        CatgName += Environment.NewLine + "周六";
                        break;
                    case DayOfWeek.Sunday:
                        CatgName += Environment.NewLine + "周日";
                        break;
                    default:
                        break;
                }

                List<double> x = new List<double>();
                List<double> y = new List<double>();
                List<double> bulesize = new List<double>();   //自定义的圆圈大小

                var Items = item.ToList();

                // Hours 0 to 23 always give exactly 24 points, including hours without calls,
                // which get size 0.
                for (int i = 0; i < 24; i++)
                {
                    var count = Items.Count(t => t.CallDate.Value.Hour == i);

                    // Hour 0 is drawn at x = 0.5 and every other hour at its own value; for
                    // example, hour 3 is at x = 3.
                    if(i==0)
                    {
                        x.Add(i + 0.5);
                    }
                    else
                    {
                        x.Add(i);
                    }
                    
                    y.Add(1);
                    // Bubble size is four times the call count; for example, 3 calls at 9 o'clock
                    // give the point (9, 1) with size 12.
                    count = count * 4;
                    bulesize.Add(count);
                }

                v.Add("x", x);
                v.Add("y", y);
                v.Add("b", bulesize);

                // Each date occurs once after grouping, so labels are unique and Add does not hit
                // a duplicate key.
                CategSeriMap.Add(CatgName, v);
            }
            Model.Data = CategSeriMap;

            return Model;
        }

        /// <summary>
        /// 基站时段分布图
        /// </summary>
        /// <returns></returns>
        private CharDataModel CreateJZMTimeIntervalImgData()
        {
            // Builds a stacked-bar table for the busiest base stations. There is one row per time
            // band and one column per station, holding that station's call count in the band. It
            // reads JzmDtosList, so CreateChildJZCountData must already have run.
            CharDataModel Model = new CharDataModel
            {
                Title = " ",
                Data = new DataTable(),
                BookMarkKey = "JZMTimeIntervalImg",
                CurrentChartType = Aspose.Words.Drawing.Charts.ChartType.BarStacked,
                CurrentChartLegend = Aspose.Words.Drawing.Charts.LegendPosition.Top
            };
            DataTable table = new DataTable();
            table.Columns.Add("类型");
            // The bands cover hours 0-5, 6-11, 12-13, 14-19 and 20-23, so every hour falls into
            // exactly one band.
            string[] keys = new string[] { "0-6点", "6-12点", "12-14点", "14-20点", "20-24点" };

            // The height grows only past five stations; for example, a count of 10 gives 350.
            // Counts of 5 or less keep the model's default height.
            if (JZMTimeIntervalShowCount.Value > 5)
            {
                Model.Height = JZMTimeIntervalShowCount.Value * 35;
            }

            List<String> TimesColums = new List<string>();

            if (JzmDtosList != null && JzmDtosList.Count > 0)
            {
                // Keeps the N stations with the most calls, then adds them in ascending call order
                // below.
                var dataSteams = JzmDtosList.OrderByDescending(t => t.CallNumber).Take(JZMTimeIntervalShowCount.Value).ToList();

                Dictionary<string, double[]> dictValues = new Dictionary<string, double[]>();
                foreach (var item in dataSteams.OrderBy(t => t.CallNumber))
                {
                    // The label is the station code, or the name, a line break and the code when a
                    // different name exists. Labels become column names and dictionary keys, so
                    // two stations with the same label make the Add calls throw.
                    string colume = item.Jzm;
                    if (!string.IsNullOrEmpty(item.JzmName) && item.JzmName != item.Jzm)
                    {
                        colume = item.JzmName + Environment.NewLine + item.Jzm;
                    }

                    TimesColums.Add(colume);

                    // Counts the station's child call records per band by CallDate hour; for
                    // example, a call at 13:40 counts in 12-14点.
                    int value0 = item.Children.Where(t => t.CallDate.Value.Hour >= 0 && t.CallDate.Value.Hour < 6).Count();
                    int value1 = item.Children.Where(t => t.CallDate.Value.Hour >= 6 && t.CallDate.Value.Hour < 12).Count();
                    int value2 = item.Children.Where(t => t.CallDate.Value.Hour >= 12 && t.CallDate.Value.Hour < 14).Count();
                    int value3 = item.Children.Where(t => t.CallDate.Value.Hour >= 14 && t.CallDate.Value.Hour < 20).Count();
                    int value4 = item.Children.Where(t => t.CallDate.Value.Hour >= 20 && t.CallDate.Value.Hour < 24).Count();
                    table.Columns.Add(colume, typeof(double));
                    dictValues.Add(colume, new double[] { value0, value1, value2, value3, value4 });
                }

                // Transposes the per-station arrays into five rows: row i holds band i's count for
                // every station.
                for (int i = 0; i < keys.Count(); i++)
                {
                    DataRow dr = table.NewRow();
                    dr[0] = keys[i];
                    foreach (var item in dictValues)
                    {
                        dr[item.Key] = item.Value[i];
                    }
                    table.Rows.Add(dr);
                }
            }

            // Categories list the station labels in column order. With no base-station data the
            // table has only the 类型 column and no rows.
            Model.Categories = TimesColums.ToArray();
            Model.Data = table;

            return Model;
        }


        /// <summary>
        /// 通话时段占比
        /// </summary>
        /// <returns></returns>
        private CharDataModel CreatePhoneTimePercentImgData()
        {
            // Builds a single-row pie table holding the caller's call counts for the analysis
            // range, split into the same five hour bands. The data labels show category name and
            // percentage, separated by a line break, without the raw value.
            CharDataModel Model = new CharDataModel
            {
                Title = "通话时段占比统计图",
                BookMarkKey = "PhoneTimePercentImg",
                CurrentChartType = Aspose.Words.Drawing.Charts.ChartType.Pie3D,
                CurrentChartLegend = Aspose.Words.Drawing.Charts.LegendPosition.Right
            };

            DataTable table = new DataTable();

            Model.CurrentChartDataLabel = new ChartDataLabelModel
            {
                ShowValue = false,
                ShowPercentage = true,
                ShowCategoryName = true,
                ShowLeaderLines = false,
                ShowLegendKey = false,
                Separator = Environment.NewLine,
            };

            // Filters the call details to BeginTime..EndTime inclusive; both were validated before
            // export.
            var phoneDets = PhoneDetailsLists.Where(t => t.CallDate >= BeginTime.Value && t.CallDate <= EndTime.Value).ToList();

            int value0 = phoneDets.Where(t => t.CallDate.Value.Hour >= 0 && t.CallDate.Value.Hour < 6).Count();
            int value1 = phoneDets.Where(t => t.CallDate.Value.Hour >= 6 && t.CallDate.Value.Hour < 12).Count();
            int value2 = phoneDets.Where(t => t.CallDate.Value.Hour >= 12 && t.CallDate.Value.Hour < 14).Count();
            int value3 = phoneDets.Where(t => t.CallDate.Value.Hour >= 14 && t.CallDate.Value.Hour < 20).Count();
            int value4 = phoneDets.Where(t => t.CallDate.Value.Hour >= 20 && t.CallDate.Value.Hour < 24).Count();
            string[] keys = new string[] { "0-6点", "6-12点", "12-14点", "14-20点", "20-24点" };
            table.Columns.Add("类型");
            table.Columns.Add("0-6点", typeof(double));
            table.Columns.Add("6-12点", typeof(double));
            table.Columns.Add("12-14点", typeof(double));
            table.Columns.Add("14-20点", typeof(double));
            table.Columns.Add("20-24点", typeof(double));
            DataRow dr = table.NewRow();
            // The only row is labelled with the phone number; each band is one column, and the
            // band names are also passed as Categories.
            dr["类型"] = this.PhoneNO;
            dr["0-6点"] = value0;
            dr["6-12点"] = value1;
            dr["12-14点"] = value2;
            dr["14-20点"] = value3;
            dr["20-24点"] = value4;
            table.Rows.Add(dr);

            Model.Categories = keys;
            Model.Data = table;

            return Model;
        }

        /// <summary>
        /// 创建主表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateParentData()
        {
            // Builds the one-row parent table of report header fields. All columns are untyped, so
            // values are stored as given. PhoneUser and PhoneUserTitle stay null when no user is
            // known.
            DataTable dt = new DataTable("parent") { Columns = { "PhoneNO", "PhoneUser", "PhoneUserTitle", "CallsNumber", "TalkTimeString", "FirstCallDate", "LastCallDate", "SF", "ArchiveName", "RelationInfo", "PhoneShowCount", "MaxLongTimeShowCount", "TimePercentShowCount", "JZMPercentShowCount", "JZMTimeIntervalShowCount", "BeginTimeIntervalTime", "EndTimeIntervalTime" } };
            DataRow dr = dt.NewRow();
            dr["PhoneNO"] = this.PhonedModel.PhoneNO;
            if (!string.IsNullOrEmpty(PhonedModel.PhoneUser))
            {
                dr["PhoneUserTitle"] = "(" + PhonedModel.PhoneUser + ")";
                dr["PhoneUser"] = PhonedModel.PhoneUser;
            }
            dr["CallsNumber"] = this.PhonedModel.CallsNumber;
            dr["TalkTimeString"] = this.PhonedModel.TalkTimeString;
            // Dates show only yyyy-MM-dd of the analysis range, not the phone's own first and last
            // call.
            dr["FirstCallDate"] = BeginTime.Value.ToString("yyyy-MM-dd");
            dr["LastCallDate"] = EndTime.Value.ToString("yyyy-MM-dd");
            dr["SF"] = this.PhonedModel.SF;
            dr["ArchiveName"] = SystemContext.CurrentOpenedTaskName;
            dr["PhoneShowCount"] = PhoneShowCount;
            dr["MaxLongTimeShowCount"] = MaxLongTimeShowCount;
            dr["TimePercentShowCount"] = TimePercentShowCount;
            dr["JZMPercentShowCount"] = JZMPercentShowCount;
            dr["JZMTimeIntervalShowCount"] = JZMTimeIntervalShowCount;
            // An unset interval start is stored as DBNull; an unset end leaves its column empty.
            dr["BeginTimeIntervalTime"] = (object)BeginTimeIntervalTime ?? DBNull.Value;
            if (EndTimeIntervalTime.HasValue)
            {
                // The end is formatted as "~ " and the DateTime's default string, so it can follow
                // the start in the template.
                dr["EndTimeIntervalTime"] = string.Format("~ {0}", EndTimeIntervalTime);
            }
            string relationInfo = "";
            // Joins the possible owner from phone user data with the tag text. Each part carries
            // its source marker, and the tag part starts with a line break even when no owner text
            // comes before it.
            if (!string.IsNullOrEmpty(this.PhonedModel.MaybeOwner))
            {
                relationInfo += this.PhonedModel.MaybeOwner + "(来源于手机用户资料)";
            }
            if (this.PhonedModel.TagObject != null && this.PhonedModel.TagObject.ToString() != "")
            {
                relationInfo += Environment.NewLine + this.PhonedModel.TagObject.ToString() + "(来源于标签)";
            }
            dr["RelationInfo"] = relationInfo;

            dt.Rows.Add(dr);
            return dt;
        }

        /// <summary>
        /// 创建联络频次数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildPhoneCountData()
        {
            // Builds the top-N contacts by call count. Each row shows that contact's share of all
            // calls over every contact in PhoneModelList, not only the rows shown.
            DataTable dt = new DataTable("ChildPhoneCount");
            dt.Columns.Add("PhoneNO");
            dt.Columns.Add("PhoneUser");
            dt.Columns.Add("CallsNumber");
            dt.Columns.Add("CallsNumberPercent");
            dt.Columns.Add("SF");
            dt.Columns.Add("FirstCallDate");
            dt.Columns.Add("LastCallDate");
            dt.Columns.Add("RelationInfo");
            if (PhoneModelList != null)
            {
                // The denominator sums all contacts before Take is applied.
                decimal SumPhoneTimes = PhoneModelList.Sum(t => t.CallsNumber);

                var phonesc = PhoneModelList.OrderByDescending(t => t.CallsNumber).Take(PhoneShowCount.Value).ToList();

                if (phonesc != null && phonesc.Count > 0)
                {
                    foreach (var item in phonesc)
                    {
                        DataRow dr = dt.NewRow();
                        dr["PhoneNO"] = item.PhoneNO;
                        dr["PhoneUser"] = item.PhoneUser;
                        dr["CallsNumber"] = item.CallsNumber;
                        // Share is count ÷ total × 100, rounded to two decimals; for example, 1 of
                        // 3 calls gives "33.33%".
                        dr["CallsNumberPercent"] = string.Format("{0}%", Math.Round(((decimal)item.CallsNumber / SumPhoneTimes) * 100, 2));
                        dr["SF"] = item.SF;
                        dr["FirstCallDate"] = item.FirstCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        dr["LastCallDate"] = item.LastCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        string relationInfo = "";
                        // The relation text is built as in the parent table, from PhoneOwnerString
                        // and tags.
                        if (!string.IsNullOrEmpty(item.PhoneOwnerString))
                        {
                            relationInfo += item.PhoneOwnerString + "(来源于手机用户资料)";
                        }
                        if (item.TagObject != null && item.TagObject.ToString() != "")
                        {
                            relationInfo += Environment.NewLine + item.TagObject.ToString() + "(来源于标签)";
                        }
                        dr["RelationInfo"] = relationInfo;
                        dt.Rows.Add(dr);
                    }
                }
                else
                {
                    // When there are no contacts, a single blank row is added so the table is
                    // never empty.
                    DataRow dr = dt.NewRow();
                    dt.Rows.Add(dr);
                }

            }
            else
            {
                DataRow dr = dt.NewRow();
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 创建最长联系记录统计数据
        /// </summary>
        /// <returns></returns>
        private DataTable CreateChildPhoneLongTimeData()
        {
            // Builds the top-N contacts ranked by TalkTime, limited by MaxLongTimeShowCount. Each
            // row carries a formatted talk time, first and last call, and relation text.
            DataTable dt = new DataTable("ChildPhoneLongTime");

            dt.Columns.Add("PhoneNO");
            dt.Columns.Add("TalkTimeString");
            dt.Columns.Add("FirstCallDate");
            dt.Columns.Add("LastCallDate");
            dt.Columns.Add("FirstTradeDate");
            dt.Columns.Add("RelationInfo");
            if (PhoneModelList != null)
            {
                var phoneslt = PhoneModelList.OrderByDescending(t => t.TalkTime).Take(MaxLongTimeShowCount.Value).ToList();

                if (phoneslt != null && phoneslt.Count > 0)
                {
                    foreach (var item in phoneslt)

                    {
                        DataRow dr = dt.NewRow();
                        dr["PhoneNO"] = item.PhoneNO;
                        dr["TalkTimeString"] = item.TalkTimeString;
                        dr["FirstCallDate"] = item.FirstCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        dr["LastCallDate"] = item.LastCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        dr["RelationInfo"] = item.Tag;
                        string relationInfo = "";
                        // Same owner and tag text as the other tables; this value is what ends up
                        // in RelationInfo.
                        if (!string.IsNullOrEmpty(item.PhoneOwnerString))
                        {
                            relationInfo += item.PhoneOwnerString + "(来源于手机用户资料)";
                        }
                        if (item.TagObject != null && item.TagObject.ToString() != "")
                        {
                            relationInfo += Environment.NewLine + item.TagObject.ToString() + "(来源于标签)";
                        }
                        dr["RelationInfo"] = relationInfo;
                        dt.Rows.Add(dr);
                    }
                }
                else
                {
                    // A single blank row stands in when there are no contacts.
                    DataRow dr = dt.NewRow();
                    dt.Rows.Add(dr);
                }
            }
            else
            {
                DataRow dr = dt.NewRow();
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 创建基站次数数据
        /// </summary>
        private DataTable CreateChildJZCountData()
        {
            // Queries the base-station analysis for the phone over the analysis range and keeps it
            // in JzmDtosList for the interval chart. It then fills a table with the top-N stations
            // by call count. The percentage columns use the service's own CallNumberPer and
            // CallTimePer values, each with "%" appended.
            DataTable dt = new DataTable("ChildJZCount");
            dt.Columns.Add("Jzm");
            dt.Columns.Add("JzmName");
            dt.Columns.Add("CallsNumber");
            dt.Columns.Add("CallsNumberPercent");
            dt.Columns.Add("TalkTimePercent");
            dt.Columns.Add("FirstCallDate");
            dt.Columns.Add("LastCallDate");

            JzAnalysisSearchDto dto = new JzAnalysisSearchDto();
            dto.TaskId = TaskID;
            dto.Phone = PhoneNO;
            dto.StartDateTime = BeginTime;
            dto.EndDateTime = EndTime;
            JzmDtosList = RelationshipServiceProxy.Instance.GetJzAnalysis(dto);

            if (JzmDtosList != null)
            {
                // The ranking limit is JZMPercentShowCount, separate from the chart's
                // JZMTimeIntervalShowCount.
                var jzms = JzmDtosList.OrderByDescending(t => t.CallNumber).Take(JZMPercentShowCount.Value).ToList();

                if (jzms != null && jzms.Count > 0)
                {
                    foreach (var item in jzms)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Jzm"] = item.Jzm;
                        dr["JzmName"] = item.JzmName;
                        dr["CallsNumber"] = item.CallNumber;
                        dr["CallsNumberPercent"] = string.Format("{0}%", item.CallNumberPer);
                        dr["TalkTimePercent"] = string.Format("{0}%", item.CallTimePer);
                        dr["FirstCallDate"] = item.FirstCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        dr["LastCallDate"] = item.LastCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        dt.Rows.Add(dr);
                    }
                }
                else
                {
                    // A null or empty result gives one blank row.
                    DataRow dr = dt.NewRow();
                    dt.Rows.Add(dr);
                }

            }
            else
            {
                DataRow dr = dt.NewRow();
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private DataTable CreateChildPhoneTimeIntervalData()
        {
            // Builds the top contacts from the interval statistics, ranked by call count and
            // limited by PhoneShowCount, not by a limit of its own.
            DataTable dt = new DataTable("ChildPhoneTimeInterval");

            dt.Columns.Add("PhoneNO");
            dt.Columns.Add("CallsNumber");
            dt.Columns.Add("TalkTimeString");
            dt.Columns.Add("SF");
            dt.Columns.Add("FirstCallDate");
            dt.Columns.Add("LastCallDate");

            if (TimeIntervalList != null)
            {
                var phonesc = TimeIntervalList.OrderByDescending(t => t.CallsNumber).Take(PhoneShowCount.Value).ToList();

                if (phonesc != null && phonesc.Count > 0)
                {
                    foreach (var item in phonesc)
                    {
                        DataRow dr = dt.NewRow();
                        dr["PhoneNO"] = item.PhoneNO;
                        dr["CallsNumber"] = item.CallsNumber;
                        dr["TalkTimeString"] = item.TalkTimeString;
                        dr["SF"] = item.SF;
                        dr["FirstCallDate"] = item.FirstCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        dr["LastCallDate"] = item.LastCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        dt.Rows.Add(dr);
                    }
                }
                else
                {
                    // With no interval range set, TimeIntervalList is empty, so this single blank
                    // row is the only content.
                    DataRow dr = dt.NewRow();
                    dt.Rows.Add(dr);
                }

            }
            else
            {
                DataRow dr = dt.NewRow();
                dt.Rows.Add(dr);
            }
            return dt;
        }
        #endregion
        #endregion


    }
}
