/*
 * Backs a window that lists bank cards with fast-in/fast-out fund movement, fetched from the
 * relationship service with filters picked in a separate selection window. OpenFastInOutCommand
 * opens that window, copies the chosen filters into the bound properties and calls InitData, while
 * SearchCommand reruns InitData with the current values. InitData rebuilds PersonRivalStaticList
 * from the service result, recomputing each card's totals from its detail rows, then starts
 * background lookups that attach card and person archive tags to those details. Checked rows can
 * be sent to the diagram through the message bus, and the grid's rows can be exported to an .xls
 * workbook written with NPOI on a worker task.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using SharpVectors.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    ///     资金快进快出界面
    /// </summary>
    [RegisterViewModelUrl(typeof(CapitalFastInOutView), "CapitalFastInOutViewModel")]
    public class CapitalFastInOutViewModel : RsWindowBase
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime? _beginTime;

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime? _endTime;

        /// <summary>
        /// 交易次数
        /// </summary>
        private int? _beginDealFrequency;

        /// <summary>
        /// 交易次数
        /// </summary>
        private int? _endDealFrequency;

        /// <summary>
        /// 交易金额
        /// </summary>
        private decimal? _beginDealMoney;

        /// <summary>
        /// 交易金额
        /// </summary>
        private decimal? _endDealMoney;

        /// <summary>
        /// 交易金额占比筛选
        /// </summary>
        private decimal? _inOutBlanceParcent;

        /// <summary>
        /// 交易差额筛选
        /// </summary>
        private decimal? _lowFilterMoney;

        /// <summary>
        /// 交易时间跨度筛选
        /// </summary>
        private int? _inOutTimeSpan;

        /// <summary>
        /// 账卡统计列表
        /// </summary>
        private ObservableCollection<BankCardStaticModel> _PersonRivalStaticList = new ObservableCollection<BankCardStaticModel>();

        /// <summary>
        /// 账卡统计数据
        /// </summary>
        private List<BankCardStaticModel> RivalCardNumberStatics = new List<BankCardStaticModel>();

        /// <summary>
        /// Sets the starting window size to 1040 by 600, allows maximizing, and binds each command
        /// to its handler before any view uses them.
        /// </summary>
        public CapitalFastInOutViewModel()
        {
            CanMaxBox = true;
            Width = 1040;
            Height = 600;
            CanMaxBox = true;
            OpenFastInOutCommand = new DelegateCommand(OpenFastInOutCommandExecute);
            SearchCommand = new DelegateCommand(SearchCommandExecute);
            ExportDataCommand = new DelegateCommand(ExportRivalDataCommandExecuted);
            DataToMapCommand = new DelegateCommand(DataToMapCommandExecute);
            IsCheckedAllBankCardCommand = new DelegateCommand(IsCheckedAllBankCardCommandExecute);
        }

        /// <summary>
        /// Each filter property raises PropertyChanged with its own name so bound inputs refresh;
        /// InitData reads BeginTime, EndTime, InOutBlanceParcent, InOutTimeSpan and LowFilterMoney
        /// when it builds the search request.
        /// </summary>
        public DateTime? BeginTime
        {
            get => _beginTime;
            set
            {
                _beginTime = value;
                OnPropertyChanged("BeginTime");
            }
        }

        public DateTime? EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                OnPropertyChanged("EndTime");
            }
        }

        public int? BeginDealFrequency
        {
            get => _beginDealFrequency;
            set
            {
                _beginDealFrequency = value;
                OnPropertyChanged("BeginDealFrequency");
            }
        }

        public int? EndDealFrequency
        {
            get => _endDealFrequency;
            set
            {
                _endDealFrequency = value;
                OnPropertyChanged("EndDealFrequency");
            }
        }

        public decimal? BeginDealMoney
        {
            get => _beginDealMoney;
            set
            {
                _beginDealMoney = value;
                OnPropertyChanged("BeginDealMoney");
            }
        }

        public decimal? EndDealMoney
        {
            get => _endDealMoney;
            set
            {
                _endDealMoney = value;
                OnPropertyChanged("EndDealMoney");
            }
        }

        public decimal? InOutBlanceParcent
        {
            get => _inOutBlanceParcent;
            set
            {
                _inOutBlanceParcent = value;
                OnPropertyChanged("InOutBlanceParcent");
            }
        }

        public decimal? LowFilterMoney
        {
            get => _lowFilterMoney;
            set
            {
                _lowFilterMoney = value;
                OnPropertyChanged("LowFilterMoney");
            }
        }

        public int? InOutTimeSpan
        {
            get => _inOutTimeSpan;
            set
            {
                _inOutTimeSpan = value;
                OnPropertyChanged("InOutTimeSpan");
            }
        }

        /// <summary>
        /// Card numbers that limit the search: handed to the selection window inside its dto,
        /// replaced by the list that window returns, and sent to the service as cardNos.
        /// </summary>
        public List<string> CodeList { get; set; }

        public DelegateCommand IsCheckedAllBankCardCommand { get; set; }

        /// <summary>
        ///     资金快进快出命令
        /// </summary>
        public DelegateCommand OpenFastInOutCommand { get; set; }

        /// <summary>
        ///     查询命令
        /// </summary>
        public DelegateCommand SearchCommand { get; set; }

        /// <summary>
        ///     导出对手分析统计数据命令
        /// </summary>
        public DelegateCommand ExportDataCommand { get; set; }

        /// <summary>
        /// 数据上图命令
        /// </summary>
        public DelegateCommand DataToMapCommand { get; set; }

        /// <summary>
        /// 添加标签
        /// </summary>
        public DelegateCommand AddTagsCommand { get; set; }

        /// <summary>
        /// 账卡统计列表
        /// </summary>
        public ObservableCollection<BankCardStaticModel> PersonRivalStaticList
        {
            get => _PersonRivalStaticList;
            set
            {
                _PersonRivalStaticList = value;
                OnPropertyChanged("PersonRivalStaticList");
            }
        }

        /// <summary>
        /// The view passes the header checkbox state as the parameter; anything that is not a boxed
        /// bool is ignored, and otherwise every row in the current list gets the same IsChecked
        /// value.
        /// </summary>
        private void IsCheckedAllBankCardCommandExecute(object obj)
        {
            if (obj is bool)
            {
                var isChecked = (bool)obj;
                // ToList copies the rows into a List so ForEach can be used; the row objects
                // themselves are the ones bound to the grid, so the change shows at once.
                PersonRivalStaticList?.ToList().ForEach(T => T.IsChecked = isChecked);
            }
        }

        /// <summary>
        ///     初始化
        /// </summary>
        public void InitData()
        {
            // Any exception from the service call or the mapping is caught at the end and shown
            // through LoggerHelper, leaving whatever lists were already reassigned in place.
            try
            {
                // The request carries the current task id, the card list and the ratio, time-span,
                // low-amount and date filters taken from the properties.
                var fastInOut = new FastInOutSearcherDto
                {
                    taskId = SystemContext.CurrentOpenedTaskId,
                    cardNos = CodeList,
                    inOutblance = InOutBlanceParcent,
                    inOutTimeSpan = InOutTimeSpan,
                    lowFilterMoney = LowFilterMoney,
                    FirstCallDate = BeginTime,
                    LastCallDate = EndTime
                };
                // The result has two parts used below: StaticList with one summary per card, and
                // Childs, a dictionary from account number to that card's detail rows.
                var dto = RelationshipServiceProxy.Instance.GetBankBillFastInOutAnalysisForTactics(fastInOut);

                // Both lists are replaced rather than cleared, so a new search never mixes rows
                // from an earlier one; the empty bound list also clears the grid while the loop
                // runs.
                RivalCardNumberStatics = new List<BankCardStaticModel>();
                PersonRivalStaticList = new ObservableCollection<BankCardStaticModel>();
                // A summary is kept only when its AccountNumber is non-empty, appears as a key in
                // Childs, and maps to at least one detail row; other cards never reach the grid.
                foreach (var item in dto.StaticList)
                {
                    var bankcard = item.MapTo<BankCardStaticModel>();
                    if (item.Children == null) item.Children = new List<BankCardDetailsDto>();
                    // 获得账卡下的数据
                    List<BankCardFormDetailsModel> detailslist;
                    if (!string.IsNullOrEmpty(item.AccountNumber) && dto.Childs.ContainsKey(item.AccountNumber))
                    {
                        // Distinct removes duplicate detail rows according to the model's own
                        // equality, and the details are then ordered by TradeDate for display and
                        // export.
                        detailslist = dto.Childs[item.AccountNumber].MapToList<BankCardFormDetailsModel>().Distinct().ToList();

                        if (detailslist.Count > 0)
                        {
                            bankcard.Children = new ObservableCollection<BankCardFormDetailsModel>(detailslist.OrderBy(T => T.TradeDate));
                            if (bankcard.Children != null)
                            {
                                // The totals mapped from the summary are overwritten here with
                                // values recalculated from the detail rows, so the grid always
                                // agrees with the children it shows.
                                bankcard.TradeNumber = bankcard.Children.Count();
                                bankcard.TrandMoney = (decimal)bankcard.Children.Sum(t => t.MoneyCNY);
                                // A row is an inflow when this card is the master account with
                                // direction 0, or the counterparty with direction 1; because &&
                                // binds tighter than ||, each side of the || is one such pair. For
                                // example, rows of 100 in and 30 out give TrandInMoney 100,
                                // TrandOutMoney 30 and TrandBalance 70.
                                bankcard.TrandInCount = bankcard.Children.Where(t => t.MasterAccount == item.AccountNumber && t.TradeDirection == 0 || t.OtherAccountNumber == item.AccountNumber && t.TradeDirection == 1).Count();
                                bankcard.TrandInMoney = (decimal)bankcard.Children.Where(t => t.MasterAccount == item.AccountNumber && t.TradeDirection == 0 || t.OtherAccountNumber == item.AccountNumber && t.TradeDirection == 1).Sum(t => t.MoneyCNY);
                                // Outflows use the mirrored rule: this card as master with
                                // direction 1, or as counterparty with direction 0; rows matching
                                // neither pair count in TradeNumber but in neither direction.
                                bankcard.TrandOutCount = bankcard.Children.Where(t => t.MasterAccount == item.AccountNumber && t.TradeDirection == 1 || t.OtherAccountNumber == item.AccountNumber && t.TradeDirection == 0).Count();
                                bankcard.TrandOutMoney = (decimal)bankcard.Children.Where(t => t.MasterAccount == item.AccountNumber && t.TradeDirection == 1 || t.OtherAccountNumber == item.AccountNumber && t.TradeDirection == 0).Sum(t => t.MoneyCNY);
                                bankcard.TrandBalance = bankcard.TrandInMoney - bankcard.TrandOutMoney;
                            }
                            RivalCardNumberStatics.Add(bankcard);
                        }
                    }
                    else
                    {
                        detailslist = new List<BankCardFormDetailsModel>();
                    }
                }

                // The bound list is assigned once, after the loop, so the grid receives the
                // finished set in one PropertyChanged notification.
                PersonRivalStaticList = new ObservableCollection<BankCardStaticModel>(RivalCardNumberStatics);
                // Each tag loader starts its own background task and returns at once, so InitData
                // finishes before tags arrive; they are written into the same detail objects held
                // by the grid rows.
                foreach (BankCardStaticModel item in RivalCardNumberStatics)
                {
                    LoadMasterBankCardTags(item.Children);
                    LoadOtherBankCardTags(item.Children);
                    LoadPersonTags(item.Children);
                    LoadOtherPersonTags(item.Children);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }

        /// <summary>
        /// 数据上图命令执行事件
        /// </summary>
        /// <param name="obj"></param>
        private void DataToMapCommandExecute(object obj)
        {
            //上图卡券号
            List<string> otherGotoMap = new List<string>();
            // Only checked rows with an account number contribute, and their detail rows are
            // flattened into one list.
            var selectDetials = PersonRivalStaticList.Where(t => t.IsChecked && !string.IsNullOrEmpty(t.AccountNumber)).SelectMany(t => t.Children).ToList();
            // Master accounts and non-empty counterparty accounts are each de-duplicated on their
            // own and then appended, so a number found in both sets appears twice in the published
            // list.
            otherGotoMap = selectDetials.Select(t => t.MasterAccount).Distinct().ToList();
            var otherAccount = selectDetials.Where(t => !string.IsNullOrEmpty(t.OtherAccountNumber)).Select(t => t.OtherAccountNumber).Distinct().ToList();
            otherGotoMap.AddRange(otherAccount);
            // Nothing checked, or checked rows without details, yield an empty list; the user is
            // told to select data and nothing is published.
            if (otherGotoMap == null || otherGotoMap.Count <= 0)
            {
                ToolDialog.ShowInfo("请勾选要上图的数据");
                return;
            }
            MessageEventArgs e = new MessageEventArgs();
            e.Argument = otherGotoMap;
            // The account list travels as the event argument under the DataToMap token for
            // whichever subscriber draws it on the diagram.
            MessageEventBus.Instance.Publish(MessageTokens.DataToMap, this, e);
        }

        /// <summary>
        ///     打开对手分析过滤界面
        /// </summary>
        /// <param name="obj"></param>
        private void OpenFastInOutCommandExecute(object obj)
        {
            // The dto is both input and output: it carries the current CodeList into the selection
            // window and, once OpenWindow returns, is read back for the chosen filters.
            var dto = new TacticsSearchDto { CodeList = CodeList };
            // The URI query passes the task id and name, the rival-account filter type as an
            // integer, the window title and isfastinout=true to the target view model.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectTargetAccountNumberViewModel?taskid=" + SystemContext.CurrentOpenedTaskId + "&taskname=" + SystemContext.CurrentOpenedTaskName + "&filtertype=" + (int)SearchFilterType.RivalAccountSearchFilter + "&title=" + "资金快进快出" + "&isfastinout=true"), null, dto);
            // Filters are copied and the search runs only when the window marked the dto IsActive,
            // so closing it any other way leaves the current results unchanged.
            if (dto != null && dto.IsActive)
            {
                BeginTime = dto.BeginTime;
                EndTime = dto.EndTime;
                InOutBlanceParcent = dto.InOutBlanceParcent;
                InOutTimeSpan = dto.InOutTimeSpan;
                LowFilterMoney = dto.LowFilterMoney;
                CodeList = dto.CodeList;
                InitData();
            }
        }

        /// <summary>
        /// 点击查询时候执行事件
        /// </summary>
        /// <param name="obj"></param>
        private void SearchCommandExecute(object obj)
        {
            // Reruns the search with the filter values currently in the properties.
            InitData();
        }

        /// <summary>
        /// 导出对手分析统计数据命令
        /// </summary>
        /// <param name="obj"></param>
        private void ExportRivalDataCommandExecuted(object obj)
        {
            // The parameter is expected to be the grid's item collection, so the export covers the
            // rows it yields, in the order it yields them.
            var view = obj as DataItemCollection;
            List<BankCardStaticModel> collects = view.Cast<BankCardStaticModel>().ToList();
            // An empty grid shows a message and skips the save dialog.
            if (collects == null || collects.Count == 0)
            {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }
            string FilePath = "";
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = "Excel文件|*.xls"
            };
            // The dialog is shown on the calling thread; only after the user confirms does the
            // busy indicator appear and the work move to a background task.
            var result = saveFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                BusyContent = "正在导出，请稍后...";
                IsBusy = true;
                Task.Run(() =>
                    {
                        try
                        {
                            // The file name is read inside the task from the dialog object that
                            // was already closed on the calling thread.
                            FilePath = saveFileDialog.FileName;
                            //定义写入的工作簿对象,并写入Excel
                            HSSFWorkbook workbook = new HSSFWorkbook();
                            //新建工作表
                            ISheet sheet = workbook.CreateSheet("对手分析统计");
                            //设置表格标题样式
                            HSSFCellStyle styleHeader = CreateHeaderStyle(workbook);
                            //设置单元格样式  居中
                            HSSFCellStyle style = CreateCellStyle(workbook);
                            //设置单元格样式 表格数值数据靠右
                            HSSFCellStyle backgroudstyle = CreateCellBackgroundStyle(workbook);
                            // The style whose comment mentions centering is switched to right
                            // alignment here; CreateDataRow applies it to columns whose title
                            // contains the amount character.
                            backgroudstyle.Alignment = HorizontalAlignment.Right;
                            using (FileStream fs = new FileStream(FilePath, FileMode.Create))
                            {
                                //用于统计自动调整整个单元格宽
                                var cellMaxDic = new Dictionary<int, int>();
                                string[] titleArray = { "序号", "交易账卡号", "账户名称", "是否调单", "标签", "交易总额", "交易总笔数", "交易差额", "资金流入总额", "资金流入笔数", "资金流出总额", "资金流出笔数", "外币交易额", "外币交易次数", "最早交易时间", "最后交易时间" };

                                //表头的children表头
                                var childTitleArray = new[] { " ", " ", " ", "序号", "本方账卡号", "账户名称", "交易对手账卡号", "对手账户名称", "标签", "交易日期", "交易时间", "交易金额", "交易余额", "收付标志", "现金标志", "交易币种", "折美元交易金额", "折人民币交易金额", "交易流水号", "摘要说明", "备注" };
                                // Row 0 holds the summary headers; every later row index comes
                                // from counter.
                                CreateHeaderRow(sheet, 0, titleArray, styleHeader, style, ref cellMaxDic);
                                int counter = 0;
                                // Each card writes a summary row, a child header row and one row
                                // per detail, all numbered by the same counter. Example: with two
                                // details, the first card uses row 1 for its summary (first cell
                                // "1"), row 2 for the child header and rows 3 and 4 for details,
                                // and the next summary lands on row 5 with "5" in its first cell.
                                collects.ToList().ForEach(p =>
                                {
                                    counter++;
                                    // GetRound2 returns strings, so amounts enter valueList as
                                    // text and CreateDataRow writes them as text cells; counts
                                    // stay integers and are written as numbers.
                                    List<object> valueList = new List<object>
                                  {
                                      counter.ToString(),
                                      p.AccountNumber,
                                      p.AccountName,
                                      p.IsHaveImportFileRecord,
                                      p.TagObjectFilter,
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
                                    CreateDataRow(workbook, sheet, counter, titleArray, valueList, backgroudstyle, style, ref cellMaxDic);
                                    counter++;
                                    // The first column of the child header is overwritten with the
                                    // current row index, so the shared array changes on each card.
                                    childTitleArray[0] = counter.ToString();
                                    // With skipColCount 3, the first three cells of the child
                                    // header take the plain cell style and the rest take the
                                    // header style, indenting the detail block under the summary.
                                    CreateHeaderRow(sheet, counter, childTitleArray, styleHeader, style, ref cellMaxDic, 3);

                                    var orderdetails = p.Children;
                                    int childNumber = 0;
                                    // A card reaching this point has a non-empty Children list
                                    // from InitData, so each summary is followed by at least one
                                    // detail row.
                                    foreach (var t in orderdetails)
                                    {

                                        childNumber++;
                                        counter++;
                                        valueList = new List<object>
                                      {
                                          counter.ToString(),
                                          " ", //对手综述
                                          " ", //图标
                                          childNumber.ToString(),
                                          t.MasterAccount,
                                          t.AccountName,
                                          t.OtherAccountNumber,
                                          t.OtherAccountName,
                                          t.TagObjectFilter,
                                          string.Format(t.TradeDay, "yyyy-MM-dd"),
                                          string.Format(t.TradeTime, "HH:mm:ss"),
                                          GetRound2((decimal)t.TradeMoney),
                                          GetRound2((decimal)t.Balance),
                                          t.TradeDirectionShow ,//收付标志
                                          t.CashIdentifying, //现金标志
                                          t.Currency,
                                          t.MoneyUSA,
                                          GetRound2((decimal)t.MoneyCNY),
                                          t.TradeNo,
                                          t.TradeDescribe,
                                          t.Remark
                                      };
                                        CreateDataRow(workbook, sheet, counter, childTitleArray, valueList, backgroudstyle, style, ref cellMaxDic);
                                    }
                                });
                                // Only columns whose longest content exceeds 5 are resized;
                                // narrower ones keep the widths set while header rows were
                                // written.
                                foreach (var c in cellMaxDic.Keys)
                                {
                                    if (cellMaxDic[c] > 5)
                                    {
                                        // Width is in 1/256 of a character, one character of
                                        // padding added. For example a longest value of 12 gives
                                        // (12 + 1) * 256 = 3328, and a long text column is capped
                                        // at 65000.
                                        int width = (cellMaxDic[c] + 1) * 256;
                                        if (width > 65000)
                                        {
                                            width = 65000;
                                        }
                                        sheet.SetColumnWidth(c, width);
                                    }
                                }
                                // The workbook is written to the stream while it is still open
                                // inside the using block, which closes the file afterwards.
                                workbook.Write(fs);
                            }
                            ToolDialog.ShowInfo("文件导出成功");
                        }
                        catch (Exception exc)
                        {
                            // The exception text is searched for the system's file-in-use wording
                            // to tell the user the file is already open; every other failure gets
                            // a generic message, and both are logged.
                            if (exc.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                            {
                                ToolDialog.ShowInfo("文件已被打开,无法导出!");
                            }
                            else
                            {
                                ToolDialog.ShowInfo("导出异常!");
                            }

                            ExceptionHelper.CatchAndLog(exc);
                        }
                        finally
                        {
                            // Runs whether the export succeeds or fails, so the busy indicator is
                            // always cleared.
                            IsBusy = false;
                        }
                    }
                );
            }
        }


        /// <summary>
        /// 创建文件头
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns>文件头</returns>
        private void CreateHeaderRow(ISheet sheet, int counter, string[] titleArray, HSSFCellStyle styleHeader, HSSFCellStyle style, ref Dictionary<int, int> cellMaxDic, int skipColCount = 0)
        {
            // Creates the row at the given index; counter here is a row index, not a record count.
            IRow row = sheet.CreateRow(counter);
            //创建第一行(文件头部)并设置样式 循环添加标题
            for (int i = 0; i < titleArray.Length; ++i)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(titleArray[i]);
                // Column 0 is set to 1280 (5 characters) and the rest to 2560 (10 characters);
                // every call resets these, and the final resize loop in the export overrides the
                // wider ones.
                if (i == 0)
                {
                    sheet.SetColumnWidth(i, 1280);
                }
                else
                {
                    sheet.SetColumnWidth(i, 2560);
                }
                // Columns with index below skipColCount get the plain style; with the default 0
                // every cell gets the header style.
                if (i > skipColCount - 1)
                {
                    cell.CellStyle = styleHeader;
                }
                else
                {
                    cell.CellStyle = style;
                }
                // Length is the byte count in Encoding.Default, so under a code page where a
                // character takes several bytes that text widens the column more.
                var length = Encoding.Default.GetByteCount(titleArray[i].ToString());
                // Keeps the maximum per column across all rows, feeding the export's final width
                // pass.
                if (!cellMaxDic.ContainsKey(i))
                {
                    cellMaxDic.Add(i, length);
                }
                else
                {
                    if (cellMaxDic[i] < length)
                    {
                        cellMaxDic[i] = length;
                    }
                }
            }
            // Row height is in twentieths of a point, so 500 gives a 25-point header row.
            row.Height = 500;
        }

        /// <summary>
        /// 创建数据行
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns>创建数据行</returns>
        private void CreateDataRow(HSSFWorkbook workbook, ISheet sheet, int counter, string[] titleArray, List<object> valueList, HSSFCellStyle backgroudstyle, HSSFCellStyle style, ref Dictionary<int, int> cellMaxDic, PersonStaticModel p = null)
        {
            // Creates one cell per title, so valueList must have at least as many entries as
            // titleArray or indexing throws.
            IRow row = sheet.CreateRow(counter);
            for (int i = 0; i < titleArray.Length; ++i)
            {
                ICell cell = row.CreateCell(i);
                // Cells share one of two styles because alignment depends on the column.
                ICellStyle styleBackground = style;
                // A null value leaves the cell created but empty and unstyled, and it does not
                // count toward the column width.
                if (valueList[i] != null)
                {
                    // Titles containing the amount character select the right-aligned style; all
                    // others use the centered one.
                    if (titleArray[i].Contains("额"))
                    {
                        styleBackground = backgroudstyle;
                    }
                    else
                    {
                        styleBackground = style;
                    }
                    if (counter % 2 != 0)
                    {
                        cell.CellStyle = styleBackground;
                    }
                    else
                    {
                        cell.CellStyle = styleBackground;
                    }
                    // A column titled with the icon text gets an empty value and, when a person
                    // model is supplied, a picture instead of text.
                    if (titleArray[i].Equals("图标"))
                    {
                        cell.SetCellValue("");
                        if (p != null)
                        {
                            byte[] bytes = null;
                            // A stored photo id is parsed as a Guid and the file downloaded;
                            // without a photo the person's icon key is rendered if the icon
                            // resource contains it, otherwise the icon keyed "man".
                            if (!string.IsNullOrEmpty(p.PersonTarget?.Photo))
                            {
                                using (Stream stream = NewFileServiceProxy.Instance.DownloadFile(Guid.Parse(p.PersonTarget?.Photo)))
                                {
                                    bytes = new byte[stream.Length];
                                    stream.Read(bytes, 0, bytes.Length);
                                    stream.Close();
                                }
                            }
                            else
                            {
                                if (SystemContext.IconResource != null && SystemContext.IconResource.Contains(p.PersonTarget?.Icon))
                                {
                                    bytes = GetIconByte(p.PersonTarget?.Icon);
                                }
                                else
                                {
                                    bytes = GetIconByte("man");
                                }
                            }

                            //对于图片的处理
                            row.Height = 800;
                            // The image bytes are registered with the workbook as PNG, and the
                            // returned index links them to the drawing created next.
                            int pictureIdx = workbook.AddPicture(bytes, PictureType.PNG);
                            HSSFCreationHelper helper = (HSSFCreationHelper)workbook.GetCreationHelper();
                            HSSFPatriarch patriarch = (HSSFPatriarch)sheet.CreateDrawingPatriarch();
                            var anchor = (HSSFClientAnchor)helper.CreateClientAnchor();
                            // The anchor starts at column i and this row with a 50 by 15 offset
                            // and ends at the top-left of the next column and row, so the picture
                            // stays inside one cell.
                            anchor.SetAnchor((short)i, counter, 50, 15, (short)(i + 1), counter + 1, 0, 0);
                            patriarch.CreatePicture(anchor, pictureIdx);
                            // An icon column's recorded width is forced to 8, replacing any longer
                            // value seen before.
                            if (!cellMaxDic.ContainsKey(i))
                            {
                                cellMaxDic.Add(i, 8);
                            }
                            else
                            {
                                cellMaxDic[i] = 8;
                            }

                        }
                    }
                    else
                    {
                        // Width is measured on the value's string form before it is written, using
                        // the same byte count as the header rows.
                        var length = Encoding.Default.GetByteCount(valueList[i].ToString());
                        // Only double, decimal and Int32 values become numeric cells; strings,
                        // including the rounded amounts, are written as text.
                        if (valueList[i].GetType() == typeof(double) || valueList[i].GetType() == typeof(decimal) || valueList[i].GetType() == typeof(Int32))
                        {
                            cell.SetCellValue(Convert.ToDouble(valueList[i]));
                        }
                        else
                        {
                            cell.SetCellValue(valueList[i].ToString());
                        }
                        if (!cellMaxDic.ContainsKey(i))
                        {
                            cellMaxDic.Add(i, length);
                        }
                        else
                        {
                            if (cellMaxDic[i] < length)
                            {
                                cellMaxDic[i] = length;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 创建单元格背景样式
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private static HSSFCellStyle CreateCellBackgroundStyle(HSSFWorkbook workbook)
        {
            // Starts centered like the plain style; the export switches it to right alignment
            // after creating it, so only that change tells the two apart.
            HSSFCellStyle styleBackground = (HSSFCellStyle)workbook.CreateCellStyle();
            styleBackground.Alignment = HorizontalAlignment.Center;
            //设置边框
            styleBackground.BorderBottom = BorderStyle.Thin;
            styleBackground.BorderLeft = BorderStyle.Thin;
            styleBackground.BorderRight = BorderStyle.Thin;
            styleBackground.BorderTop = BorderStyle.Thin;
            //设置边框颜色  
            styleBackground.BottomBorderColor = 30;
            styleBackground.LeftBorderColor = 30;
            styleBackground.RightBorderColor = 30;
            styleBackground.TopBorderColor = 30;
            //设置居中  
            styleBackground.VerticalAlignment = VerticalAlignment.Center;
            return styleBackground;
        }

        /// <summary>
        /// 创建单元格样式
        /// </summary>
        /// <returns>单元格样式</returns>
        private static HSSFCellStyle CreateCellStyle(HSSFWorkbook workbook)
        {
            // The default style for data cells and for the indented cells of child header rows:
            // centered both ways with thin borders.
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            //设置边框
            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.BorderTop = BorderStyle.Thin;
            //设置边框颜色  
            style.BottomBorderColor = 30;
            style.LeftBorderColor = 30;
            style.RightBorderColor = 30;
            style.TopBorderColor = 30;
            return style;
        }

        /// <summary>
        /// 创建标题样式
        /// </summary>
        /// <returns>标题样式</returns>
        private static HSSFCellStyle CreateHeaderStyle(HSSFWorkbook workbook)
        {
            // The header style adds a bold font and a solid fill with palette index 44 to the same
            // thin borders.
            HSSFCellStyle styleHeader = (HSSFCellStyle)workbook.CreateCellStyle();
            IFont fontHeader = workbook.CreateFont();
            // FontHeight is in twentieths of a point, so 14 * 14 = 196 gives a 9.8-point font.
            fontHeader.FontHeight = 14 * 14;
            styleHeader.Alignment = HorizontalAlignment.Center;
            styleHeader.VerticalAlignment = VerticalAlignment.Center;
            styleHeader.FillForegroundColor = 44; //使用model table背景色
            styleHeader.FillPattern = FillPattern.SolidForeground;
            //设置边框
            styleHeader.BorderBottom = BorderStyle.Thin;
            styleHeader.BorderLeft = BorderStyle.Thin;
            styleHeader.BorderRight = BorderStyle.Thin;
            styleHeader.BorderTop = BorderStyle.Thin;
            //设置边框颜色  
            styleHeader.BottomBorderColor = 30;
            styleHeader.LeftBorderColor = 30;
            styleHeader.RightBorderColor = 30;
            styleHeader.TopBorderColor = 30;
            fontHeader.IsBold = true;
            styleHeader.SetFont(fontHeader);
            return styleHeader;
        }

        /// <summary>
        /// 获取图标
        /// </summary>
        /// <param name="icon">图标key</param>
        /// <returns>图片</returns>
        private byte[] GetIconByte(string icon)
        {
            // Starts as an empty array, so a failed render returns zero bytes rather than null.
            byte[] bytes = new byte[0];
            //创建viewbox用于缩放、保持宽高比截取svg的一部分（即去掉空白部分）
            try
            {
                //理论上，viewbox的宽高值应该是从svg中直接获取，但由于空白部分也是属于可视区域内的，它的宽高又通常要比有效的图片区域大，因此，只能通过实际图标来裁剪区域
                Viewbox viewbox = new Viewbox();
                // The icon key looks up a DataTemplate in the icon resource; its content is
                // instantiated and the SvgCanvas found inside becomes the viewbox child, scaled
                // uniformly to keep its aspect ratio.
                SvgCanvas svgCanvas = VisualHelper.GetChild<SvgCanvas>(((DataTemplate)SystemContext.IconResource[icon]).LoadContent());
                viewbox.Child = svgCanvas;
                viewbox.Stretch = Stretch.Uniform;
                //强制计算，并更新布局，确保对视图赋宽高值生效，整体渲染到位图
                viewbox.Measure(new Size(36, 36));
                viewbox.Arrange(new Rect(0, 0, 36, 36));
                viewbox.InvalidateArrange();
                viewbox.InvalidateMeasure();
                viewbox.UpdateLayout();

                // Renders into a 36 by 36 pixel bitmap at 96 DPI with premultiplied alpha,
                // matching the size used for layout.
                RenderTargetBitmap pngImage = new RenderTargetBitmap(36, 36, 96, 96, PixelFormats.Pbgra32);
                pngImage.Render(viewbox);
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                    pngBitmapEncoder.Frames.Add(BitmapFrame.Create(pngImage));
                    // The stream is rewound to the start before copying, because saving leaves its
                    // position at the end.
                    pngBitmapEncoder.Save(memoryStream);
                    bytes = new byte[memoryStream.Length];
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.Read(bytes, 0, bytes.Length);
                    memoryStream.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }

            return bytes;
        }

        /// <summary>
        /// 处理单元格原始数据
        /// </summary>
        /// <param name="origianal"></param>
        /// <returns></returns>
        private string GetRound2(decimal? origianal)
        {
            // A missing value is shown as zero with two decimals.
            if (origianal == null)
            {
                return "0.00";
            }
            // Math.Round on a decimal rounds halves to the even digit, so 2.345 becomes 2.34 and
            // 2.355 becomes 2.36; the format then shows exactly two decimals without grouping, so
            // 1234.5 becomes "1234.50".
            return (Math.Round(origianal.Value, 2)).ToString("###0.00##");
        }

        /// <summary>
        /// 主账户取卡券标签
        /// </summary>
        /// <param name="models"></param>
        private static void LoadMasterBankCardTags(IEnumerable<BankCardFormDetailsModel> models)
        {
            // Null or empty input returns at once, as does a first row without a task id; the task
            // id of the first row is used for the whole lookup.
            if (models == null)
            {
                return;
            }
            if (models.Count() == 0)
            {
                return;
            }

            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }

            // Each distinct master account is requested once, even when many detail rows share it.
            List<string> cards = models.Select(t => t.MasterAccount).Distinct().ToList();
            // The lookup runs as a fire-and-forget task, so the method returns before any tag is
            // set; exceptions inside the task are not observed here.
            Task.Factory.StartNew(() =>
            {
                var items = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (!string.IsNullOrEmpty(item.AccountNumber))
                        {
                            foreach (var seconds in models)
                            {
                                // Every detail whose master account equals the archive's account
                                // number gets a new tag model; if several archives share a number,
                                // the last one processed wins.
                                if (seconds.MasterAccount == item.AccountNumber)
                                {
                                    BankCardFormCardTagModel cardTag = new BankCardFormCardTagModel()
                                    {
                                        Id = item.Id,
                                        Account = item.AccountNumber,
                                        TaskId = taskId
                                    };
                                    seconds.MasterBankCardTagModel = cardTag;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 对家账户取卡券标签
        /// </summary>
        /// <param name="models"></param>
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
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }
            // Same flow as the master-account loader, keyed on the counterparty account and
            // writing OtherBankCardTagModel.
            List<string> cards = models.Select(t => t.OtherAccountNumber).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                var items = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (!string.IsNullOrEmpty(item.AccountNumber))
                        {
                            foreach (var secondare in models)
                            {
                                if (secondare.OtherAccountNumber == item.AccountNumber)
                                {
                                    BankCardFormCardTagModel cardTag = new BankCardFormCardTagModel()
                                    {
                                        Id = item.Id,
                                        Account = item.AccountNumber,
                                        TaskId = taskId
                                    };
                                    secondare.OtherBankCardTagModel = cardTag;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 取人员信息
        /// </summary>
        /// <param name="models"></param>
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
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }
            // Person archives are looked up by account holder name, so different people with the
            // same name share one match.
            List<string> personNames = models.Select(t => t.AccountName).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                var items = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (!string.IsNullOrEmpty(item.Name))
                        {
                            foreach (var secondare in models)
                            {
                                // Matching is exact string equality on the name; archives with an
                                // empty name are skipped before this loop.
                                if (secondare.AccountName == item.Name)
                                {
                                    BankCardFormPersonTagModel cardTag = new BankCardFormPersonTagModel()
                                    {
                                        Id = item.Id,
                                        PersonName = item.Name,
                                        TaskId = taskId
                                    };
                                    secondare.PersonTagModel = cardTag;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 取对家人员信息
        /// </summary>
        /// <param name="models"></param>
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
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }
            // Same flow as the person loader, keyed on the counterparty name and writing
            // OtherPersonTagModel.
            List<string> personNames = models.Select(t => t.OtherAccountName).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                var items = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (!string.IsNullOrEmpty(item.Name))
                        {
                            foreach (var secondare in models)
                            {
                                if (secondare.OtherAccountName == item.Name)
                                {
                                    BankCardFormPersonTagModel cardTag = new BankCardFormPersonTagModel()
                                    {
                                        Id = item.Id,
                                        PersonName = item.Name,
                                        TaskId = taskId
                                    };
                                    secondare.OtherPersonTagModel = cardTag;
                                }
                            }
                        }
                    }
                }
            });
        }
    }
}
