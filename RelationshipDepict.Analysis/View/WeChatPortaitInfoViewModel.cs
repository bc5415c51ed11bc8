/*
 * Builds the analysis window for one WX account. InitParm reads the task and account from its
 * parameters, loads the account through RelationshipServiceProxy, and fills WXAccountModel with
 * statistics, archive, import-record and bill flags. It then turns the totals into two pie-chart
 * series, Data and Data2. The commands open related windows, assign or create the account's owner,
 * copy or export the account, and report owner changes to the host through the ConfirmComplated
 * delegate. Every command reads the shared WXAccountModel and TaskId, so they depend on InitParm
 * having run first.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrl(typeof(WeChatPortaitInfoView), null, false)]
    public class WeChatPortaitInfoViewModel : RsWindowBase
    {
        public WeChatPortaitInfoViewModel()
        {
            // Sets a fixed window size, creates every bound command and picks the chart palette
            // before any parameters arrive.
            this.Width = 930;
            this.Height = 730;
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

        public bool IsReadonly { get; set; }

        public string TaskId { get; set; }

        public string AccountNumber { get; set; }

        private WXAccountStaticModel _WXAccountModel;

        /// <summary>
        /// Holds the diagram node passed in under the "data" key, whose owner fields override the
        /// loaded account's owner.
        /// </summary>
        private CurrentRelationDiagramModel curCurrent;

        /// <summary>
        /// 微信账户模型
        /// </summary>
        public WXAccountStaticModel WXAccountModel
        {
            get { return _WXAccountModel; }

            set
            {
                _WXAccountModel = value;
                OnPropertyChanged(() => WXAccountModel);
            }
        }


        /// <summary>
        /// Set by ChangePersonCommandExecute to the person created from the account name. The same
        /// object is also attached to WXAccountModel.
        /// </summary>
        public UserPersonModel AddPerson { get; set; }

        /// <summary>
        /// 是否可以显示手机详情
        /// </summary>
        public bool CanShowPhoneDetails { get; set; }

        private List<SurveyArchiveDto> _surveyarchivList;

        public List<SurveyArchiveDto> SurveyarchivList
        {
            get { return _surveyarchivList; }

            set
            {
                _surveyarchivList = value;
                OnPropertyChanged(() => SurveyarchivList);
            }
        }

        private bool _isHaveImportFileRecord;

        /// <summary>
        /// 是否有数据导入记录
        /// </summary>
        public bool IsHaveImportFileRecord
        {
            get { return _isHaveImportFileRecord; }

            set
            {
                _isHaveImportFileRecord = value;

                OnPropertyChanged(() => IsHaveImportFileRecord);
            }
        }

        /// <summary>
        /// 是否可以查看账户详情
        /// </summary>
        private bool _isCanOpenAccountNumber;

        /// <summary>
        /// 是否可以查看账户详情
        /// </summary>
        public bool IsCanOpenAccountNumber
        {
            get { return _isCanOpenAccountNumber; }

            set
            {
                _isCanOpenAccountNumber = value;

                OnPropertyChanged(() => IsCanOpenAccountNumber);
            }
        }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool CanEdit { get; set; } = true;


        private object _data;

        /// <summary>
        /// 账户余额占比数据
        /// </summary>
        public object Data
        {
            get
            {
                return _data;
            }

            set
            {
                // The comparison is by reference. Assigning the same series object again raises no
                // notification, but InitParm always assigns a new list.
                if (_data != value)
                {
                    _data = value;
                    this.OnPropertyChanged(() => this.Data);
                }
            }
        }

        private object _data2;

        /// <summary>
        /// 账户业务类型数据
        /// </summary>
        public object Data2
        {
            get
            {
                return _data2;
            }

            set
            {
                if (_data2 != value)
                {
                    _data2 = value;
                    this.OnPropertyChanged(() => this.Data2);
                }
            }
        }

        private ChartPalette _palette;

        public ChartPalette Palette
        {
            get { return _palette; }

            set
            {
                if (this._palette != value)
                {
                    this._palette = value;
                    this.OnPropertyChanged(() => this.Palette);
                }
            }
        }

        private List<ChartPalette> _palettes;

        public List<ChartPalette> Palettes
        {
            get { return this._palettes; }

            set
            {
                if (this._palettes != value)
                {
                    this._palettes = value;
                    this.OnPropertyChanged(() => this.Palettes);
                }
            }
        }

        /// <summary>
        /// 微信账户双击事件
        /// </summary>
        public DelegateCommand AccountNumberDoubleClickCommand { get; set; }

        /// <summary>
        /// 删除标签
        /// </summary>
        public DelegateCommand DeletedTagCommand { get; set; }

        /// <summary>
        /// 新增标签
        /// </summary>
        public DelegateCommand AddTagCommand { get; set; }

        /// <summary>
        /// 添加用户
        /// </summary>
        public DelegateCommand AddPersonCommand { get; set; }

        /// <summary>
        /// 选择用户
        /// </summary>
        public DelegateCommand SelectPersonCommand { get; set; }


        /// <summary>
        /// 查看绑定的银行卡
        /// </summary>
        public DelegateCommand ShowBankCardDetailsCommand { get; set; }
        /// <summary>
        /// 真实姓名双击
        /// </summary>
        public DelegateCommand ChangePersonCommand { get; set; }

        /// <summary>
        /// 查看导入记录
        /// </summary>
        public DelegateCommand OpenImportFileRecordCommand { get; set; }

        /// <summary>
        /// 复制账户
        /// </summary>
        public DelegateCommand CopyAccountNumber { get; set; }

        /// <summary>
        /// 导出账户报告
        /// </summary>
        public DelegateCommand ExportAccountNumberReportCommand { get; set; }

        /// <summary>
        /// Runs one fixed sequence: read parameters, load the account, merge owner data from the
        /// diagram, run the count and statistics queries, then build both pie series. Every query
        /// after the parameter block uses WXAccountModel.AccountNumber, not the AccountNumber
        /// property.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Any failure stops loading at the point it happens and is reported to the user, so the
            // window opens showing only what was set before the failure.
            try
            {
                this.Name = "微信账户分析画像";
                if (param != null)
                {
                    if (param.ContainsKey("taskid"))
                    {
                        TaskId = param["taskid"].ToString();
                    }

                    if (param.ContainsKey("canedit"))
                    {
                        // Convert.ToBoolean accepts only "true" or "false", ignoring case. Any
                        // other text throws a FormatException, which the outer catch reports, and
                        // loading stops there.
                        CanEdit = Convert.ToBoolean(param["canedit"].ToString());
                    }
                    if (param.ContainsKey("accountnumber"))
                    {
                        AccountNumber = param["accountnumber"].ToString();
                    }

                    // This lookup runs only when a parameter dictionary is given, and it uses
                    // whatever TaskId and AccountNumber were set just above, so the keys must be
                    // read first. If data comes back null, the exception is reported by the outer
                    // catch and every later step in InitParm is skipped.
                    WXAccountDto data = RelationshipServiceProxy.Instance.GetWXAccountByAccount(TaskId, AccountNumber);
                    WXAccountModel = WXAccountStaticModel.BindToModel(data.MapTo<WXAccountStaticDto>());

                    // The "is" test also rules out null, so any other object or a missing key
                    // leaves the owner from the server unchanged.
                    if (param.ContainsKey("data")
                        && param["data"] != null
                            && param["data"] is CurrentRelationDiagramModel)
                    {
                        curCurrent = (CurrentRelationDiagramModel)param["data"];

                        if (curCurrent != null)
                        {
                            // Only ActualUser and PersonID are taken from the diagram node's data.
                            // They replace the owner on the freshly loaded model so the window
                            // matches the diagram's assignment.
                            var wxAccountModel = curCurrent.Data.MapTo<WXAccountStaticModel>();
                            if (wxAccountModel != null)
                            {
                                this.WXAccountModel.ActualUser = wxAccountModel.ActualUser;
                                this.WXAccountModel.PersonID = wxAccountModel.PersonID;
                            }
                        }
                    }
                }

                // Reached with a null model when no parameters were given. The empty model lets
                // the following queries run with its account number instead of failing on a null
                // reference.
                if (this.WXAccountModel == null)
                {
                    this.WXAccountModel = new WXAccountStaticModel();
                }

                //是否可以查看账单详情
                int wxBillsCount = RelationshipServiceProxy.Instance.GetWXBillsCount(this.TaskId, this.WXAccountModel.AccountNumber);
                // As an auto-property, this raises no change notification.
                CanShowPhoneDetails = wxBillsCount > 0;

                var auditArchivlist = RelationshipServiceProxy.Instance.GetSurveyarchiveByWXAccount(this.TaskId, this.WXAccountModel.AccountNumber);

                // A null or empty archive result leaves SurveyarchivList as it was, so the list is
                // never replaced with an empty one.
                if (auditArchivlist != null && auditArchivlist.Count > 0)
                {
                    this.SurveyarchivList = auditArchivlist;
                }

                this.IsHaveImportFileRecord = RelationshipServiceProxy.Instance.GetIsImportFileRecord(this.TaskId, FileTypes.WX, this.WXAccountModel.AccountNumber);

                // This is a second lookup, keyed by the model's account number. The flag is true
                // only when the server returns an account.
                if (RelationshipServiceProxy.Instance.GetWXAccountByAccount(this.TaskId, this.WXAccountModel.AccountNumber) != null)
                {
                    IsCanOpenAccountNumber = true;
                }
                else
                {
                    IsCanOpenAccountNumber = false;
                }

                //统计
                var wxAccountStaticDto = RelationshipServiceProxy.Instance.GetWXAccountStatic(this.TaskId, this.WXAccountModel.AccountNumber);
                // Copies the server's totals field by field onto the model. When no statistics
                // come back, the model keeps whatever values BindToModel gave it.
                if (wxAccountStaticDto != null)
                {
                    this.WXAccountModel.LastTradeDate = wxAccountStaticDto.LastTradeDate;
                    this.WXAccountModel.FirstTradeDate = wxAccountStaticDto.FirstTradeDate;
                    this.WXAccountModel.TrandMoney = wxAccountStaticDto.TrandMoney;
                    this.WXAccountModel.TradeNumber = wxAccountStaticDto.TradeNumber;
                    this.WXAccountModel.TrandInMoney = wxAccountStaticDto.TrandInMoney;
                    this.WXAccountModel.TrandOutMoney = wxAccountStaticDto.TrandOutMoney;
                    this.WXAccountModel.TrandBalance = wxAccountStaticDto.TrandBalance;
                    this.WXAccountModel.TradeNumberUSA = wxAccountStaticDto.TradeNumberUSA;
                    this.WXAccountModel.TrandMoneyUSA = wxAccountStaticDto.TrandMoneyUSA;
                    this.WXAccountModel.TotalWithDrawMoney = wxAccountStaticDto.TotalWithDrawMoney;
                    this.WXAccountModel.TotalTransferMoney = wxAccountStaticDto.TotalTransferMoney;
                }

                //流入/流出占比
                Dictionary<string, double> dataDic2 = new Dictionary<string, double>();
                // The check on TrandMoney guards both divisions against zero. Each slice is that
                // part's amount divided by the total turnover.
                if (this.WXAccountModel.TrandMoney > 0)
                {
                    // Labels are dictionary keys. Two entries with the same text would make Add
                    // throw, and the catch at the end of InitParm would report that and leave the
                    // chart empty.
                    dataDic2.Add(string.Format("流入金额{0}{1}", Environment.NewLine, this.WXAccountModel.TrandInMoneyStaticShow), (double)(this.WXAccountModel.TrandInMoney / this.WXAccountModel.TrandMoney));
                    dataDic2.Add(string.Format("流出金额{0}{1}", Environment.NewLine, this.WXAccountModel.TrandOutMoneyStaticShow), (double)(this.WXAccountModel.TrandOutMoney / this.WXAccountModel.TrandMoney));
                }
                else
                {
                    // A single blank-labelled NaN entry stands in for an empty chart.
                    // CreatePieData keeps it because NaN != 0 is true.
                    dataDic2.Add(" ", double.NaN);
                }

                this.Data = CreatePieData(dataDic2);

                //提现/转账占比
                Dictionary<string, double> data2 = new Dictionary<string, double>();
                if (this.WXAccountModel.TrandMoney > 0)
                {
                    // OtherMoney is whatever the withdrawals and transfers do not cover, made
                    // positive. For example, TrandMoney 1000, withdraw 200 and transfer 500 give
                    // 300, while withdraw 600 and transfer 500 give |−100| = 100.
                    this.WXAccountModel.OtherMoney = Math.Abs(this.WXAccountModel.TrandMoney - this.WXAccountModel.TotalWithDrawMoney - this.WXAccountModel.TotalTransferMoney);
                    data2.Add(string.Format("提现金额{0}{1}", Environment.NewLine, this.WXAccountModel.TotalWithDrawMoneyShow), (double)(this.WXAccountModel.TotalWithDrawMoney / this.WXAccountModel.TrandMoney));//提现
                    data2.Add(string.Format("转账金额{0}{1}", Environment.NewLine, this.WXAccountModel.TotalTransferMoneyShow), (double)(this.WXAccountModel.TotalTransferMoney / this.WXAccountModel.TrandMoney));//转账
                    data2.Add(string.Format("其它{0}{1}", Environment.NewLine, this.WXAccountModel.OtherMoneyShow), (double)(this.WXAccountModel.OtherMoney / this.WXAccountModel.TrandMoney));//其它
                }
                else
                {
                    // This is the same blank NaN placeholder used for the first chart when there
                    // is no turnover.
                    data2.Add(" ", double.NaN);
                }

                this.Data2 = CreatePieData(data2);
            }
            catch (Exception ex)
            {
                // When the exception has no usable message, it is shown as is. Otherwise a fixed
                // load-failure caption is shown with it.
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    ExceptionHelper.Show(ex);
                }
                else
                {
                    ExceptionHelper.Show(ex, "获取微信档案失败！");
                }
            }
        }

        public override void Initialized()
        {

        }

        /// <summary>
        /// 创建饼图数据
        /// </summary>
        /// <param name="data"></param>
        private IEnumerable<Data> CreatePieData(Dictionary<string, double> data)
        {
            // Drops every entry whose value is exactly 0, so a zero share gets no slice. NaN
            // entries and negative values pass through unchanged, in dictionary order.
            List<Data> datas = new List<Data>();

            foreach (var item in data)
            {
                if (item.Value != 0)
                {
                    datas.Add(new Data(item.Key, item.Value));
                }
            }
            return datas;
        }

        /// <summary>
        /// 转换为万元
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ConvertToMoneyShow(double value)
        {
            if (value != 0)
            {
                if (value < 0)
                {
                    if (value <= -10000)
                    {
                        double money = Math.Round(value / 10000, 2);
                        // The "###0.##" format drops trailing zero decimals, so a whole result
                        // shows no decimal point.
                        return money.ToString("###0.##") + "万";
                    }
                    return value.ToString();
                }
                if (value >= 10000)
                {
                    return (Math.Round(value / 10000, 2)).ToString("###0.##") + "万";
                }
                return value.ToString();
            }
            return null;
        }

        /// <summary>
        /// 创建空饼图数据
        /// </summary>
        /// <param name="data"></param>
        private IEnumerable<Data> CreatePieData2(Dictionary<string, double> data)
        {
            List<Data> datas = new List<Data>();
            // The series is always a single "无" entry with value 0, whatever dictionary is passed
            // in.
            datas.Add(new Data("无", 0));

            return datas;
        }


        /// <summary>
        /// Completes an asynchronous load of the account. The result replaces WXAccountModel only
        /// when it is non-null and has an Id.
        /// </summary>
        private void GetBankCardComplated(IAsyncResult ar, ProxyAsync<WXAccountStaticDto>.AsyncTask fun)
        {
            try
            {
                WXAccountStaticDto result = fun.EndInvoke(ar);
                // The wait handle is closed right after EndInvoke returns the result.
                ar.AsyncWaitHandle.Close();

                if (result != null && result.Id != null)
                {
                    this.WXAccountModel = WXAccountStaticModel.MapToModel(result);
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
                    ExceptionHelper.Show(ex, "获取微信档案失败！");
                }
            }

            // Sits outside the try, so the busy indicator is cleared on both success and failure.
            this.IsBusy = false;
        }

        private void AccountNumberDoubleClickCommandExecute(object obj)
        {
            // The command parameter must be this view model type. Any other parameter does
            // nothing, and the account number is read from the parameter's model, not from this
            // instance.
            WeChatPortaitInfoViewModel model = obj as WeChatPortaitInfoViewModel;
            if (model != null)
            {
                NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ShowOpenAccountViewModel?account=" + model.WXAccountModel.AccountNumber));
            }
        }

        private void DeletedTagCommandExecute(object obj)
        {
        }

        private void AddPersonCommandExecute(object obj)
        {
            PersonDto personDto = new PersonDto();
            personDto.TaskId = this.TaskId;
            // The Id is generated before the window opens, so the dto passed in already carries
            // the identifier that becomes PersonID.
            personDto.Id = Guid.NewGuid().ToString();
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddPersonArchivesViewModel?taskid=" + this.TaskId), null, personDto);
            // A non-empty Name or Nickname on the dto after the window call is taken as the sign
            // that a person was entered. If only Nickname is set, ActualUser takes the empty Name.
            if (!string.IsNullOrEmpty(personDto.Name) || !string.IsNullOrEmpty(personDto.Nickname))
            {
                this.WXAccountModel.ActualUser = personDto.Name;
                this.WXAccountModel.PersonID = personDto.Id;
                if (this.ConfirmComplated != null)
                {
                    this.ConfirmComplated(this.WXAccountModel);
                }
            }
        }

        private void SelectPersonCommandExecute(object obj)
        {
            ObservableCollection<PersonDto> getValue = new ObservableCollection<PersonDto>();
            // The selector is opened for a single choice. Any chosen people are placed in
            // getValue, and only the first one is used below.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectPersonViewModel?selectedmult=false&sourcetype=bank&taskid=" + this.TaskId), (HViewModelBase para) =>
            {
            }, getValue);
            if (getValue.Count > 0)
            {
                this.WXAccountModel.ActualUser = getValue[0].Name;
                this.WXAccountModel.PersonID = getValue[0].Id;

                PersonDto person = getValue[0];
                // Copies the chosen person's details into AddPerson so the host receiving
                // ConfirmComplated gets the full person, not just the name and id.
                this.WXAccountModel.AddPerson = new UserPersonModel()
                {
                    TaskId = this.TaskId,
                    Address = person.Address,
                    CarNO = person.CarNO,
                    Id = person.Id,
                    Name = person.Name,
                    Nickname = person.Nickname,
                };

                if (this.ConfirmComplated != null)
                {
                    this.ConfirmComplated(this.WXAccountModel);
                }
            }
        }

        private void ConfirmExecute(object obj)
        {
            try
            {
                // The remark is checked against a length range of 1 to 200. Any returned message
                // blocks the confirm and is shown instead.
                var validateMsg = ValidateHelper.ValidateStringLength(this.WXAccountModel.Remark, "描述", new int[] { 1, 200 }, false);
                if (validateMsg.Length > 0)
                {
                    ToolDialog.ShowInfo(validateMsg);
                    return;
                }
                this.WXAccountModel.TaskId = this.TaskId;

                // TaskId is stamped on the model before the host's callback receives it, then the
                // window closes.
                ConfirmComplated?.Invoke(this.WXAccountModel);

                this.Windowbase.Close();
            }
            catch (Exception ex)
            {
                // Clears the busy flag so a failed confirm does not leave the window blocked.
                IsBusy = false;
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    ExceptionHelper.Show(ex);
                }
                else
                {
                    ExceptionHelper.Show(ex, this.Name + "失败。");
                }
            }
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            // Opens the bound-card window with the account number as the first card. The person id
            // and second card are passed empty.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ShowBankCardDetailsViewModel?type=1" +
                "&taskid=" + this.TaskId + "&personid=" + "&bankcard0=" + this.WXAccountModel.AccountNumber + "&bankcard1=" + ""));
        }

        /// <summary>
        /// The host assigns this delegate. Adding, selecting or changing a person and confirming
        /// all pass the current WXAccountModel to it.
        /// </summary>
        public Action<WXAccountStaticModel> ConfirmComplated;

        public Action<int> CancleComplated;

        public Func<string, bool> ValidateNameEvent;

        private string _PersonName { get; set; }
        private void OpenImportFileRecordCommandExecute(object obj)
        {
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ImportFileInfoDetailViewModel?type=4"
                                                        + "&taskid=" + this.TaskId
                                                        + "&targetnumber=" +
                                                        this.WXAccountModel.AccountNumber),
                                                        (sender) =>
                                                        {
                                                            var importViewModel = sender as
                                                            ImportFileInfoDetailViewModel;

                                                            if (importViewModel != null)
                                                            {
                                                                // Subscribes to the import window's deletion
                                                                // callback so the import-record flag is queried
                                                                // again after records are deleted there.
                                                                importViewModel.DeletedComplated +=
                                                                    (parm) =>
                                                                    {
                                                                        this.IsHaveImportFileRecord =
                                                                            RelationshipServiceProxy.Instance.GetIsImportFileRecord(this.TaskId, FileTypes.WX, this.WXAccountModel.AccountNumber);
                                                                    };
                                                            }
                                                        });
        }

        private void ChangePersonCommandExecute(object obj)
        {
            var currentModel = WXAccountModel;
            //查询账户户名是否存在，存在则将账户所属人自动填充为当前查询到的结果，不存在则新建用户
            if (currentModel != null)
            {
                // Looks up people whose display name matches the account name. The first match
                // becomes the owner.
                var wxAccounts = RelationshipServiceProxy.Instance.GetPersonListByDisplaName(TaskId, currentModel.AccountName);
                if (wxAccounts != null && wxAccounts.Count > 0)
                {
                    this.WXAccountModel.ActualUser = wxAccounts[0].Name;
                    this.WXAccountModel.PersonID = wxAccounts[0].Id;

                    if (ConfirmComplated != null)
                    {
                        ConfirmComplated(this.WXAccountModel);
                    }
                }
                else
                {
                    // With no match, a new person is built in memory from the account name with a
                    // fresh Guid. The model's owner is set to its DisplayName and id.
                    var personModel = new UserPersonModel();
                    personModel.Id = Guid.NewGuid().ToString();
                    personModel.Name = currentModel.AccountName;
                    personModel.TaskId = TaskId;

                    this.WXAccountModel.ActualUser = personModel.DisplayName;
                    this.WXAccountModel.PersonID = personModel.Id;
                    AddPerson = personModel;
                    // The new person travels on the model so the ConfirmComplated handler receives
                    // it along with the owner fields.
                    this.WXAccountModel.AddPerson = AddPerson;
                    if (ConfirmComplated != null)
                    {
                        ConfirmComplated(this.WXAccountModel);
                    }
                }
            }
        }

        private void CopyAccountNumberExecute(object obj)
        {
            if (obj != null)
            {
                // Copies the command parameter's text, not the model's account number, so the
                // binding decides what reaches the clipboard.
                System.Windows.Clipboard.SetText(obj.ToString());
            }
        }

        private void ExportAccountNumberReportCommandExecute(object obj)
        {
            // Export is offered only when the account has at least one trade. Otherwise an info
            // message is shown and no window opens.
            if (WXAccountModel.TradeNumber > 0)
            {
                NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AccountportaitReportFilterViewModel?taskid="
                                            + this.TaskId + "&accountnumber=" + WXAccountModel.AccountNumber), null, WXAccountModel);
            }
            else
            {
                ToolDialog.ShowInfo("没有相关数据记录,不能导出");
            }
        }
    }
}
