/*
 * Backs a window that shows the phone-call and bank-transaction records behind one relationship
 * line, lets the user narrow each list by a date range, export it to an .xls file, and then
 * confirm or cancel. InitParm has to run first: it takes the LineRelationInfoModel from the "data"
 * entry and sets the window name from its relationship type. Initialized then gathers the records
 * from the model's link list into PhoneDetailsList and BankCardDetailsList, and seeds each date
 * range from their earliest and latest dates. The two grids hand themselves in through their
 * loaded commands. The query, reset and export commands work on those stored grid references
 * rather than on the bound lists, so exports follow the grid's current filter and sort.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Miverio.IA.Client.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Every command and both title properties read LineRelationModel, so it must be set, normally
    /// through InitParm, before Initialized or any command runs.
    /// </summary>
    [Miverio.IA.Client.Navigation.RegisterViewModelUrl(typeof(AddPersonCompanyMappingView), "AddPersonCompanyMappingViewModel")]
    public class AddPersonCompanyMappingViewModel : Miverio.IA.Client.Windows.RsWindowBase
    {
        /// <summary>
        /// Both grid references stay null until the matching loaded command fires; the query, reset
        /// and export commands dereference them without a check.
        /// </summary>
        RadGridView _tradeRadGridView;
        RadGridView _callsRadGridView;
        LineRelationInfoModel _LineRelationModel;
        /// <summary>
        /// Begin/End fields hold the range the user edits, while Min/Max fields hold the full span
        /// of the loaded records so that a reset can restore it.
        /// </summary>
        DateTime? _bank_BeginTime, _bank_EndTime, _call_BeginTime, _call_EndTime, _callMinTime,_callMaxTime, _bankMinTime, _bankMaxTime;

        public AddPersonCompanyMappingViewModel()
        {
            // Starting size in device-independent units; CanMaxBox allows the window to be
            // maximized.
            this.Width = 900;
            this.Height = 600;
            this.CanMaxBox = true;
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            PhoneCallCheckCommand = new DelegateCommand(PhoneCallCheckCommandExecute);
            BankStatementCheckCommand = new DelegateCommand(BankStatementCheckCommandExecute);
            ExportPhoneDetailsCommand = new DelegateCommand(ExportPhoneDetailsExecute);
            ExportBankCardDetailsCommand = new DelegateCommand(ExportBankCardDetailsExecute);
            PhoneQueryCommand = new DelegateCommand(PhoneQueryCommandExecute);
            PhoneQueryCancelCommand = new DelegateCommand(PhoneQueryCancelCommandExecute);
            BankQueryCommand = new DelegateCommand(BankQueryCommandExecute);
            BankQueryCancelCommand = new DelegateCommand(BankQueryCancelCommandExecute);
            // These two commands carry the grid control itself as their parameter, which is how
            // the view model gets the RadGridView instances it filters and exports.
            TradeGridViewLoadedCommand = new DelegateCommand(OnTradeGridViewLoadedCommandExecute);
            CallsGridViewLoadedCommand = new DelegateCommand(OnCallsGridViewLoadedCommandExecute);
        }

        /// <summary>
        /// Keeps the grid only when the parameter really is a RadGridView; any other value is
        /// ignored and the previous reference is kept.
        /// </summary>
        private void OnCallsGridViewLoadedCommandExecute(object obj)
        {
            var radGridView = obj as Telerik.Windows.Controls.RadGridView;
            if (radGridView != null)
            {
                _callsRadGridView = radGridView;
            }
        }

        private void OnTradeGridViewLoadedCommandExecute(object obj)
        {
            var radGridView = obj as Telerik.Windows.Controls.RadGridView;
            if (radGridView != null)
            {
                _tradeRadGridView = radGridView;
            }
        }

        /// <summary>
        /// The starting value selects the phone-call view; Initialized may switch it to the funds
        /// value when there are no calls but there are transactions.
        /// </summary>
        string _LinkType="通话情况";
        public string LinkType
        {
            get { return _LinkType; }
            set { _LinkType = value; OnPropertyChanged("LinkType"); }
        }

        public LineRelationInfoModel LineRelationModel
        {
            get { return _LineRelationModel; }
            set { _LineRelationModel = value; OnPropertyChanged("LineRelationModel"); }
        }

        ObservableCollection<PhoneDetailsDto> _PhoneDetailsList = new ObservableCollection<PhoneDetailsDto>();
        public ObservableCollection<PhoneDetailsDto> PhoneDetailsList
        {
            get { return _PhoneDetailsList; }
            set { _PhoneDetailsList = value; OnPropertyChanged("PhoneDetailsList"); }
        }

        /// <summary>
        /// Built on every read from the source and target names and phones. Setting
        /// LineRelationModel raises no change notice for this property, so a binding only sees the
        /// model that was present when it first read the title.
        /// </summary>
        public string PhoneDetailsTitle
        {
            get
            {
                return LineRelationModel.SourceName + LineRelationModel.SourcePhones + " 与 " + LineRelationModel.TargetName + LineRelationModel.TargetPhones + "的通话记录";
            }
        }
        /// <summary>
        /// Same pattern as the phone title, but the target side comes first here and bank cards are
        /// used in place of phones.
        /// </summary>
        public string BankCardDetailsTitle
        {
            get
            {
                return LineRelationModel.TargetName + LineRelationModel.TargetBankCards + " 与 " + LineRelationModel.SourceName + LineRelationModel.SourceBankCards + "的交易记录";
            }
        }

        ObservableCollection<BankCardDetailsDto> _BankCardDetailsList = new ObservableCollection<BankCardDetailsDto>();
        public ObservableCollection<BankCardDetailsDto> BankCardDetailsList
        {
            get { return _BankCardDetailsList; }
            set { _BankCardDetailsList = value; OnPropertyChanged("BankCardDetailsList"); }
        }

        public DateTime? Bank_BeginTime
        {
            get { return _bank_BeginTime; }
            set
            {
                _bank_BeginTime = value;
                OnPropertyChanged("Bank_BeginTime");
            }
        }
        public DateTime? Bank_EndTime
        {
            get { return _bank_EndTime; }
            set
            {
                _bank_EndTime = value;
                OnPropertyChanged("Bank_EndTime");
            }
        }
        public DateTime? Call_BeginTime
        {
            get { return _call_BeginTime; }
            set
            {
                _call_BeginTime = value;
                OnPropertyChanged("Call_BeginTime");
            }
        }

        public DateTime? Call_EndTime
        {
            get { return _call_EndTime; }
            set
            {
                _call_EndTime = value;
                OnPropertyChanged("Call_EndTime");
            }
        }

        public DateTime? CallMinTime
        {
            get { return _callMinTime; }
            set
            {
                _callMinTime = value;
                OnPropertyChanged("CallMinTime");
            }
        }

        public DateTime? CallMaxTime
        {
            get { return _callMaxTime; }
            set
            {
                _callMaxTime = value;
                OnPropertyChanged("CallMaxTime");
            }
        }
        public DateTime? BankMinTime
        {
            get { return _bankMinTime; }
            set
            {
                _bankMinTime = value;
                OnPropertyChanged("BankMinTime");
            }
        }
        public DateTime? BankMaxTime
        {
            get { return _bankMaxTime; }
            set
            {
                _bankMaxTime = value;
                OnPropertyChanged("BankMaxTime");
            }
        }
        #region Command

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand TradeGridViewLoadedCommand { get; set; }

        /// <summary>
        /// Called on confirm with the current model, before the window closes; when no handler is
        /// attached, confirm just closes.
        /// </summary>
        public Action<LineRelationInfoModel> ConfirmComplated;

        /// <summary>
        /// Called on cancel with the model's OperationType rather than the model itself.
        /// </summary>
        public Action<int> CancleComplated;

        public DelegateCommand CallsGridViewLoadedCommand { get; set; }
        public DelegateCommand PhoneCallCheckCommand { get; set; }

        public DelegateCommand BankStatementCheckCommand { get; set; }

        public DelegateCommand ExportPhoneDetailsCommand { get; set; }

        public DelegateCommand ExportBankCardDetailsCommand { get; set; }

        public DelegateCommand PhoneQueryCommand { get; set; }
        public DelegateCommand PhoneQueryCancelCommand { get; set; }
        public DelegateCommand BankQueryCommand { get; set; }
        public DelegateCommand BankQueryCancelCommand { get; set; }

        /// <summary>
        /// Collects the call records from every link of the phone-contact type whose Model is a
        /// PhoneRelationshipDto; other models are skipped. The per-link descending sort has no
        /// effect on the result, because the merged list is sorted ascending by CallDate before it
        /// is published.
        /// </summary>
        void PhoneCallCheckCommandExecute(object obj)
        {
            var phoneRelationList = LineRelationModel.RelationLinkBaseList.Where(t => t.LinkType == LinkTypeEnum.通联);
            List<PhoneDetailsDto> list = new List<PhoneDetailsDto>();
            if (phoneRelationList != null)
            {
                foreach (var phoneRelationship in phoneRelationList)
                {
                    var relationLinkModel = phoneRelationship.Model as PhoneRelationshipDto;
                    if (relationLinkModel != null)
                    {
                        list.AddRange(relationLinkModel.Data.OrderByDescending(t => t.CallDate));
                    }
                }
                // A new collection is assigned instead of clearing the old one, so the setter's
                // change notice makes the bound grid switch to the new list.
                PhoneDetailsList = new ObservableCollection<PhoneDetailsDto>(list.OrderBy(t => t.CallDate));
            }
            // Min and Max over nullable dates ignore null entries, and on an empty list both
            // return null, which leaves all four range properties null. Example: calls at 10:00,
            // 08:00 and 12:00 give min 08:00 and max 12:00.
            var min = PhoneDetailsList.Min(t => t.CallDate);
            var max = PhoneDetailsList.Max(t => t.CallDate);
            // Min/Max are kept as the reset target; Begin/End start at the same values and are
            // what the query applies.
            CallMinTime = min;
            CallMaxTime = max;
            Call_BeginTime = min;
            Call_EndTime = max;
        }

        /// <summary>
        /// Same flow as the phone loader but for funds links whose Model is a BankRelationshipDto;
        /// records are added in stored order and then sorted ascending by TradeDate. TradeDate is
        /// nullable, so an empty list leaves the four bank range properties null.
        /// </summary>
        void BankStatementCheckCommandExecute(object obj)
        {
            var bankCardRelationList = LineRelationModel.RelationLinkBaseList.Where(t => t.LinkType == LinkTypeEnum.资金);
            List<BankCardDetailsDto> list = new List<BankCardDetailsDto>();
            if (bankCardRelationList != null)
            {
                foreach (var bankCardRelationship in bankCardRelationList)
                {
                    var relationLinkModel = bankCardRelationship.Model as BankRelationshipDto;
                    if (relationLinkModel != null)
                    {
                        foreach (var detailsDto in relationLinkModel.Data)
                        {
                            list.Add(detailsDto);
                        }
                    }
                }
                BankCardDetailsList = new ObservableCollection<BankCardDetailsDto>(list.OrderBy(t => t.TradeDate));
            }
            var min = BankCardDetailsList.Min(t => t.TradeDate);
            var max = BankCardDetailsList.Max(t => t.TradeDate);
            BankMinTime = min;
            BankMaxTime = max;
            Bank_BeginTime = min;
            Bank_EndTime = max;
        }

        /// <summary>
        /// Filters the calls grid to the inclusive range between the two bounds. It needs the grid
        /// to have loaded and both bounds to have values, because .Value on a null DateTime? throws
        /// InvalidOperationException.
        /// </summary>
        void PhoneQueryCommandExecute(object obj)
        {
            SetupRadGridViewFilter(_callsRadGridView, "CallDate", Call_BeginTime.Value, Call_EndTime.Value);
        }

        /// <summary>
        /// Restores the bounds to the full loaded span, then clears every filter descriptor on the
        /// grid, including any column filter the user set by hand.
        /// </summary>
        void PhoneQueryCancelCommandExecute(object obj)
        {
            Call_BeginTime = CallMinTime;
            Call_EndTime = CallMaxTime;
            this._callsRadGridView.FilterDescriptors.Clear();
        }

        /// <summary>
        /// Same as the phone query, applied to the TradeDate column of the transactions grid.
        /// </summary>
        void BankQueryCommandExecute(object obj)
        {
            SetupRadGridViewFilter(_tradeRadGridView, "TradeDate", Bank_BeginTime.Value, Bank_EndTime.Value);
        }

        /// <summary>
        /// Resets the bank range and removes all filters from the transactions grid, in the same
        /// way as the phone reset.
        /// </summary>
        void BankQueryCancelCommandExecute(object obj)
        {
            Bank_BeginTime = BankMinTime;
            Bank_EndTime = BankMaxTime;
            this._tradeRadGridView.FilterDescriptors.Clear();
        }

        /// <summary>
        /// A missing or null "data" entry leaves the current model in place, while a value of
        /// another type makes the cast throw. The switch only decides the window title, and a
        /// relationship type not listed leaves the name empty.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null && param.ContainsKey("data") && param["data"] != null)
            {
                LineRelationModel = (LineRelationInfoModel)param["data"];
            }
            string name = "";
            switch (LineRelationModel.LineRelation)
            {
                case ManualRelationshipTypeEnum.Person_Person:
                    name = "人和人关系";
                    break;
                case ManualRelationshipTypeEnum.Person_Phone:
                    name = "人和手机关系";
                    break;
                case ManualRelationshipTypeEnum.Person_Company:
                    name = "人和企业关系";
                    // Only for person–company links: the duty-content button is shown exactly when
                    // duty is not already shown.
                    LineRelationModel.IsShowDutyContentButton = !LineRelationModel.IsShowDuty;
                    break;
                case ManualRelationshipTypeEnum.Company_Company:
                    name = "企业和企业关系";
                    break;
                case ManualRelationshipTypeEnum.Phone_Phone:
                    name = "手机和手机关系";
                    break;
                case ManualRelationshipTypeEnum.BankCard_BankCard:
                    name = "银行账户和银行账户关系";
                    break;
                case ManualRelationshipTypeEnum.Person_BankCard:
                    name = "人和银行账户关系";
                    break;
                case ManualRelationshipTypeEnum.BankCard_Company:
                    name = "银行账户和企业关系";
                    break;
                case ManualRelationshipTypeEnum.BankCard_Phone:
                    name = "银行账户和手机关系";
                    break;
                default:
                    break;
            }

            base.Name = name;
        }

        /// <summary>
        /// A list is loaded only when its link type has at least one link with IsShow set, but the
        /// loaders themselves then include every link of that type, shown or not. Phone is loaded
        /// after bank, but the tab choice prefers calls: when both lists have rows, LinkType ends
        /// on the call value, and when both are empty it keeps whatever it held before.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            if (LineRelationModel.RelationLinkBaseList.Any(r => r.LinkType == LinkTypeEnum.资金 && r.IsShow))
            {
                BankStatementCheckCommandExecute(null);
            }
            if (LineRelationModel.RelationLinkBaseList.Any(r => r.LinkType == LinkTypeEnum.通联 && r.IsShow))
            {
                PhoneCallCheckCommandExecute(null);
            }
            if (PhoneDetailsList.Count > 0)
            {
                LinkType = "通话情况";
            }
            else if (BankCardDetailsList.Count > 0)
            {
                LinkType = "资金往来";
            }
        }
        /// <summary>
        /// The callback runs before Close, so the receiver gets the model while the window is still
        /// open.
        /// </summary>
        void ConfirmExecute(object obj)
        {
            if (ConfirmComplated != null)
            {
                ConfirmComplated(LineRelationModel);
            }
            this.Windowbase.Close();
        }

        void CancelExecute(object obj)
        {
            if (CancleComplated != null)
            {
                CancleComplated(LineRelationModel.OperationType);
            }
            this.Windowbase.Close();
        }

        /// <summary>
        /// Exports the rows the calls grid currently holds. Its Items reflect the grid's filter and
        /// sort, so the file matches what is on screen. Both an absent and an empty item set stop
        /// with a message before any dialog opens, and cancelling the save dialog does nothing.
        /// </summary>
        void ExportPhoneDetailsExecute(object obj)
        {
            try
            {
                if (_callsRadGridView.Items == null)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                var list = _callsRadGridView.Items.Cast<PhoneDetailsDto>().ToList();
                if (list == null || list.Count == 0)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                var dlg = new SaveFileDialog();
                dlg.Filter = "Excel文件|*.xls";
                if (dlg.ShowDialog() == true)
                {
                    string path = dlg.FileName;

                    // HSSFWorkbook writes the legacy binary .xls format, which matches the dialog
                    // filter.
                    HSSFWorkbook hssfworkbook = new HSSFWorkbook();
                    ISheet sheet = hssfworkbook.CreateSheet("通话记录");
                    var style1 = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
                    style1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                    IFont font = hssfworkbook.CreateFont();//创建一个字体样式对象  
                    // NPOI font height is in twentieths of a point, so 16 * 16 = 256 gives 12.8 pt
                    // for the header text.
                    font.FontHeight = 16 * 16;
                    style1.SetFont(font);
                    var style2 = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
                    style2.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                    // FileMode.Create overwrites an existing file of the same name. The stream is
                    // only opened after the user picked a path.
                    using (FileStream stream = new FileStream(path, FileMode.Create))
                    {
                        string[] cellheader = { "序号", "号码", "用户归属地", "对方号码", "对方归属地", "呼叫类型", "通话日期", "通话时间", "通话时长(秒)", "通话所在地", "所在位置", "位置代码(LAC)", "小区代码(CELLID)", "运营商", "IMEI", "IMSI", "记录类型", "经度", "纬度" };

                        IRow row = sheet.CreateRow(0);
                        for (int i = 0; i < cellheader.Length; i++)
                        {
                            ICell cell = row.CreateCell(i);
                            cell.SetCellValue(cellheader[i]);
                            // Column width is in 1/256 of a character, so 20 * 256 makes each
                            // column about 20 characters wide.
                            sheet.SetColumnWidth(i, 20 * 256);
                            cell.CellStyle = style1;
                        }
                        int counter = 0;
                        // The counter is 1-based and doubles as the sheet row index, so data
                        // starts at row 1 right under the header at row 0. With three rows, they
                        // land in rows 1, 2 and 3, numbered 1 to 3.
                        list.ForEach(p =>
                        {
                            counter++;
                            List<object> rowVauleList = new List<object>()
                            {
                                counter,
                                p.PhoneNO,
                                p.PhoneNOLocation,
                                p.OtherPhoneNO,
                                p.OtherPhoneNOLocation,
                                p.CallDirection,
                                p.CallDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                p.CallDate.Value.ToString("HH:mm:ss"),
                                p.TalkTime,
                                p.CallLocation,
                                p.Position,
                                p.LAC,
                                p.CID,
                                p.Operator,
                                p.IMEI,
                                p.IMSI,
                                p.InformationType,
                                p.LNG,
                                p.LAT
                            };
                            // Every value is written as text through ToString, and a null leaves
                            // the cell blank. CallDate.Value requires each exported call to have a
                            // date, or the export stops with the generic error message.
                            IRow rowValue = sheet.CreateRow(counter);
                            for (int i = 0; i < rowVauleList.Count; i++)
                            {
                                ICell cell = rowValue.CreateCell(i);
                                if (rowVauleList[i] != null)
                                {
                                    cell.SetCellValue(rowVauleList[i].ToString());
                                }
                            }
                        });
                        hssfworkbook.Write(stream);
                    }

                    ToolDialog.ShowInfo("文件导出成功");
                }
            }
            catch (Exception ex)
            {
                // Matches the localized text of the file-in-use IOException to show a specific
                // message; every other failure gets the generic message and is not rethrown.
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

        /// <summary>
        /// Same flow as the phone export, but over the transactions grid's current Items and with
        /// its own sheet name and columns.
        /// </summary>
        void ExportBankCardDetailsExecute(object obj)
        {
            try
            {
                if (_tradeRadGridView.Items == null)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                var list = _tradeRadGridView.Items.Cast<BankCardDetailsDto>().ToList();
                if (list == null || list.Count == 0)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出");
                    return;
                }
                var dlg = new SaveFileDialog();
                dlg.Filter = "Excel文件|*.xls";
                if (dlg.ShowDialog() == true)
                {
                    string path = dlg.FileName;

                    HSSFWorkbook hssfworkbook = new HSSFWorkbook();
                    ISheet sheet = hssfworkbook.CreateSheet("资金交易记录");
                    var style1 = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
                    style1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                    IFont font = hssfworkbook.CreateFont();//创建一个字体样式对象  
                    font.FontHeight = 16 * 16;
                    style1.SetFont(font);

                    var style2 = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
                    style2.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                    using (FileStream stream = new FileStream(path, FileMode.Create))
                    {
                        // The value list below lines up position by position with these 38
                        // headers. Adding or moving a column means changing both lists at the same
                        // index, or every later cell shifts under the wrong header.
                        string[] cellheader = { "序号", "交易账卡号", "账户名称", "交易证件号码", "交易日期", "交易时间", "交易金额", "交易余额",
                            "收付标志", "交易对手账卡号", "对手账户名称", "对方证件号码", "对方开户银行","对方交易余额", "交易网点名称",
                            "现金标志", "交易币种", "交易发生地", "交易流水号", "摘要说明",
                            "折美元交易金额", "折人民币交易金额", "交易证件类型", "交易对手证件类型", "交易行代码", "交易对手行代码","开户行名称", "客户号",
                            "跨境交易标识", "代理交易标识", "代理人姓名", "代理人联系方式", "代理人证件号码", "代理人证件类型","IP地址",
                            "ATM机具编号","ATM机具所属行行号","MAC或IMEI地址"
                        };

                        IRow row = sheet.CreateRow(0);
                        for (int i = 0; i < cellheader.Length; i++)
                        {
                            ICell cell = row.CreateCell(i);
                            cell.SetCellValue(cellheader[i]);
                            sheet.SetColumnWidth(i, 20 * 256);
                            cell.CellStyle = style1;
                        }
                        int counter = 0;
                        list.ForEach(p =>
                        {
                            counter++;
                            // Empty strings hold the columns that have no source field. TradeDate
                            // uses ?. here, so a transaction without a date gives blank date and
                            // time cells instead of failing.
                            List<object> rowVauleList = new List<object>()
                            {
                                counter,
                                p.MasterAccount,
                                p.AccountName,
                                p.CardNo,
                                p.TradeDate?.ToString("yyyy-MM-dd"),
                                p.TradeDate?.ToString("HH:mm:ss"),
                                p.TradeMoney,
                                p.Balance,
                                p.TradeDirectionShow,
                                p.OtherAccountNumber,
                                p.OtherAccountName,
                                p.OtherCardNo,
                                p.OtherBankName,
                                p.OtherBalance,
                                "",
                                p.CashIdentifying,
                                p.Currency,
                                "",
                                p.TradeNo,
                                p.Remark,
                                p.MoneyUSA,
                                p.MoneyCNY,
                                "",
                                "",
                                p.TradeBankNo,
                                p.OtherBankNo,
                                p.TradeBankName,
                                "",
                                p.CrossIdentifying,
                                "",//代理交易标识
                                "",//代理人姓名
                                "",//代理人联系方式
                                p.AgencyCardNo,
                                "",//代理人证件类型
                                p.TradeIP,
                                p.ATMNo,
                                p.ATMBank,
                                p.TradeMAC
                            };
                            IRow rowValue = sheet.CreateRow(counter);
                            for (int i = 0; i < rowVauleList.Count; i++)
                            {
                                ICell cell = rowValue.CreateCell(i);
                                if (rowVauleList[i] != null)
                                {
                                    cell.SetCellValue(rowVauleList[i].ToString());
                                }
                            }
                        });
                        hssfworkbook.Write(stream);
                    }
                    ToolDialog.ShowInfo("文件导出成功");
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

        /// <summary>
        /// Swaps the bill's own-account fields with the counterparty fields on the same object, so
        /// the record reads from the other side, then sets TradeDirection to the value passed in;
        /// the method does not derive the direction itself. The originals are copied to locals
        /// first because the forward assignments overwrite them before the reverse ones run.
        /// </summary>
        internal static void ExchangeBill(BankCardDetailsDto bill, int direction)
        {
            var accountName = bill.AccountName;
            var accountNumber = bill.AccountNumber;
            var masterAccount = bill.MasterAccount;
            var tradeBankNo = bill.TradeBankNo;
            var bankCardUser = bill.BankCardUser;
            var cardNo = bill.CardNo;
            var balance = bill.Balance;
            var tradeBankName = bill.TradeBankName;
            var isFollow = bill.IsFollow;

            bill.AccountName = bill.OtherAccountName;
            bill.AccountNumber = bill.OtherAccountNumber;
            bill.MasterAccount = bill.OtherAccountNumber;
            bill.TradeBankNo = bill.OtherBankNo;
            bill.BankCardUser = bill.OtherBankCardUser;
            bill.CardNo = bill.OtherCardNo;
            bill.Balance = bill.OtherBalance;
            bill.TradeBankName = bill.OtherBankName;
            bill.IsFollow = bill.OtherIsFollow;
            bill.OtherAccountName = accountName;
            bill.OtherAccountNumber = accountNumber;
            bill.OtherAccountNumber = masterAccount;
            bill.OtherBankCardUser = bankCardUser;
            bill.OtherBankNo = tradeBankNo;
            bill.OtherBankCardUser = bankCardUser;
            bill.OtherCardNo = cardNo;
            bill.OtherBalance = balance;
            bill.OtherBankName = tradeBankName;
            bill.OtherIsFollow = isFollow;
            bill.TradeDirection = direction;
        }

        /// <summary>
        /// Sets the named column's filter to two conditions joined by And, at least minTime and at
        /// most maxTime, so both ends are inclusive. With 08:00 to 12:00, rows at exactly 08:00 and
        /// 12:00 stay visible. colName must match a column's unique name in the grid.
        /// </summary>
        void SetupRadGridViewFilter(RadGridView radGridView, string colName, DateTime minTime, DateTime maxTime)
        {
            // Suspending notifications on both the collection and the descriptor lets the grid
            // refilter once on resume, rather than after each property change.
            radGridView.FilterDescriptors.SuspendNotifications();

            var filterDescriptor = radGridView.Columns[colName].ColumnFilterDescriptor;
            filterDescriptor.SuspendNotifications();
            filterDescriptor.FieldFilter.Filter1.Operator = FilterOperator.IsGreaterThanOrEqualTo;
            filterDescriptor.FieldFilter.Filter1.Value = minTime;
            filterDescriptor.FieldFilter.Filter1.IsCaseSensitive = false;
            filterDescriptor.FieldFilter.LogicalOperator = FilterCompositionLogicalOperator.And;
            filterDescriptor.FieldFilter.Filter2.Operator = FilterOperator.IsLessThanOrEqualTo;
            filterDescriptor.FieldFilter.Filter2.Value = maxTime;
            filterDescriptor.FieldFilter.Filter2.IsCaseSensitive = false;

            filterDescriptor.ResumeNotifications();
            radGridView.FilterDescriptors.ResumeNotifications();
        }
        /// <summary>
        /// Adds nothing of its own; cleanup is left to the base window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

        }
        #endregion
    }
}
