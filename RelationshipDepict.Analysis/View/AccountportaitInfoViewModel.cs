/*
 * View model for the account analysis portrait window of one bank account. InitParm reads the task
 * id, edit flag, account number and optional relation-diagram data from its parameter dictionary.
 * It then fills BankCardModel and the related flags from the shared service proxy singleton, and
 * builds two pie data sets: the inflow/outflow share and the per-currency share. The commands open
 * other windows by URI, built from TaskId and BankCardModel.AccountNumber, so they depend on
 * InitParm having run. The person-related commands write BankCardUser and PersonID into
 * BankCardModel and hand the model to whoever set ConfirmComplated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Data;
using Point = System.Windows.Point;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AccountportaitInfoViewModel.cs
    /// 账户分析画像viewmodel
    /// </summary>
    [RegisterViewModelUrl(typeof(AccountportaitInfoView))]
    public class AccountportaitInfoViewModel : RsWindowBase
    {        
        /// <summary>
        /// Fixes the window size at 930 by 730, binds each created command to its private handler,
        /// and starts with the Windows8 chart palette.
        /// </summary>
        public AccountportaitInfoViewModel()
        {
            Width = 930;
            Height = 730;
            AccountNumberDoubleClickCommand = new DelegateCommand(AccountNumberDoubleClickCommandExecute);
            DeletedTagCommand = new DelegateCommand(DeletedTagCommandExecute);
            SelectPersonCommand = new DelegateCommand(SelectPersonCommandExecute);
            AddPersonCommand = new DelegateCommand(AddPersonCommandExecute);
            ShowBankCardDetailsCommand = new DelegateCommand(ShowBankCardDetailsCommandExecute);
            ChangePersonCommand = new DelegateCommand(ChangePersonCommandExecute);
            OpenImportFileRecordCommand = new DelegateCommand(OpenImportFileRecordCommandExecute);
            CopyAccountNumber = new DelegateCommand(CopyAccountNumberExecute);
            ExportAccountNumberReportCommand = new DelegateCommand(ExportAccountNumberReportCommandExecute);
            Palette = ChartPalettes.Windows8;
        }

        /// <summary>
        /// 确认完成事件
        /// </summary>
        public Action<BankCardStaticModel> ConfirmComplated;
        /// <summary>
        /// 取消完成事件
        /// </summary>
        public Action<int> CancleComplated;
        /// <summary>
        /// 名称校验事件
        /// </summary>
        public Func<string, bool> ValidateNameEvent;
        /// <summary>
        /// 当前关系图数据
        /// </summary>
        private CurrentRelationDiagramModel curCurrent;

        public bool CanEdit { get; set; } = true;
        /// <summary>
        /// 是否只读（只可查看信息）
        /// </summary>
        public bool IsReadonly { get; set; }
        /// <summary>
        /// 任务id
        /// </summary>
        public string TaskId { get; set; }
        /// <summary>
        /// 银行卡账户
        /// </summary>
        public string AccountNumber { get; set; }
        /// <summary>
        /// 银行卡
        /// </summary>
        private BankCardStaticModel _BankCardModel;
        /// <summary>
        /// Notifies only when the whole model is replaced, as in InitParm or GetBankCardComplated;
        /// later assignments to its BankCardUser or PersonID do not raise this property.
        /// </summary>
        public BankCardStaticModel BankCardModel
        {
            get { return _BankCardModel; }
            set { _BankCardModel = value; this.OnPropertyChanged(() => this.BankCardModel); }
        }
        /// <summary>
        /// Holds the new person built by ChangePersonCommandExecute when no existing person
        /// matches; the same instance is also placed on BankCardModel.AddPerson.
        /// </summary>
        public UserPersonModel AddPerson { get; set; }
        private string _PersonName { get; set; }
        /// <summary>
        /// 是否可以查看账户详情记录
        /// </summary>
        public bool CanShowPhoneDetails { get; set; }
        /// <summary>
        /// 人员摘要记录
        /// </summary> 
        private List<SurveyArchiveDto> _surveyarchivList;
        /// <summary>
        /// Assigned only when the service returns a non-empty list, so with no summaries it stays
        /// null rather than empty.
        /// </summary>
        public List<SurveyArchiveDto> SurveyarchivList
        {
            get { return _surveyarchivList; }
            set
            {
                this._surveyarchivList = value;
                this.OnPropertyChanged(() => this.SurveyarchivList);
            }
        }

        /// <summary>
        /// 是否有导入卷宗记录
        /// </summary>
        private bool _isHaveImportFileRecord;
        /// <summary>
        /// Set once in InitParm and queried again whenever the import record window reports a
        /// deletion.
        /// </summary>
        public bool IsHaveImportFileRecord
        {
            get
            {
                return this._isHaveImportFileRecord;
            }

            set
            {
                this._isHaveImportFileRecord = value;
                this.OnPropertyChanged(() => this.IsHaveImportFileRecord);
            }
        }

        /// <summary>
        /// 是否可以打开账户
        /// </summary>
        public bool IsCanOpenAccountNumber
        {
            // True only when GetBankAccountInfoByAccount returned a non-null record during
            // InitParm.
            get { return _isCanOpenAccountNumber; }
            set { _isCanOpenAccountNumber = value; this.OnPropertyChanged(() => this.IsCanOpenAccountNumber); }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        private object _data;
        /// <summary>
        /// 是否可以打开账户
        /// </summary>
        private bool _isCanOpenAccountNumber;

        /// <summary>
        /// Data holds the inflow/outflow pie and Data2 the currency pie. The object-typed != is a
        /// reference comparison, and InitParm always passes a new list, so each assignment raises a
        /// notification.
        /// </summary>
        public object Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    this._data = value;
                    this.OnPropertyChanged(() => this.Data);
                }
            }
        }
        public object Data2
        {
            get { return _data2; }
            set
            {
                if (_data2 != value)
                {
                    this._data2 = value;
                    this.OnPropertyChanged(() => this.Data2);
                }
            }
        }
        /// <summary>
        /// 数据源
        /// </summary>
        private object _data2;

        /// <summary>
        /// 图标调色板
        /// </summary> 
        private ChartPalette _palette;
        public ChartPalette Palette
        {
            get { return _palette; }
            set
            {
                if (_palette != value)
                {
                    _palette = value;
                    this.OnPropertyChanged(() => this.Palette);
                }
            }
        }
        private List<ChartPalette> _palettes;
        public List<ChartPalette> Palettes
        {
            get { return _palettes; }
            set
            {
                if (_palettes != value)
                {
                    _palettes = value;
                    this.OnPropertyChanged(() => this.Palettes);
                }
            }
        }
        #region 命令
        /// <summary>
        /// 账户标签双击事件（取消或重命名账户）
        /// <summary>
        public DelegateCommand AccountNumberDoubleClickCommand { get; set; }
        /// <summary>
        /// 删除账户标签
        /// <summary>
        public DelegateCommand DeletedTagCommand { get; set; }
        /// <summary>
        /// 添加账户标签
        /// <summary>
        public DelegateCommand AddTagCommand { get; set; }
        /// <summary>
        /// 添加人员档案
        /// <summary>
        public DelegateCommand AddPersonCommand { get; set; }
        /// <summary>
        /// 重命名账户（选择已有账户名）
        /// <summary>
        public DelegateCommand SelectPersonCommand { get; set; }
        /// <summary>
        /// 显示账户详情记录
        /// </summary>
        public DelegateCommand ShowBankCardDetailsCommand { get; set; }
        /// <summary>
        /// 更换账户名
        /// </summary>
        public DelegateCommand ChangePersonCommand { get; set; }
        /// <summary>
        /// 打开导入卷宗记录页面
        /// </summary>
        public DelegateCommand OpenImportFileRecordCommand { get; set; }

        /// <summary>
        /// Copies its command parameter as text; it does not read AccountNumber itself.
        /// </summary>
        public DelegateCommand CopyAccountNumber { get; set; }
        /// <summary>
        /// 导出银行账户信息报表
        /// </summary>
        public DelegateCommand ExportAccountNumberReportCommand { get; set; }
        #endregion

        /// <summary>
        /// 窗口初始化
        /// <summary>
        /// <param name="param">初始化参数</param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Every step runs inside one try whose catch is empty. An exception at any point ends
            // initialization there, shows no message, and leaves all later properties at whatever
            // they held.
            try
            {
                this.Name = "账户分析画像";
                // Without parameters, TaskId and AccountNumber stay null, BankCardModel is
                // replaced by an empty model below, and every later query runs with null keys.
                if (param != null)
                {
                    //任务id
                    if (param.ContainsKey("taskid"))
                    {
                        TaskId = param["taskid"].ToString();
                    }
                    //是否可编辑，备注、标签
                    if (param.ContainsKey("canedit"))
                    {
                        // bool.Parse accepts only "True" or "False" in any letter case; any other
                        // text throws and ends initialization through the catch.
                        CanEdit = bool.Parse(param["canedit"].ToString());
                    }
                    //账户
                    if (param.ContainsKey("accountnumber"))
                    {
                        AccountNumber = param["accountnumber"].ToString();
                    }
                    // Card data is fetched by task and account, mapped to BankCardStaticDto and
                    // bound into a fresh model; later queries key on BankCardModel.AccountNumber,
                    // not on the raw parameter.
                    var porxy = RelationshipServiceProxy.Instance as IBankData;
                    var data = porxy.GetBankCardInfoByNO(TaskId, AccountNumber);
                    BankCardModel = BankCardStaticModel.BindToModel(data.MapTo<BankCardStaticDto>());
                    //根据账户查询关系中心人员id更改对应数据
                    if (param.ContainsKey("data") && param["data"] != null && param["data"] is CurrentRelationDiagramModel)
                    {
                        // Only BankCardUser and PersonID are taken from the diagram's data, so the
                        // person assigned in the relation diagram overrides the stored owner while
                        // all other fields keep the service values.
                        curCurrent = (CurrentRelationDiagramModel)param["data"];
                        if (curCurrent != null)
                        {
                            var bank = curCurrent.Data.MapTo<BankCardStaticModel>();
                            if (bank != null)
                            {
                                this.BankCardModel.BankCardUser = bank.BankCardUser;
                                this.BankCardModel.PersonID = bank.PersonID;
                            }
                        }
                    }
                }
                // Guarantees a model object for the queries below and for every command handler.
                if(BankCardModel == null)
                {
                    BankCardModel = new BankCardStaticModel();
                }
                //账户详细信息数量
                var count = RelationshipServiceProxy.Instance.GetBankCardDetailsCount(TaskId, this.BankCardModel.AccountNumber);
                // Any count of one or more enables the account details view.
                this.CanShowPhoneDetails = count > 0;
                //根据账户查询是否有人员摘要的记录
                var list = RelationshipServiceProxy.Instance.GetSurveyarchiveByAccountNo(TaskId, BankCardModel.AccountNumber);
                if (list != null && list.Count > 0)
                {
                    SurveyarchivList = list;
                }
                //根据账户查询是否有导入卷宗记录信息 
                this.IsHaveImportFileRecord = RelationshipServiceProxy.Instance.GetIsImportFileRecord(TaskId, FileTypes.银行流水, BankCardModel.AccountNumber);
                //是否存在银行开户账户

                var accountDetail = RelationshipServiceProxy.Instance.GetBankAccountInfoByAccount(this.BankCardModel.AccountNumber);

                if (accountDetail != null)
                {
                    IsCanOpenAccountNumber = true;
                }
                else
                {
                    IsCanOpenAccountNumber = false;
                }
                // Statistics are copied field by field; null amounts become 0, so the pie logic
                // below always compares numbers.
                var bankcardstatic = RelationshipServiceProxy.Instance.GetBankCardInfoStatic(TaskId, BankCardModel.AccountNumber);
                if (bankcardstatic != null)
                {
                    this.BankCardModel.LastTradeDate = bankcardstatic.LastTradeDate;
                    this.BankCardModel.FirstTradeDate = bankcardstatic.FirstTradeDate;
                    this.BankCardModel.TrandMoney = bankcardstatic.TrandMoney ?? 0;
                    this.BankCardModel.TradeNumber = bankcardstatic.TradeNumber;
                    this.BankCardModel.TrandInMoney = bankcardstatic.TrandInMoney ?? 0;
                    this.BankCardModel.TrandOutMoney = bankcardstatic.TrandOutMoney ?? 0;
                    this.BankCardModel.TrandBalance = bankcardstatic.TrandBalance ?? 0;
                    this.BankCardModel.TradeNumberUSA = bankcardstatic.TradeNumberUSA;
                    this.BankCardModel.TrandMoneyUSA = bankcardstatic.TrandMoneyUSA ?? 0;
                }
                #region 获取账户统计饼图数据
                Dictionary<string, double> curDic = new Dictionary<string, double>();
                // Example: TrandMoney 1000, TrandInMoney 600 and TrandOutMoney 400 give slices 0.6
                // and 0.4, each label being a name plus its display text on a second line. When
                // TrandMoney is 0 or less, a single " " entry with NaN is used; CreatePieData
                // keeps it because NaN != 0 is true.
                if (BankCardModel.TrandMoney > 0)
                {
                    curDic.Add("流入金额" + Environment.NewLine + BankCardModel.TrandInMoneyStaticShow, (double)(BankCardModel.TrandInMoney / BankCardModel.TrandMoney));
                    curDic.Add("流出金额" + Environment.NewLine + BankCardModel.TrandOutMoneyStaticShow, (double)(BankCardModel.TrandOutMoney / BankCardModel.TrandMoney));
                }
                else
                {
                    curDic.Add(" ", double.NaN);
                }
                this.Data = CreatePieData(curDic);
                // The rate table is a JSON array of CurrencyExchangePO under the "ExchangeRateKey"
                // setting; with no setting the list stays empty and raw currency codes become
                // labels.
                var rateSetting = RelationshipServiceProxy.Instance.GetSetting("ExchangeRateKey");
                List<CurrencyExchangePO> listRate = new List<CurrencyExchangePO>();
                if (rateSetting != null)
                {
                    listRate = JsonConvert.DeserializeObject<IList<CurrencyExchangePO>>(rateSetting.Value).ToList();
                }
                Dictionary<string, double> curDic2 = new Dictionary<string, double>();
                // Total CNY value over all currency entries; each currency group's share is its
                // own CNY sum divided by this total.
                var ss = bankcardstatic.TrandUSAChildren.Sum(t => t.MoneyCNY);
                if (bankcardstatic.TrandUSAChildren.Count > 0)
                {
                    var key = "";
                    var cnyvalues = new List<string> { "人民币", "RMB", "rmb", "人民币元" };
                    // Each group's label is the CurrencyName of the first rate entry whose
                    // MatchingRule contains the group's currency key, else the key itself.
                    foreach (var item in bankcardstatic.TrandUSAChildren.GroupBy(t => t.Currency))//group by 将数据分组
                    {
                        key = item.Key;//获取当前分组Key
                        var tempmodel = listRate.FirstOrDefault(t => t.MatchingRule.Contains(item.Key));
                        if (tempmodel != null)
                        {
                            key = tempmodel.CurrencyName;
                        }
                        var mymoney = item.Sum(t => t.MoneyCNY);
                        // The four listed spellings all become one "人民币" label; every other
                        // currency gets the "币折算" suffix. Example: a USD group worth 300 CNY and a
                        // CNY group worth 700 give shares 0.3 and 0.7, with amount text "300" and
                        // "700". Two groups ending with the same name and the same formatted
                        // amount produce the same key, so Add throws and initialization stops.
                        if (cnyvalues.Contains(key))
                        {
                            key = "人民币";
                            curDic2.Add(key + Environment.NewLine + ConvertToMoneyShow(mymoney) + "元", item.Sum(t => t.MoneyCNY) / ss);
                        }
                        else
                        {
                            curDic2.Add(key + "币折算" + Environment.NewLine + ConvertToMoneyShow(mymoney) + "元", item.Sum(t => t.MoneyCNY) / ss);
                        }
                    }
                }
                else
                {
                    // With no currency breakdown, a single slice is labelled with TrandMoneyShow.
                    curDic2.Add("人民币" + Environment.NewLine + this.BankCardModel.TrandMoneyShow, (double)((double)bankcardstatic.TrandMoney / ss));
                }
                this.Data2 = CreatePieData(curDic2);
                #endregion
            }
            catch (Exception)
            {

            }


        }
        /// <summary>
        /// 加载事件
        /// </summary>
        public override void Initialized()
        {
            // Publishes the window's title text under the ByryingPoint token on the message bus
            // when the window is loaded.
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, "银行卡账户分析画像", null);
        }

        /// <summary>
        /// 创建数据
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Data> CreatePieData(Dictionary<string, double> data)
        {
            // Entries whose value equals exactly 0 are dropped, so an account with no outflow
            // shows a one-slice pie. Entries keep the dictionary's enumeration order.
            List<Data> list = new List<Data>();
            foreach (var item in data)
            {
                if (item.Value != 0)
                {
                    list.Add(new Data(item.Key, item.Value));
                }
            }
            return list;
        }
        /// <summary>
        /// 根据金额获取金钱显示
        /// </summary>
        /// <param name="value"></param>
        public string ConvertToMoneyShow(double value)
        {
            // Amounts below 10000 in absolute value use the default ToString. Larger ones are
            // divided by 10000, rounded to two decimals and suffixed "万", for example 123456 gives
            // "12.35万", 20000 gives "2万" and -15000 gives "-1.5万". Zero returns null, so a label
            // built from it by concatenation just omits the amount.
            if (value != 0)
            {
                if (value < 0)
                {
                    if (value > -10000)
                    {
                        return value.ToString();
                    }
                    var tt = Math.Round(value / 10000, 2);
                    return tt.ToString("###0.##") + "万";
                }
                else
                {
                    if (value < 10000)
                    {
                        return value.ToString();
                    }
                    var tt = Math.Round(value / 10000, 2);
                    return tt.ToString("###0.##") + "万";
                }
            }
            return null;
        }
        /// <summary>
        /// 创建数据
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Data> CreatePieData2(Dictionary<string, double> data)
        {
            // Ignores its argument and always returns one entry labelled "无" with value 0.
            List<Data> list = new List<Data>();
            list.Add(new Data("无", 0));
            return list;
        }
        #region 相关事件
        /// <summary>
        /// 获取银行卡账户	
        /// <param name="ar">请求的异步操作状态</param>
        /// <param name="fun">发起异步的方法</param>
        private void GetBankCardComplated(IAsyncResult ar, ProxyAsync<BankCardStaticDto>.AsyncTask fun)
        {
            // Asynchronous completion callback: EndInvoke yields the DTO and the wait handle is
            // closed. The model is replaced only when both the result and its Id are non-null.
            // Failures are shown generically when the message is blank, otherwise with a fixed
            // caption. IsBusy is cleared after either path because it sits outside the try.
            try
            {
                var result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                if (result != null && result.Id != null)
                {
                    BankCardModel = BankCardStaticModel.MapToModel(result);
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    ExceptionHelper.Show(ex);
                }
                else
                {
                    ExceptionHelper.Show(ex, "获取银行卡档案失败！");
                }
            }
            this.IsBusy = false;
        }
        /// <summary>
        /// 打开账户
        /// <param name="obj">view</param>
        private void AccountNumberDoubleClickCommandExecute(object obj)
        {
            // Expects the view model itself as the parameter, as the code-behind's double-click
            // handler passes it. The account number is appended to the query string without
            // escaping.
            var argsview = obj as AccountportaitInfoViewModel;
            if (argsview != null)
            {
                NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ShowOpenAccountViewModel?account=" + argsview.BankCardModel.AccountNumber), null, null, false, true);
            }
        }

        private void DeletedTagCommandExecute(object obj)
        {
        }
        /// <summary>
        /// 添加人员档案
        /// <param name="obj">view</param>
        private void AddPersonCommandExecute(object obj)
        {
            // The Id is pre-generated so it can become PersonID. The same PersonDto is handed to
            // the add window and its Name and Nickname are read back after OpenWindow returns.
            var parm = new PersonDto() { TaskId = TaskId };
            parm.Id = Guid.NewGuid().ToString();
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddPersonArchivesViewModel?taskid=" + TaskId), null, parm, false, true);
            // Either Name or Nickname being filled counts as success, but BankCardUser always
            // takes Name, which may be empty when only Nickname was entered.
            if (!string.IsNullOrEmpty(parm.Name) || !string.IsNullOrEmpty(parm.Nickname))
            {
                BankCardModel.BankCardUser = parm.Name;
                BankCardModel.PersonID = parm.Id;
                ConfirmComplated?.Invoke(BankCardModel);
            }
        }

        /// <summary>
        /// 选择人员档案
        /// <param name="obj">view</param>
        private void SelectPersonCommandExecute(object obj)
        {
            // An empty collection is handed to a single-selection picker; after it returns, only
            // its first element is used.
            var parm = new ObservableCollection<PersonDto>();
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectPersonViewModel?selectedmult=false" + "&sourcetype=bank" + "&taskid=" + TaskId)
              , (para) =>
              {
              }, parm, false, true);
            if (parm.Count > 0)
            {
                BankCardModel.BankCardUser = parm[0].Name;
                BankCardModel.PersonID = parm[0].Id;
                var mm = parm[0];
                // Carries the selected person's key fields on the model so the ConfirmComplated
                // receiver gets them along with the new owner.
                BankCardModel.AddPerson = new UserPersonModel()
                {
                    TaskId = TaskId,
                    Id = mm.Id,
                    CarNO = mm.CarNO,
                    Address = mm.Address,
                    Name = mm.Name,
                    Nickname = mm.Nickname,
                };
                ConfirmComplated?.Invoke(BankCardModel);
            }
        }


        /// <summary>
        /// Validates Remark against a length range of 1 to 200 under the label "描述". A non-empty
        /// message is shown and stops the confirm; otherwise TaskId is stamped on the model,
        /// ConfirmComplated is raised and the window closes.
        /// </summary>
        private void ConfirmExecute(object obj)
        {
            try
            {
                var ss = ValidateHelper.ValidateStringLength(this.BankCardModel.Remark, "描述", new[] { 1, 200 }, false);
                if (ss.Length > 0)
                {
                    ToolDialog.ShowInfo(ss);
                    return;
                }
                BankCardModel.TaskId = TaskId;
                ConfirmComplated?.Invoke(BankCardModel);
                Windowbase.Close();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    ExceptionHelper.Show(ex);
                }
                else
                {
                    ExceptionHelper.Show(ex, Name + "失败。");
                }
            }
        }
        /// <summary>
        /// 取消命令
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes the window without raising CancleComplated.
            Windowbase.Close();
        }
        /// <summary>
        /// Adds nothing beyond the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// 银行流水账、余额统计界面
        /// <param name="obj">view</param>
        /// 
        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            // Opens the details window with type 0, an empty personid and bankcard1, and this
            // account as bankcard0.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ShowBankCardDetailsViewModel?type=0" + "&taskid=" + TaskId + "&personid=" + "&bankcard0=" + BankCardModel.AccountNumber + "&bankcard1="), null, null, false, true);
        }
        /// <summary>
        /// 导入卷宗信息详情
        /// </summary>
        /// <param name="obj"></param>
        private void OpenImportFileRecordCommandExecute(object obj)
        {
            // The callback receives the opened page. Subscribing to its DeletedComplated
            // re-queries the import-record flag so this window reflects deletions made there.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ImportFileInfoDetailViewModel?type=2" + "&taskid=" + TaskId + "&targetnumber=" + BankCardModel.AccountNumber)
              , (sender) =>
              {
                  var pagesender = sender as ImportFileInfoDetailViewModel;
                  if (pagesender != null)
                  {
                      pagesender.DeletedComplated += (parm) =>
                      {
                          this.IsHaveImportFileRecord = RelationshipServiceProxy.Instance.GetIsImportFileRecord(TaskId, FileTypes.银行流水, BankCardModel.AccountNumber);
                      };
                  }
              }, null, false, true);

        }
        /// <summary>
        /// 更改银行卡账户人员名称
        /// <param name="obj">view</param>
        /// 
        private void ChangePersonCommandExecute(object obj)
        {
            // Looks up people whose display name matches AccountName and takes the first match.
            // With no match, it builds a new person with a fresh Guid id named after AccountName,
            // uses that person's DisplayName as BankCardUser, and attaches it as AddPerson on both
            // the view model and BankCardModel. Both paths raise ConfirmComplated.
            var model = this.BankCardModel;
            if (model != null)
            {
                var porxy = RelationshipServiceProxy.Instance as IPerson;
                var result = porxy.GetPersonListByDisplaName(TaskId, model.AccountName);
                if (result != null && result.Count > 0)
                {
                    BankCardModel.BankCardUser = result[0].Name;
                    BankCardModel.PersonID = result[0].Id;
                    ConfirmComplated?.Invoke(BankCardModel);
                }
                else
                {
                    var p = new UserPersonModel();
                    p.Id = Guid.NewGuid().ToString();
                    p.Name = model.AccountName;
                    p.TaskId = TaskId;
                    BankCardModel.BankCardUser = p.DisplayName;
                    BankCardModel.PersonID = p.Id;
                    AddPerson = p;
                    BankCardModel.AddPerson = AddPerson;
                    ConfirmComplated?.Invoke(BankCardModel);
                }
            }
        }
        /// <summary>
        /// 复制账户
        /// </summary>
        /// <param name="obj"></param>
        private void CopyAccountNumberExecute(object obj)
        {
            // A null parameter leaves the clipboard untouched.
            if (obj != null)
            {
                Clipboard.SetText(obj.ToString());
            }
        }
        private void ExportAccountNumberReportCommandExecute(object obj)
        {
            // Export needs at least one trade. The model is passed as the data object to the
            // report filter window.
            if (BankCardModel.TradeNumber > 0)
            {
                NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AccountportaitReportFilterViewModel?taskid=" + TaskId + "&accountnumber=" + BankCardModel.AccountNumber), null, BankCardModel, false, true);
            }
            else
            {
                ToolDialog.ShowInfo("没有相关数据记录,不能导出");
            }
        }
        #endregion


    }
}
