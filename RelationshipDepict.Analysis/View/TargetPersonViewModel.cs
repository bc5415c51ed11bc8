/*
 * Loads a task's target persons and their per-card statistics from RelationshipServiceProxy, lets
 * the user pick persons, folds the transactions between the picked persons' cards and outside
 * accounts into counterparty rows, and writes either table to an .xls file with NPOI.
 * GetTargetPeronList has to run first: it fills the cached PersonStatics and
 * RivalCardNumberStatics, which ShowPersonStaticCommandExecuted and RivalChenged later filter and
 * aggregate into the bound collections. Loading and exporting run on thread-pool tasks.
 * PersonModelList is replaced on the UI thread, and icon rendering goes through the dispatcher.
 * Tag lookups for transaction details are separate background tasks that fill tag properties after
 * the load returns.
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
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WinForm = System.Windows.Forms;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// State flows one way: a load fills the two cache lists, the selection in PersonModelList
    /// picks a subset into PersonAssetsStaticList, and that subset decides the rows of
    /// PersonRivalStaticList.
    /// </summary>
    [RegisterViewModelUrl(typeof(TargetPersonView), "TargetPersonViewModel", false)]
    public class TargetPersonViewModel : HViewModelBase
    {
        /// <summary>
        /// 任务Id
        /// </summary>
        string TaskId;

        /// <summary>
        /// Holds every person statistic returned for the task, each with its cards as Children
        /// sorted by trade count. The assets table is a filtered view of this cache, matched by Id
        /// against the selected PersonIds.
        /// </summary>
        List<PersonStaticModel> PersonStatics = new List<PersonStaticModel>();


        /// <summary>
        /// Per-account counterparty statistics for every card of every target person, appended
        /// during a load. RivalChenged reads it on each selection or mode change and sets some null
        /// fields of its items to empty strings in place.
        /// </summary>
        List<BankCardStaticModel> RivalCardNumberStatics = new List<BankCardStaticModel>();

        /// <summary>
        /// After a load with targets, index 0 is the synthetic all-persons entry, whose ElementNO
        /// is "全部" and whose PersonId is not set.
        /// </summary>
        public ObservableCollection<TargetModel> PersonModelList
        {
            get => _PersonModelList;
            set
            {
                _PersonModelList = value;
                OnPropertyChanged(nameof(PersonModelList));
            }
        }

        /// <summary>
        /// Replaced as a whole by ShowPersonStaticCommandExecuted; RivalChenged reads it to find
        /// the selected persons' cards.
        /// </summary>
        public ObservableCollection<PersonStaticModel> PersonAssetsStaticList
        {
            get => _PersonAssetsStaticList;
            set
            {
                _PersonAssetsStaticList = value;
                OnPropertyChanged(nameof(PersonAssetsStaticList));
            }
        }

        /// <summary>
        /// Built by RivalChenged, with one row per counterparty name or per counterparty account
        /// number depending on IsRivalNameStatic.
        /// </summary>
        public ObservableCollection<BankCardStaticModel> PersonRivalStaticList
        {
            get => _PersonRivalStaticList;
            set
            {
                _PersonRivalStaticList = value;
                OnPropertyChanged(nameof(PersonRivalStaticList));
            }
        }

        /// <summary>
        /// True groups counterparties by name and false groups them by account number. The
        /// counterparty export also reads this flag at export time to choose its columns.
        /// </summary>
        public bool IsRivalNameStatic
        {
            get => _IsNameStatic;
            set
            {
                _IsNameStatic = value;
                OnPropertyChanged(nameof(IsRivalNameStatic));
                // Regrouping in the setter keeps PersonRivalStaticList in step with the mode; the
                // regrouping runs on whichever thread sets the property.
                RivalChenged();
            }
        }

        /// <summary>
        /// After a load this caption carries a line break and the number of targets returned.
        /// </summary>
        public string PersonTabName
        {
            get => _PersonTabName;
            set
            {
                _PersonTabName = value;
                OnPropertyChanged(nameof(PersonTabName));
            }
        }

        public DelegateCommand ShowBankCardWithPersonNameCommand { get; set; }

        public DelegateCommand ShowPhoneWithPersonNameCommand { get; set; }

        /// <summary>
        /// The command parameter is the clicked TargetModel.
        /// </summary>
        public DelegateCommand ShowPersonStaticCommand { get; set; }

        /// <summary>
        /// Both export commands take the grid's DataItemCollection as parameter and export exactly
        /// the items it holds.
        /// </summary>
        public DelegateCommand ExportPersonDataCommand { get; set; }

        public DelegateCommand ExportRivalDataCommand { get; set; }

        public DelegateCommand AddTagsCommand { get; set; }

        ObservableCollection<TargetModel> _PersonModelList = new ObservableCollection<TargetModel>();

        ObservableCollection<PersonStaticModel> _PersonAssetsStaticList = new ObservableCollection<PersonStaticModel>();

        ObservableCollection<BankCardStaticModel> _PersonRivalStaticList = new ObservableCollection<BankCardStaticModel>();
        /// <summary>
        /// Name grouping is the starting mode.
        /// </summary>
        bool _IsNameStatic = true;

        string _PersonTabName = "目标人员";

        /// <summary>
        /// Binds the selection command and the two export commands to their private handlers.
        /// </summary>
        public TargetPersonViewModel()
        {
            ShowPersonStaticCommand = new DelegateCommand(ShowPersonStaticCommandExecuted);
            ExportPersonDataCommand = new DelegateCommand(ExportPersonDataCommandExecute);
            ExportRivalDataCommand = new DelegateCommand(ExportRivalDataCommandExecuted);
        }

        /// <summary>
        /// Starts the load for a task and returns at once. The work runs inside Task.Run with
        /// IsBusy set, so a caller cannot await it, and errors are shown through ExceptionHelper
        /// instead of being thrown. The task id is stored before the task starts, so every lookup
        /// and every model built later uses it.
        /// </summary>
        internal void GetTargetPeronList(string taskid)
        {
            TaskId = taskid;
            Task.Run(() =>
            {
                try
                {
                    IsBusy = true;
                    List<TargetModel> models = new List<TargetModel>();
                    // The all-persons entry is added before any real target so that it stays
                    // first; ShowPersonStaticCommandExecuted recognises it by its ElementNO.
                    models.Add(new TargetModel() { TargetName = "全部", ElementNO = "全部" });
                    List<TargetDto> entries = RelationshipServiceProxy.Instance.GetTargetList(TaskId, 0);
                    // A null or empty result skips all statistics work below and leaves the lists
                    // as they were, but the tab caption still updates, with a count of 0.
                    if (entries?.Count > 0)
                    {
                        entries.ForEach(r =>
                        {
                            TargetModel t = new TargetModel();
                            t.TargetName = r.Name;
                            t.PersonId = r.PersonId;
                            t.Icon = r.Icon;
                            t.Photo = r.Photo;
                            models.Add(t);
                        });
                        // The bound collection is swapped on the UI thread because this code runs
                        // on a worker thread.
                        Telerik.Windows.Controls.ViewModelBase.InvokeOnUIThread(() =>
                        {
                            PersonModelList = new ObservableCollection<TargetModel>(models);
                        });
                        // Statistics are requested by each entry's TargetName and are matched back
                        // to the list entries by PersonId.
                        var tt = RelationshipServiceProxy.Instance.GetPersonStatic(TaskId, entries.Select(T => T.TargetName).ToList());
                        PersonStatics = new List<PersonStaticModel>();
                        foreach (var t in tt)
                        {
                            var p = t.MapTo<PersonStaticModel>();
                            // A person with no cards gets an empty collection instead of null, so
                            // RivalChenged can flatten Children without a null check. Cards are
                            // ordered by trade count, highest first.
                            p.Children = t.Children == null ? new ObservableCollection<BankCardStaticDto>() : new ObservableCollection<BankCardStaticDto>(t.Children.OrderByDescending(T => T.TradeNumber));
                            // Links the statistic to its list entry so the export can find the
                            // person's photo or icon. The link stays null when no entry has that
                            // PersonId.
                            p.PersonTarget = models.FirstOrDefault(T => T.PersonId == t.Id);
                            p.TaskId = TaskId;
                            PersonStatics.Add(p);
                        }

                        OtherStaticsByAccountSearchDto otherStaticsByAccountSearchDto = new OtherStaticsByAccountSearchDto();
                        otherStaticsByAccountSearchDto.TaskId = TaskId;
                        // Collects each distinct own card number across all persons, skipping
                        // persons without cards, so the counterparty query runs once for the whole
                        // task.
                        otherStaticsByAccountSearchDto.AccountList = tt.Where(T => T.Children != null).SelectMany(T => T.Children.Select(K => K.ThisNo)).Distinct().ToList();
                        List<BankCardStaticDto> dtos = RelationshipServiceProxy.Instance.GetOtherStaticsByAccount(otherStaticsByAccountSearchDto);
                        foreach (var dto in dtos)
                        {
                            BankCardStaticModel model = dto.MapTo<BankCardStaticModel>();
                            // A null detail list is replaced on the DTO before mapping, so every
                            // model gets a non-null Children collection sorted by trade date.
                            if (dto.Children == null)
                            {
                                dto.Children = new List<BankCardDetailsDto>();
                            }
                            var tl = dto.Children.MapToList<BankCardFormDetailsModel>();
                            model.Children = new ObservableCollection<BankCardFormDetailsModel>(tl.OrderBy(T => T.TradeDate));
                            RivalCardNumberStatics.Add(model);
                        }
                        Telerik.Windows.Controls.ViewModelBase.InvokeOnUIThread(() =>
                        {
                            // Ticks the all-persons entry on the UI thread. The list cannot be
                            // empty here, because that entry was added to models above.
                            PersonModelList.FirstOrDefault().IsChecked = true;
                        });
                        // Each counterparty's details get four tag lookups: own card, other card,
                        // own holder name and other holder name. Each lookup starts its own task,
                        // so the tags can arrive after this load has finished.
                        foreach (var item in RivalCardNumberStatics)
                        {
                            LoadMasterBankCardTags(item.Children);
                            LoadOtherBankCardTags(item.Children);
                            LoadPersonTags(item.Children);
                            LoadOtherPersonTags(item.Children);
                        }
                        IsBusy = false;
                    }
                    // For example, 3 targets give 目标人员, a line break, then (3); a null result
                    // gives (0).
                    PersonTabName = string.Format("目标人员{0}({1})", Environment.NewLine, entries?.Count ?? 0);
                }
                catch (Exception ex)
                {
                    // Any failure in the load ends here, including one from a service call. The
                    // finally block then clears IsBusy.
                    ExceptionHelper.Show(ex, "加载数据失败！");
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Refreshes the assets table for the clicked entry. A null parameter, or one that is not a
        /// TargetModel, is ignored.
        /// </summary>
        private void ShowPersonStaticCommandExecuted(object obj)
        {
            if (obj != null)
            {
                TargetModel target = obj as TargetModel;
                if (target != null)
                {
                    List<string> personIds = new List<string>();
                    // With an empty person list no ids are chosen, so the assets table and the
                    // counterparty table both end up empty.
                    if (PersonModelList.Count() > 0)
                    {
                        // Choosing the all-persons entry unticks every real person and takes every
                        // PersonId in the list. Otherwise only the ticked entries count.
                        if (target.ElementNO == "全部")
                        {
                            foreach (var v in PersonModelList)
                            {
                                if (v.ElementNO != "全部")
                                {
                                    v.IsChecked = false;
                                }
                            }
                            personIds = PersonModelList.Select(T => T.PersonId).ToList();
                        }
                        else
                        {
                            personIds = PersonModelList.Where(t => t.IsChecked == true).Select(t => t.PersonId).ToList();
                        }
                    }
                    // The filter keeps the order of PersonStatics, not the order of the selection.
                    // For example, with persons A and B cached and only B ticked, the table shows
                    // B alone and the counterparty rows are rebuilt from B's cards.
                    var p = PersonStatics.Where(T => personIds.Contains(T.Id));
                    PersonAssetsStaticList = new ObservableCollection<PersonStaticModel>(p);
                    RivalChenged();
                }
            }
        }

        /// <summary>
        /// Rebuilds PersonRivalStaticList from the cached counterparty statistics for the selected
        /// persons' cards. fromRivalNumbers holds records whose ThisNo is a selected card, with the
        /// counterparty in AccountName/AccountNumber. toRivalNumbers holds records whose
        /// AccountNumber is a selected card, with the counterparty in ThisName/ThisNo. Records
        /// whose other side is also a selected card are skipped, so transfers among the selected
        /// persons never show up as counterparties. The two branches differ only in the grouping
        /// key.
        /// </summary>
        private void RivalChenged()
        {
            // This query is deferred, so each Contains below enumerates the current selection's
            // cards again.
            var personCardNumberList = PersonAssetsStaticList.SelectMany(T => T.Children.Select(K => K.ThisNo));
            // Distinct is needed because ToDictionary throws on a duplicate key, and the same card
            // number can appear more than once in the flattened list.
            Dictionary<string, string> numberDic = personCardNumberList.Distinct().ToDictionary(T => T, T => T);
            IEnumerable<BankCardStaticModel> fromRivalNumbers = RivalCardNumberStatics.Where(T => numberDic.ContainsKey(T.ThisNo));
            IEnumerable<BankCardStaticModel> toRivalNumbers = RivalCardNumberStatics.Where(T => numberDic.ContainsKey(T.AccountNumber));
            if (IsRivalNameStatic)
            {
                Dictionary<string, BankCardStaticModel> dic = new Dictionary<string, BankCardStaticModel>();
                foreach (var item in fromRivalNumbers)
                {
                    // The null name is replaced on the shared source item before the selection
                    // check, so all nameless counterparties fall into one row keyed by the empty
                    // string.
                    if (item.AccountName == null)
                    {
                        item.AccountName = "";
                    }
                    if (personCardNumberList.Contains(item.AccountNumber))
                    {
                        continue;
                    }
                    item.AccountName = string.IsNullOrEmpty(item.AccountName) ? "" : item.AccountName;
                    BankCardStaticModel temp;
                    // The first record with a given name creates the row, and later records with
                    // that name add into it.
                    if (!dic.TryGetValue(item.AccountName, out temp))
                    {
                        temp = new BankCardStaticModel() { AccountName = item.AccountName };
                        temp.Children = new ObservableCollection<BankCardFormDetailsModel>();
                        dic.Add(item.AccountName, temp);
                    }
                    // The flag is overwritten, so each row keeps the value of the last record
                    // merged into it.
                    temp.IsHaveImportFileRecord = item.IsHaveImportFileRecord;
                    temp.Children.AddRange(item.Children);
                    temp.TradeNumber += item.TradeNumber;
                    temp.TrandInCount += item.TrandInCount;
                    temp.TrandInMoney += item.TrandInMoney;
                    temp.TrandOutCount += item.TrandOutCount;
                    temp.TrandOutMoney += item.TrandOutMoney;
                    // These records already look from the selected card toward the counterparty,
                    // so inflow, outflow and balance add up directly.
                    temp.TrandBalance += item.TrandBalance;
                    temp.TrandMoney += item.TrandMoney;
                    temp.TrandMoneyUSA += item.TrandMoneyUSA;
                    temp.TradeNumberUSA += item.TradeNumberUSA;
                }
                // These records look from the counterparty toward a selected card, so the
                // counterparty is ThisName and the direction has to be flipped.
                foreach (var item in toRivalNumbers)
                {
                    if (item.ThisName == null)
                    {
                        item.ThisName = "";
                    }
                    if (personCardNumberList.Contains(item.ThisNo))
                    {
                        continue;
                    }
                    // Takes the counterparty name into a local, so the shared source model in
                    // RivalCardNumberStatics keeps its own AccountName.
                    string rivalName = string.IsNullOrEmpty(item.ThisName) ? "" : item.ThisName;
                    BankCardStaticModel temp;
                    if (!dic.TryGetValue(rivalName, out temp))
                    {
                        temp = new BankCardStaticModel() { AccountName = rivalName };
                        temp.Children = new ObservableCollection<BankCardFormDetailsModel>();
                        dic.Add(rivalName, temp);
                    }
                    temp.IsHaveImportFileRecord = item.IsHaveImportFileRecord;
                    temp.Children.AddRange(item.Children);
                    temp.TradeNumber += item.TradeNumber;
                    // Flips the direction: outflow from the record's own card is inflow on the
                    // selected side, and the other way round.
                    temp.TrandInCount += item.TrandOutCount;
                    temp.TrandInMoney += item.TrandOutMoney;
                    temp.TrandOutCount += item.TrandInCount;
                    temp.TrandOutMoney += item.TrandInMoney;
                    temp.TrandMoney += item.TrandMoney;
                    temp.TrandMoneyUSA += item.TrandMoneyUSA;
                    temp.TradeNumberUSA += item.TradeNumberUSA;
                    // The balance is recomputed from the running totals instead of being added.
                    // For example, a from-record with in 100 and out 30 gives in 100 and out 30; a
                    // to-record with in 20 and out 50 then adds 50 to in and 20 to out, giving in
                    // 150, out 50 and balance 100.
                    temp.TrandBalance = temp.TrandInMoney - temp.TrandOutMoney;
                }

                // Details merged from many records are re-sorted by trade date so the first and
                // last entries give the row's first and last trade dates. A row without details
                // gets null dates.
                foreach (var item in dic.Values)
                {
                    item.Children = new ObservableCollection<BankCardFormDetailsModel>(item.Children.OrderBy(T => T.TradeDate));
                    item.FirstTradeDate = item.Children.FirstOrDefault()?.TradeDate;
                    item.LastTradeDate = item.Children.LastOrDefault()?.TradeDate;
                }
                // Rows with the most trades come first, and rows with equal counts are ordered by
                // name.
                PersonRivalStaticList = new ObservableCollection<BankCardStaticModel>(dic.Values.OrderByDescending(T => T.TradeNumber).ThenBy(T => T.AccountName));
            }
            else
            {
                // Account-number mode mirrors name mode but keys rows by account number, and each
                // new row also stores the counterparty's name, Id and the task id.
                Dictionary<string, BankCardStaticModel> dic = new Dictionary<string, BankCardStaticModel>();
                foreach (var item in fromRivalNumbers)
                {
                    // The null number is replaced on the source item before the selection check,
                    // so all records without a number merge into one row keyed by the empty
                    // string.
                    if (item.AccountNumber == null)
                    {
                        item.AccountNumber = "";
                    }
                    if (personCardNumberList.Contains(item.AccountNumber))
                    {
                        continue;
                    }
                    item.AccountNumber = string.IsNullOrEmpty(item.AccountNumber) ? "" : item.AccountNumber;
                    BankCardStaticModel temp;
                    // The name and Id come from the first record seen for a number; later records
                    // with that number only add to the totals.
                    if (!dic.TryGetValue(item.AccountNumber, out temp))
                    {
                        temp = new BankCardStaticModel()
                        {
                            AccountNumber = item.AccountNumber,
                            AccountName = item.AccountName,
                            Id = item.Id,
                            TaskId = TaskId
                        };
                        temp.Children = new ObservableCollection<BankCardFormDetailsModel>();
                        dic.Add(item.AccountNumber, temp);
                    }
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
                foreach (var item in toRivalNumbers)
                {
                    if (item.ThisNo == null)
                    {
                        item.ThisNo = "";
                    }
                    if (personCardNumberList.Contains(item.ThisNo))
                    {
                        continue;
                    }
                    // Takes the counterparty's number into a local, the same way name mode does,
                    // so the shared source model keeps its own AccountNumber.
                    string rivalNumber = string.IsNullOrEmpty(item.ThisNo) ? "" : item.ThisNo;
                    BankCardStaticModel temp;
                    if (!dic.TryGetValue(rivalNumber, out temp))
                    {
                        // On this side the counterparty's id is ThisId, which matches the ThisNo
                        // key.
                        temp = new BankCardStaticModel()
                        {
                            AccountNumber = rivalNumber,
                            AccountName = item.ThisName,
                            Id = item.ThisId,
                            TaskId = TaskId
                        };
                        temp.Children = new ObservableCollection<BankCardFormDetailsModel>();
                        dic.Add(rivalNumber, temp);
                    }
                    temp.IsHaveImportFileRecord = item.IsHaveImportFileRecord;
                    temp.Children.AddRange(item.Children);
                    temp.TradeNumber += item.TradeNumber;
                    // Counts and amounts are flipped as in name mode, for the same reason.
                    temp.TrandInCount += item.TrandOutCount;
                    temp.TrandInMoney += item.TrandOutMoney;
                    temp.TrandOutCount += item.TrandInCount;
                    temp.TrandOutMoney += item.TrandInMoney;
                    temp.TrandMoney += item.TrandMoney;
                    temp.TrandMoneyUSA += item.TrandMoneyUSA;
                    temp.TradeNumberUSA += item.TradeNumberUSA;
                    // The balance is again inflow minus outflow of the running totals, which
                    // replaces any balance the first loop added for this row.
                    temp.TrandBalance = temp.TrandInMoney - temp.TrandOutMoney;
                }
                foreach (var item in dic.Values)
                {
                    item.Children = new ObservableCollection<BankCardFormDetailsModel>(item.Children.OrderBy(T => T.TradeDate));
                    item.FirstTradeDate = item.Children.FirstOrDefault()?.TradeDate;
                    item.LastTradeDate = item.Children.LastOrDefault()?.TradeDate;
                }
                PersonRivalStaticList = new ObservableCollection<BankCardStaticModel>(dic.Values.OrderByDescending(T => T.TradeNumber).ThenBy(T => T.AccountName));
            }
        }

        #region 导出统计数据
        /// <summary>
        /// Exports the selected person statistics with each person's cards nested under them. The
        /// save dialog runs on the calling thread; the workbook is built and written on a worker
        /// task while IsBusy is shown.
        /// </summary>
        private void ExportPersonDataCommandExecute(object obj)
        {
            // An empty selection shows a notice and exports nothing.
            var selectedItems = obj as DataItemCollection;
            var exportDataList = selectedItems.Cast<PersonStaticModel>().ToList();
            if (exportDataList == null || exportDataList.Count == 0)
            {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }
            string FilePath = "";
            WinForm.SaveFileDialog dialog = new WinForm.SaveFileDialog();
            dialog.Filter = "Excel文件|*.xls";
            if (dialog.ShowDialog() == WinForm.DialogResult.OK)
            {
                BusyContent = "正在导出，请稍后...";
                IsBusy = true;
                Task.Run(() =>
                {
                    try
                    {
                        FilePath = dialog.FileName;
                        HSSFWorkbook workbook = new HSSFWorkbook();

                        ISheet sheet = workbook.CreateSheet("人员列表");
                        HSSFCellStyle styleHeader = CreateHeaderStyle(workbook);
                        HSSFCellStyle style = CreateCellStyle(workbook);
                        HSSFCellStyle backgroudstyle = CreateCellBackgroundStyle(workbook);

                        // FileMode.Create truncates an existing file, so a file chosen in the
                        // dialog is overwritten.
                        using (FileStream fs = new FileStream(FilePath, FileMode.Create))
                        {
                            // Keeps, per column index, the largest byte count written so far in
                            // header and data rows, so columns can be sized once all rows exist.
                            Dictionary<int, int> cellMaxDic = new Dictionary<int, int>();
                            string[] titleArray = { "序号", "图标", "姓名/代号", "标签", "证件号码", "手机卡", "银行账户", "交易总额", "交易总笔数", "资金流入总额", "资金流入笔数", "资金流出总额", "资金流出笔数", "交易差额", "外币交易总额", "外币交易笔数" };
                            CreateHeaderRow(sheet, 0, titleArray, styleHeader, style, ref cellMaxDic);
                            // The first three child-header cells are blank placeholders so the
                            // card columns start at the fourth column; the first entry is replaced
                            // for each person below.
                            string[] childTitleArray = { " ", " ", " ", "序号", "银行账户", "交易总额", "交易总笔数", "流入次数", "流出次数", "流入总额", "流出总额", "交易差额", "当前余额", "外币交易额", "外币交易次数", "取现金额", "存款金额", "最早交易时间", "最后交易时间" };

                            int counter = 0;
                            exportDataList.ToList().ForEach(p =>
                            {
                                // The first cell is the sheet row index, not the person's ordinal,
                                // because the person row, the card header and the card rows all
                                // share counter. The icon column gets an empty string here, and
                                // CreateDataRow draws the picture into it.
                                List<object> valueList = new List<object>() { (counter += 1).ToString(), "", p.Name, p.TagObject.ToString(), p.CardNo, p.PhoneNumber, p.CardNumber, GetRound2(p.TradeMoneySum), p.TradeAllCount, GetRound2(p.TradeInMoney), p.TradeInCount, GetRound2(p.TradeOutMoney), p.TradeOutCount, GetRound2(p.TradeInOutMoney), GetRound2(p.CurrencyMoney), p.CurrencyCount };
                                // Passing p lets CreateDataRow draw the person's photo or icon in
                                // the 图标 column.
                                CreateDataRow(workbook, sheet, counter, titleArray, valueList, backgroudstyle, style, ref cellMaxDic, p);

                                // Layout example: the first person is row 1, its card header is
                                // row 2, two cards are rows 3 and 4, and the next person is row 5.
                                childTitleArray[0] = (counter += 1).ToString();
                                // A skipColCount of 3 keeps the three placeholder cells in the
                                // plain style, so only the card headings get the header look.
                                CreateHeaderRow(sheet, counter, childTitleArray, styleHeader, style, ref cellMaxDic, 3);
                                var Children = p.Children;
                                int childCounter = 0;
                                foreach (var c in Children)
                                {
                                    childCounter++;
                                    List<object> children = new List<object>() { (counter += 1).ToString(), " ", " ", childCounter.ToString(), c.ThisNo, GetRound2(c.TrandMoney), c.TradeNumber, c.TrandInCount, c.TrandOutCount, GetRound2(c.TrandInMoney), GetRound2(c.TrandOutMoney), GetRound2(c.TrandBalance), GetRound2(c.Balance), GetRound2(c.TrandMoneyUSA), c.TradeNumberUSA, GetRound2(c.TotalCashOutlMoney), GetRound2(c.TotalCashInlMoney), c.FirstTradeDate, c.LastTradeDate };
                                    CreateDataRow(workbook, sheet, counter, childTitleArray, children, backgroudstyle, style, ref cellMaxDic);
                                }

                            });

                            // Widths are set once all rows exist, in NPOI units of 1/256 of a
                            // character. A column whose widest text is 10 bytes gets (10+1)*256 =
                            // 2816. Columns of 5 bytes or fewer keep the width CreateHeaderRow
                            // gave them.
                            foreach (var k in cellMaxDic.Keys)
                            {
                                if (cellMaxDic[k] > 5)
                                {
                                    var cellwidth = (cellMaxDic[k] + 1) * 256;
                                    // The cap keeps the width under the 255-character column limit
                                    // of the format, which NPOI enforces.
                                    if (cellwidth > 65000)
                                    {
                                        cellwidth = 65000;
                                    }
                                    sheet.SetColumnWidth(k, cellwidth);
                                }
                            }
                            // Nothing reaches the file until this single write of the whole
                            // workbook.
                            workbook.Write(fs);
                        }
                        ToolDialog.ShowInfo("文件导出成功");
                    }
                    catch (Exception ex)
                    {
                        // A message containing the localized text for a file used by another
                        // process gets its own notice, and any other failure gets a generic one;
                        // both are logged.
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
        #endregion

        #region 导出统计数据
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="obj"></param>
        private void ExportRivalDataCommandExecuted(object obj)
        {
            // Follows the same flow as the person export, but writes one flat row per
            // counterparty, with columns chosen by IsRivalNameStatic at export time.
            var selectedItems = obj as DataItemCollection;
            var exportDataList = selectedItems.Cast<BankCardStaticModel>().ToList();
            if (exportDataList == null || exportDataList.Count == 0)
            {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }
            string FilePath = "";
            WinForm.SaveFileDialog dialog = new WinForm.SaveFileDialog();
            dialog.Filter = "Excel文件|*.xls";
            if (dialog.ShowDialog() == WinForm.DialogResult.OK)
            {
                BusyContent = "正在导出，请稍后...";
                IsBusy = true;
                Task.Run(() =>
                {
                    try
                    {
                        FilePath = dialog.FileName;
                        HSSFWorkbook workbook = new HSSFWorkbook();
                        ISheet sheet = workbook.CreateSheet("对手分析统计");
                        HSSFCellStyle styleHeader = CreateHeaderStyle(workbook);
                        HSSFCellStyle style = CreateCellStyle(workbook);
                        HSSFCellStyle backgroudstyle = CreateCellBackgroundStyle(workbook);

                        using (FileStream fs = new FileStream(FilePath, FileMode.Create))
                        {
                            Dictionary<int, int> cellMaxDic = new Dictionary<int, int>();

                            string[] titleArray;
                            // Number mode adds the account number, the import-record flag and the
                            // tag columns, matching the fields RivalChenged fills only in that
                            // mode.
                            if (!IsRivalNameStatic)
                            {
                                titleArray = new string[] { "序号", "交易对手账卡号", "对手账户名称", "是否调单", "标签", "交易总额", "交易总笔数", "交易差额", "资金流入总额", "资金流入笔数", "资金流出总额", "资金流出笔数", "外币交易额", "外币交易次数", "最早交易时间", "最后交易时间" };

                            }
                            else
                            {
                                titleArray = new string[] { "序号", "对手账户名称", "交易总额", "交易总笔数", "交易差额", "资金流入总额", "资金流入笔数", "资金流出总额", "资金流出笔数", "外币交易额", "外币交易次数", "最早交易时间", "最后交易时间" };
                            }

                            CreateHeaderRow(sheet, 0, titleArray, styleHeader, style, ref cellMaxDic);

                            int counter = 0;

                            exportDataList.ToList().ForEach(p =>
                            {
                                List<object> valueList;
                                if (!IsRivalNameStatic)
                                {
                                    // Values must follow titleArray position by position. Dates
                                    // are preformatted as text, and CreateDataRow writes the bool
                                    // flag as its ToString text.
                                    valueList = new List<object>() { (counter += 1).ToString(), p.AccountNumber, p.AccountName, p.IsHaveImportFileRecord, p.TagObjectFilter, GetRound2(p.TrandMoney), p.TradeNumber, GetRound2(p.TrandBalance), GetRound2(p.TrandInMoney), p.TrandInCount, GetRound2(p.TrandOutMoney), p.TrandOutCount, GetRound2(p.TrandMoneyUSA), p.TradeNumberUSA, p.FirstTradeDate?.ToString("yyyy-MM-dd"), p.LastTradeDate?.ToString("yyyy-MM-dd") };
                                }
                                else
                                {
                                    valueList = new List<object>() { (counter += 1).ToString(), p.AccountName, GetRound2(p.TrandMoney), p.TradeNumber, GetRound2(p.TrandBalance), GetRound2(p.TrandInMoney), p.TrandInCount, GetRound2(p.TrandOutMoney), p.TrandOutCount, GetRound2(p.TrandMoneyUSA), p.TradeNumberUSA, p.FirstTradeDate?.ToString("yyyy-MM-dd"), p.LastTradeDate?.ToString("yyyy-MM-dd") };
                                }
                                // No person is passed and neither title array has a 图标 column, so
                                // this export draws no pictures.
                                CreateDataRow(workbook, sheet, counter, titleArray, valueList, backgroudstyle, style, ref cellMaxDic);
                            });

                            foreach (var k in cellMaxDic.Keys)
                            {
                                if (cellMaxDic[k] > 5)
                                {
                                    var cellwidth = (cellMaxDic[k] + 1) * 256;
                                    if (cellwidth > 65000)
                                    {
                                        cellwidth = 65000;
                                    }
                                    sheet.SetColumnWidth(k, cellwidth);
                                }
                            }
                            workbook.Write(fs);
                        }
                        ToolDialog.ShowInfo("文件导出成功");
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
                        ExceptionHelper.CatchAndLog(ex);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
        }
        #endregion

        #region 核心导出方法
        /// <summary>
        /// Writes one header row at row index counter and raises the recorded byte count of each
        /// column to at least its title's.
        /// </summary>
        private void CreateHeaderRow(ISheet sheet, int counter, string[] titleArray, HSSFCellStyle styleHeader, HSSFCellStyle style, ref Dictionary<int, int> cellMaxDic, int skipColCount = 0)
        {
            IRow irow1 = sheet.CreateRow(counter);
            for (int i = 0; i < titleArray.Length; i++)
            {
                ICell cell = irow1.CreateCell(i);
                cell.SetCellValue(titleArray[i]);
                // Sets starting widths of 20*64 = 1280 units for the first column and 40*64 = 2560
                // for the others. The export's final sizing loop overrides them for wider columns.
                if (i == 0)
                {
                    sheet.SetColumnWidth(i, 20 * 64);
                }
                else
                {
                    sheet.SetColumnWidth(i, 40 * 64);
                }
                // Columns below skipColCount get the plain style; with the default of 0, every
                // cell gets the header style.
                if (i > skipColCount - 1)
                {
                    cell.CellStyle = styleHeader;
                }
                else
                {
                    cell.CellStyle = style;
                }
                // Width is measured in bytes of Encoding.Default, not in characters, so the result
                // depends on the system's default code page.
                var byteCount = Encoding.Default.GetByteCount(titleArray[i].ToString());
                if (!cellMaxDic.ContainsKey(i))
                {
                    cellMaxDic.Add(i, byteCount);
                }
                else
                {
                    if (cellMaxDic[i] < byteCount)
                        cellMaxDic[i] = byteCount;
                }
            }
            // Height is in twentieths of a point, so 25*20 makes the header row 25 points tall.
            irow1.Height = 25 * 20;
        }

        /// <summary>
        /// Writes one data row at index counter. valueList must have at least as many entries as
        /// titleArray. A null value leaves its cell empty but still styled. A column titled 图标 gets
        /// a picture when a person is supplied.
        /// </summary>
        private void CreateDataRow(HSSFWorkbook workbook, ISheet sheet, int counter, string[] titleArray, List<object> valueList, HSSFCellStyle backgroudstyle, HSSFCellStyle style, ref Dictionary<int, int> cellMaxDic, PersonStaticModel p = null)
        {
            IRow dataRow = sheet.CreateRow(counter);
            for (int i = 0; i < titleArray.Length; i++)
            {
                ICell cell = dataRow.CreateCell(i);
                if (valueList[i] != null)
                {
                    if (titleArray[i].Equals("图标"))
                    {
                        cell.SetCellValue("");
                        // Without a person the loop moves on at once, so this cell also skips the
                        // alternating style below.
                        if (p == null)
                        {
                            continue;
                        }
                        byte[] bytes = null;
                        // A stored photo takes precedence. Its id is parsed as a Guid and the file
                        // is downloaded in full; a photo id that does not parse throws, and the
                        // export's catch reports it.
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
                            // Without a photo, the person's icon is used when the shared icon
                            // resource contains it; otherwise the "man" icon is used.
                            if (SystemContext.IconResource != null && SystemContext.IconResource.Contains(p.PersonTarget?.Icon))
                            {
                                bytes = GetIconByte(p.PersonTarget?.Icon);
                            }
                            else
                            {
                                bytes = GetIconByte("man");
                            }
                        }
                        // Makes the row 40 points tall to fit the picture.
                        dataRow.Height = 40 * 20;
                        int pictureIdx = workbook.AddPicture(bytes, PictureType.PNG);
                        HSSFCreationHelper helper = (HSSFCreationHelper)workbook.GetCreationHelper();
                        HSSFPatriarch patriarch = (HSSFPatriarch)sheet.CreateDrawingPatriarch();
                        HSSFClientAnchor anchor = (HSSFClientAnchor)helper.CreateClientAnchor();
                        // The picture is anchored from column i, row counter (offset 50, 15 inside
                        // that cell) to the top-left of column i+1, row counter+1, so it fills one
                        // cell.
                        anchor.SetAnchor((short)i, counter, 50, 15, (short)(i + 1), counter + 1, 0, 0);
                        patriarch.CreatePicture(anchor, pictureIdx);

                        // The icon column's recorded width is set to 8 whatever came before, which
                        // the final sizing turns into (8+1)*256 = 2304.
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
                        var byteCount = Encoding.Default.GetByteCount(valueList[i].ToString());
                        var typeCode = valueList[i].GetType();
                        // double, decimal and int become numeric cells; any other type is written
                        // as its ToString text.
                        if (typeCode == typeof(double) || typeCode == typeof(decimal) || typeCode == typeof(int))
                        {
                            cell.SetCellValue(Convert.ToDouble(valueList[i]));
                        }
                        else
                        {
                            cell.SetCellValue(valueList[i].ToString());
                        }
                        if (!cellMaxDic.ContainsKey(i))
                        {
                            cellMaxDic.Add(i, byteCount);
                        }
                        else
                        {
                            if (cellMaxDic[i] < byteCount)
                            {
                                cellMaxDic[i] = byteCount;
                            }
                        }
                    }
                }
                // Styles alternate by the parity of the sheet row index, not by record: odd rows
                // get the style from CreateCellBackgroundStyle.
                if (counter % 2 != 0)
                {
                    cell.CellStyle = backgroudstyle;
                }
                else
                {
                    cell.CellStyle = style;
                }
            }
        }

        /// <summary>
        /// Centred cell style with thin borders on all sides; the colour values are workbook
        /// palette indexes.
        /// </summary>
        private static HSSFCellStyle CreateCellBackgroundStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle backgroudstyle = (HSSFCellStyle)workbook.CreateCellStyle();
            backgroudstyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            backgroudstyle.BorderBottom = BorderStyle.Thin;
            backgroudstyle.BorderLeft = BorderStyle.Thin;
            backgroudstyle.BorderRight = BorderStyle.Thin;
            backgroudstyle.BorderTop = BorderStyle.Thin;
            backgroudstyle.BottomBorderColor = 30;
            backgroudstyle.LeftBorderColor = 30;
            backgroudstyle.RightBorderColor = 30;
            backgroudstyle.TopBorderColor = 30;
            backgroudstyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            return backgroudstyle;
        }

        private static HSSFCellStyle CreateCellStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.BorderTop = BorderStyle.Thin;
            style.BottomBorderColor = 30;
            style.LeftBorderColor = 30;
            style.RightBorderColor = 30;
            style.TopBorderColor = 30;
            return style;
        }

        /// <summary>
        /// Each call creates a new style and a new bold font in the given workbook, so each export
        /// creates its styles once per workbook.
        /// </summary>
        private static HSSFCellStyle CreateHeaderStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle styleHeader = (HSSFCellStyle)workbook.CreateCellStyle();
            styleHeader.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            styleHeader.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            styleHeader.FillForegroundColor = 44;
            styleHeader.FillPattern = FillPattern.SolidForeground;
            IFont f = workbook.CreateFont();
            f.FontHeight = 14 * 14;
            styleHeader.BorderBottom = BorderStyle.Thin;
            styleHeader.BorderLeft = BorderStyle.Thin;
            styleHeader.BorderRight = BorderStyle.Thin;
            styleHeader.BorderTop = BorderStyle.Thin;
            styleHeader.BottomBorderColor = 30;
            styleHeader.LeftBorderColor = 30;
            styleHeader.RightBorderColor = 30;
            styleHeader.TopBorderColor = 30;
            f.IsBold = true;
            styleHeader.SetFont(f);
            return styleHeader;
        }

        #endregion ;

        #region 将图标导出为byte
        /// <summary>
        /// 将图标导出为byte
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        private byte[] GetIconByte(string icon)
        {
            // Export code runs on a worker task, but WPF visuals must be built on the UI thread,
            // so the method calls itself again through the dispatcher and blocks until the PNG
            // bytes come back.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() => GetIconByte(icon));
            }
            byte[] bytes = new byte[0];
            try
            {
                //获取图层显示和等比拉伸方式
                Viewbox viewbox = new Viewbox();
                // Looks up the icon by key in SystemContext.IconResource as a DataTemplate and
                // uses the first SvgCanvas in its content. A failure while building the visual
                // ends in the catch below.
                var svgCanvas = VisualHelper.GetChild<SvgCanvas>((SystemContext.IconResource[icon] as DataTemplate).LoadContent());
                viewbox.Child = svgCanvas;
                viewbox.Stretch = Stretch.Uniform;
                // Measure and Arrange lay out the viewbox at 36 by 36 without placing it in a
                // window, so RenderTargetBitmap has a laid-out visual to draw.
                viewbox.Measure(new Size(36, 36));
                viewbox.Arrange(new Rect(0, 0, 36, 36));
                viewbox.InvalidateArrange();
                viewbox.InvalidateMeasure();
                viewbox.UpdateLayout();
                //获取图层大小
                RenderTargetBitmap userControlBitmap = new RenderTargetBitmap(36, 36, 96, 96, PixelFormats.Pbgra32);
                // Renders at 96 DPI, so 36 device-independent units become a 36 by 36 pixel image.
                userControlBitmap.Render(viewbox);
                //生成图片流
                using (MemoryStream stream = new MemoryStream())
                {
                    // Encodes as PNG to match the PictureType.PNG the export registers the picture
                    // with.
                    PngBitmapEncoder PNGEncoder = new PngBitmapEncoder() { Frames = { BitmapFrame.Create(userControlBitmap) } };
                    PNGEncoder.Save(stream);
                    bytes = new byte[stream.Length];
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Read(bytes, 0, bytes.Length);
                    stream.Close();
                }
            }
            catch (Exception e)
            {
                // On failure the error is logged and the empty array is returned.
                ExceptionHelper.CatchAndLog(e);
            }
            return bytes;
        }
        #endregion

        #region 转换数据格式
        /// <summary>
        /// 转换数据格式
        /// </summary>
        /// <param name="origianal"></param>
        /// <returns></returns>
        private decimal GetRound2(decimal? origianal)
        {
            // A null amount exports as 0.
            if (origianal == null)
            {
                return 0;
            }
            // Math.Round uses banker's rounding by default, so 2.345 becomes 2.34 and 2.355
            // becomes 2.36.
            return Math.Round(origianal.Value, 2);
        }
        #endregion

        #region 主卡加载标签
        /// <summary>
        /// 主卡加载标签
        /// </summary>
        /// <param name="models"></param>
        private static void LoadMasterBankCardTags(IEnumerable<BankCardFormDetailsModel> models)
        {
            // Attaches an own-card tag to every detail whose MasterAccount has a card archive. All
            // four tag loaders share one shape: they skip empty input, take the task id from the
            // first detail, request archives for the distinct keys, and set the tag on each
            // matching detail from a background task, so the caller does not wait and the tags
            // appear later.
            if (models == null)
            {
                return;
            }
            if (models.Count() == 0)
            {
                return;
            }
            // The first detail's TaskId stands for all of them; an empty one cancels the lookup.
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }
            // Keys are collected before the task starts, and Distinct sends each account only
            // once.
            List<string> cards = models.Select(t => t.MasterAccount).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                List<BankCardSimpleDto> archives = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (archives != null)
                {
                    foreach (var item in archives)
                    {
                        if (!string.IsNullOrEmpty(item.AccountNumber))
                        {
                            foreach (var m in models)
                            {
                                // Each detail with the matching account gets its own tag model,
                                // and archives with an empty account number are skipped.
                                if (m.MasterAccount == item.AccountNumber)
                                {
                                    BankCardFormCardTagModel tag = new BankCardFormCardTagModel()
                                    {
                                        Id = item.Id,
                                        Account = item.AccountNumber,
                                        TaskId = taskId
                                    };

                                    m.MasterBankCardTagModel = tag;
                                }
                            }
                        }
                    }
                }
            });
        }
        #endregion

        #region 对手卡加载标签
        /// <summary>
        /// 对手卡加载标签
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
            // Works like the own-card loader, but keys on OtherAccountNumber and sets
            // OtherBankCardTagModel.
            List<string> cards = models.Select(t => t.OtherAccountNumber).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                List<BankCardSimpleDto> archives = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (archives != null)
                {
                    foreach (var item in archives)
                    {
                        if (!string.IsNullOrEmpty(item.AccountNumber))
                        {
                            foreach (var m in models)
                            {
                                if (m.OtherAccountNumber == item.AccountNumber)
                                {
                                    BankCardFormCardTagModel tag = new BankCardFormCardTagModel()
                                    {
                                        Id = item.Id,
                                        Account = item.AccountNumber,
                                        TaskId = taskId
                                    };

                                    m.OtherBankCardTagModel = tag;
                                }
                            }
                        }
                    }
                }
            });
        }
        #endregion

        #region 主卡人员加载标签
        /// <summary>
        /// 主卡人员加载标签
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
            // Person tags are matched by AccountName against archive names, not by account number,
            // and archives with empty names are skipped.
            List<string> personNames = models.Select(t => t.AccountName).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                List<PersonSimpleDto> archives = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (archives != null)
                {
                    foreach (var item in archives)
                    {
                        if (!string.IsNullOrEmpty(item.Name))
                        {
                            foreach (var m in models)
                            {
                                if (m.AccountName == item.Name)
                                {
                                    BankCardFormPersonTagModel tag = new BankCardFormPersonTagModel()
                                    {
                                        Id = item.Id,
                                        PersonName = item.Name,
                                        TaskId = taskId
                                    };

                                    m.PersonTagModel = tag;
                                }
                            }
                        }
                    }
                }
            });
        }
        #endregion

        #region 对手人员加载标签
        /// <summary>
        /// 对手人员加载标签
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
            // Works like LoadPersonTags, but keys on OtherAccountName and sets
            // OtherPersonTagModel.
            List<string> personNames = models.Select(t => t.OtherAccountName).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                List<PersonSimpleDto> archives = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (archives != null)
                {
                    foreach (var item in archives)
                    {
                        if (!string.IsNullOrEmpty(item.Name))
                        {
                            foreach (var m in models)
                            {
                                if (m.OtherAccountName == item.Name)
                                {
                                    BankCardFormPersonTagModel tag = new BankCardFormPersonTagModel()
                                    {
                                        Id = item.Id,
                                        PersonName = item.Name,
                                        TaskId = taskId
                                    };

                                    m.OtherPersonTagModel = tag;
                                }
                            }
                        }
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Drops the cached and bound collections before the base dispose; setting the bound lists
        /// to null raises their change notifications.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            PersonStatics = null;
            RivalCardNumberStatics = null;
            PersonStatics = null;
            PersonRivalStaticList = null;
            PersonAssetsStaticList = null;
            base.Dispose(disposing);
        }

    }
}
