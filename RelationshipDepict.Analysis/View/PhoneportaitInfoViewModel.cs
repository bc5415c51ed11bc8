/*
 * Loads and edits one phone's profile within a relationship analysis task. The view model fills a
 * PhonePortraitInfoModel from RelationshipServiceProxy, and the Data and PolarData classes carry
 * chart points. InitParm has to run before any command, because every command dereferences
 * PhoneModel. It reads the task id, phone number and edit flag, loads the phone record and lets
 * diagram data override the owner. It then gathers call totals, first and last call dates, import
 * status, owners, survey records, pie statistics and number attribution. Commands open tool
 * windows through NavigationService, and the person commands write PhoneUser and PersonID back
 * into PhoneModel and pass it to ConfirmComplated.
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
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    #region 图表数据类
    /// <summary>
    /// A chart point holding either a time stamp or a category, plus a value. Each constructor sets
    /// only one of the two keys and leaves the other at its default. Setters store changed values
    /// without raising any change notification.
    /// </summary>
    public class Data
    {
        public Data(DateTime timeStamp, double value)
        {
            this._timeStamp = timeStamp;
            this._value = value;
        }

        public Data(string category, double value)
        {
            this._category = category;
            this._value = value;
        }

        private DateTime _timeStamp;
        public DateTime TimeStamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                if (this._timeStamp != value)
                {
                    this._timeStamp = value;
                }
            }
        }

        private string _category;
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                if (this._category != value)
                {
                    this._category = value;
                }
            }
        }

        private double _value;
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (this._value != value)
                {
                    this._value = value;
                }
            }
        }
    }

    /// <summary>
    /// A point made of an angle and a value; like Data, its setters store changes without
    /// notification.
    /// </summary>
    public class PolarData
    {
        public PolarData(double angle, double value)
        {
            this._angle = angle;
            this._value = value;
        }

        private double _angle;
        public double Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                if (this._angle != value)
                {
                    this._angle = value;
                }
            }
        }

        private double _value;
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (this._value != value)
                {
                    this._value = value;
                }
            }
        }
    }
    #endregion

    [RegisterViewModelUrlAttribute(typeof(PhoneportaitInfoView))]
    public class PhoneportaitInfoViewModel : HViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PhoneportaitInfoViewModel()
        {
            this.AccountNumberDoubleClickCommand = new DelegateCommand(this.AccountNumberDoubleClickCommandExecute);
            this.DeletedTagCommand = new DelegateCommand(this.DeletedTagCommandExecute);
            this.SelectPersonCommand = new DelegateCommand(this.SelectPersonCommandExecute);
            this.AddPersonCommand = new DelegateCommand(this.AddPersonCommandExecute);
            this.ShowBankCardDetailsCommand = new DelegateCommand(this.ShowBankCardDetailsCommandExecute);
            ChangePersonCommand = new DelegateCommand(ChangePersonCommandExecute);

            OpenImportFileRecordCommand = new DelegateCommand(OpenImportFileRecordCommandExecute);
            ExportPhoneReportCommand = new DelegateCommand(ExportPhoneReportCommandExecute);
            // Palette starts as the Windows8 chart palette; its setter raises a change only when a
            // different instance is assigned.
            Palette = ChartPalettes.Windows8;
        }

        /// <summary>
        /// 是否可以编辑
        /// </summary>
        public bool CanEdit { get; set; } = true;

        /// <summary>
        /// 图表数据
        /// </summary>
        private object _data;
        /// <summary>
        /// Pie data for the call-type statistics. InitParm sets it to either the filtered slices or
        /// the one-slice placeholder, and notification fires only when a different reference is
        /// assigned.
        /// </summary>
        public object Data
        {
            get
            {
                return _data;
            }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    this.OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// 图表数据
        /// </summary>
        private object _data2;
        /// <summary>
        /// Second pie data set, built the same way as Data but from the call-time statistics.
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
                    this.OnPropertyChanged("Data2");
                }
            }
        }

        /// <summary>
        /// 图表数据
        /// </summary>
        private object _polarData;
        public object PolarData
        {
            get
            {
                return _polarData;
            }
            set
            {
                if (_polarData != value)
                {
                    _polarData = value;
                    this.OnPropertyChanged("PolarData");
                }
            }
        }

        private ChartPalette _palette;
        public ChartPalette Palette
        {
            get
            {
                return this._palette;
            }

            set
            {
                if (this._palette != value)
                {
                    this._palette = value;
                    this.OnPropertyChanged("Palette");
                }
            }
        }

        private List<ChartPalette> _palettes;
        public List<ChartPalette> Palettes
        {
            get
            {
                return this._palettes;
            }

            set
            {
                if (this._palettes != value)
                {
                    this._palettes = value;
                    this.OnPropertyChanged("Palettes");
                }
            }
        }

        /// <summary>
        /// 创建图表数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private IEnumerable<Data> CreatePieData(Dictionary<string, double> data)
        {
            // Entries whose value is exactly 0 are dropped so the pie has no empty slices. For
            // example, {"A":3, "B":0, "C":5} yields two items, A=3 and C=5, in dictionary order.
            // An all-zero dictionary gives an empty list. Callers pass only non-null dictionaries.
            var ss = new List<Data>();

            foreach (var item in data)
            {
                if(item.Value != 0)
                {
                    ss.Add(new Data(item.Key, item.Value));
                }
               
            }

            return ss;
        }


        private IEnumerable<Data> CreatePieData2(Dictionary<string, double> data)
        {
            // Ignores its argument and returns one placeholder slice with value 0; InitParm uses
            // it when a statistics set is missing.
            return new List<Data>
            {
                new Data("无", 0),
            };
        }

        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadonly { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNO { get; set; }

        /// <summary>
        /// The setter raises PhoneModel on every assignment, even of the same instance, so
        /// replacing the model refreshes everything bound to it.
        /// </summary>
        private PhonePortraitInfoModel _PhoneModel;
        public PhonePortraitInfoModel PhoneModel
        {
            get { return _PhoneModel; }
            set
            {
                _PhoneModel = value;
                OnPropertyChanged("PhoneModel");
            }
        }

        /// <summary>
        /// Assigned only by ChangePersonCommandExecute when no matching person exists; the same
        /// instance is also stored on PhoneModel.AddPerson.
        /// </summary>
        public UserPersonModel AddPerson { get; set; }

        private CallAttributionDto _callAttributionModel;
        public CallAttributionDto CallAttributionModel
        {
            get { return _callAttributionModel; }
            set
            {
                _callAttributionModel = value;
                OnPropertyChanged("CallAttributionModel");
            }
        }


        /// <summary>
        /// 持卡人姓名
        /// </summary>
        private string _PersonName { get; set; }

        /// <summary>
        /// 是否可以显示手机流水
        /// </summary>
        private bool _CanShowPhoneDetails;
        public bool CanShowPhoneDetails
        {
            get { return _CanShowPhoneDetails; }
            set
            {
                _CanShowPhoneDetails = value;
                OnPropertyChanged("CanShowPhoneDetails");
            }
        }
        /// <summary>
        /// 是否可以修改人员
        /// </summary>
        private bool _CanShowChangePerson;
        public bool CanShowChangePerson
        {
            get { return _CanShowChangePerson; }
            set
            {
                _CanShowChangePerson = value;
                OnPropertyChanged("CanShowChangePerson");
            }
        }

        /// <summary>
        /// 查获记录集合
        /// </summary>
        private List<SurveyArchiveDto> _surveyarchivList;
        /// <summary>
        /// InitParm assigns this only when the lookup returns records, so with no records it keeps
        /// its previous value, which is null on a fresh instance.
        /// </summary>
        public List<SurveyArchiveDto> SurveyarchivList
        {
            get { return this._surveyarchivList; }
            set { this._surveyarchivList = value; this.OnPropertyChanged("SurveyarchivList"); }
        }

        /// <summary>
        /// 是否有导入文件记录
        /// </summary>
        private bool _isHaveImportFileRecord;
        public bool IsHaveImportFileRecord
        {
            get { return _isHaveImportFileRecord; }
            set { _isHaveImportFileRecord = value; this.OnPropertyChanged("IsHaveImportFileRecord"); }
        }

        /// <summary>
        /// 确认回调函数
        /// </summary>
        public Action<PhonePortraitInfoModel> ConfirmComplated;

        /// <summary>
        /// 关闭回调函数
        /// </summary>
        public Action<int> CancleComplated;

        public Func<string, bool> ValidateNameEvent;
        #region 命令
        /// <summary>
        /// 帐号双击命令
        /// </summary>
        public DelegateCommand AccountNumberDoubleClickCommand { get; set; }

        /// <summary>
        /// 删除标签
        /// </summary>
        public DelegateCommand DeletedTagCommand { get; set; }
        /// <summary>
        /// 添加标签
        /// </summary>
        public DelegateCommand AddTagCommand { get; set; }

        /// <summary>
        /// 人员新增
        /// </summary>
        public DelegateCommand AddPersonCommand { get; set; }

        /// <summary>
        /// 选择人员命令
        /// </summary>
        public DelegateCommand SelectPersonCommand { get; set; }

        /// <summary>
        /// 查看手机流水
        /// </summary>
        public DelegateCommand ShowBankCardDetailsCommand { get; set; }

        /// <summary>
        /// 修改人员
        /// </summary>
        public DelegateCommand ChangePersonCommand { get; set; }

        /// <summary>
        /// 打开文件导入记录
        /// </summary>
        public DelegateCommand OpenImportFileRecordCommand { get; set; }
        /// <summary>
        /// 导出报告
        /// </summary>
        public DelegateCommand ExportPhoneReportCommand { get; set; }
        #endregion

        /// <summary>
        /// The diagram node received under "data". Source_phoneModel is mapped from its Data so the
        /// diagram's owner can override the owner stored with the phone.
        /// </summary>
        private CurrentRelationDiagramModel curCurrent;
        private PhonePortraitInfoModel Source_phoneModel;
        /// <summary>
        /// initparm
        /// </summary>
        /// <param name="param"></param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            try
            {
                // Name also serves as the prefix of the error message shown by the catch below.
                this.Name = "手机分析画像";
                if (param != null)
                {
                    if (param.ContainsKey("taskid"))
                    {
                        this.TaskId = param["taskid"].ToString();
                    }
                    if (param.ContainsKey("canedit"))
                    {
                        // bool.Parse accepts only "True" or "False" in any letter case. Any other
                        // text throws, and the catch then abandons the rest of the load.
                        this.CanEdit = bool.Parse(param["canedit"].ToString());
                    }
                    if (param.ContainsKey("phoneno"))
                    {
                        this.PhoneNO = param["phoneno"].ToString();
                    }
                    // PhoneModel is created only inside the param branch. When param is null it
                    // stays null and the first PhoneModel access below throws; the catch
                    // reports that.
                    if (this.PhoneModel == null)
                    {
                        this.PhoneModel = new PhonePortraitInfoModel();
                    }
                    // The service lookup uses the raw task id and phone number from param. Every
                    // later query uses PhoneModel.PhoneNO instead, so it depends on what the model
                    // holds after mapping.
                    PhoneDto phoneDto = RelationshipServiceProxy.Instance.GetPhoneByNO(this.TaskId, this.PhoneNO);
                    if(phoneDto != null)
                    {
                        this.PhoneModel.MapToModel(phoneDto);
                    }
                    if(param.ContainsKey("data"))
                    {
                        if(param["data"] != null)
                        {
                            // Only a CurrentRelationDiagramModel is used; a value of any other
                            // type under "data" is ignored.
                            if(param["data"] is CurrentRelationDiagramModel)
                            {
                                curCurrent = (CurrentRelationDiagramModel)param["data"];
                                if(curCurrent != null)
                                {
                                    // This mapping runs after the service record is loaded, so the
                                    // diagram's PhoneUser and PersonID replace the stored ones.
                                    // All other fields of the mapped model are discarded.
                                    Source_phoneModel = AutoMapperHelper.MapTo<PhonePortraitInfoModel>(curCurrent.Data);
                                    if (Source_phoneModel != null)
                                    {
                                        this.PhoneModel.PhoneUser = Source_phoneModel.PhoneUser;
                                        this.PhoneModel.PersonID = Source_phoneModel.PersonID;
                                    }
                                }
                            }
                        }
                    }
                }


                //手机基本信息
                var phoneDetailsBasic = RelationshipServiceProxy.Instance.GetPhoneDetailsBasic(this.TaskId, this.PhoneModel.PhoneNO);
                // Zero calls leave the phone-details flag false; the count and total call time are
                // then copied onto the model.
                if (phoneDetailsBasic.Count > 0)
                    this.CanShowPhoneDetails = true;
                else
                    this.CanShowPhoneDetails = false;
                this.PhoneModel.CallsNumber = phoneDetailsBasic.Count; //手机通话次数
                this.PhoneModel.TalkTime = phoneDetailsBasic.CallsTime;//手机通话时长

                //获取手机最早交易时间 和 最晚交易时间
                RelationDateTime relationDateTime = RelationshipServiceProxy.Instance.GetPhoneMinAndMaxCallDate(this.TaskId, new List<string>() { this.PhoneModel.PhoneNO });
                if (null != relationDateTime)
                {
                    this.PhoneModel.FirstCallDate = relationDateTime.MinDateTime;
                    this.PhoneModel.LastCallDate = relationDateTime.MaxDateTime;
                }

                //是否存在导入文件记录
                this.IsHaveImportFileRecord = RelationshipServiceProxy.Instance.GetIsImportFileRecord(this.TaskId, FileTypes.话单流水, this.PhoneModel.PhoneNO);
                //获取手机所属人
                List<PhoneOwnerDto> phoneOwners = RelationshipServiceProxy.Instance.GetPhoneOwners(this.PhoneModel.PhoneNO);
                // Both owner lists are rebuilt from scratch, and entries with an empty name are
                // skipped. A null or empty result leaves any earlier lists and CanShowChangePerson
                // as they were.
                if (phoneOwners != null && phoneOwners.Count > 0)
                {
                    PhoneModel.PhoneOwnerList = new ObservableCollection<PhoneOwnerDto>();
                    PhoneModel.PhoneOwnerModelList = new ObservableCollection<PhonePortraitOwnerModel>();
                    foreach (PhoneOwnerDto t in phoneOwners)
                    {
                        if (!string.IsNullOrEmpty(t.Name))
                        {
                            // Source is wrapped in a "(数据来源：…)" label unless it already contains
                            // that marker, so a pre-labelled source is not wrapped twice. Each row
                            // gets its own ChangePersonCommand, whose handler expects the row
                            // model as its parameter.
                            PhoneModel.PhoneOwnerList.Add(new PhoneOwnerDto() { Name = t.Name, Source = t.Source.IndexOf("数据来源") > -1?t.Source:"(数据来源：" + t.Source + ")" });
                            PhoneModel.PhoneOwnerModelList.Add(new PhonePortraitOwnerModel() { Name = t.Name, Source = " (来源: " + t.Source + ")", Id = t.Id, IDCard = t.IDCard, Address = t.Address, Phone = t.Phone, ChangePersonCommand = new DelegateCommand(ChangePersonCommandExecute) });
                        }
                    }
                    // If every owner lacked a name, the row list becomes null. PhoneOwnerList
                    // stays an empty collection, and CanShowChangePerson is still set true.
                    if (PhoneModel.PhoneOwnerModelList.Count == 0)
                    {
                        PhoneModel.PhoneOwnerModelList = null;
                    }
                    this.CanShowChangePerson = true;
                }

                //根据手机号码获取查获信息
                var surveyarchivList = RelationshipServiceProxy.Instance.GetSurveyarchiveByPhoneNo(this.TaskId, PhoneModel.PhoneNO);
                if (null != surveyarchivList && surveyarchivList.Count > 0)
                {
                    this.SurveyarchivList = surveyarchivList;
                }

                //数据图表统计
                var statisticsData = RelationshipServiceProxy.Instance.GetPhoneDetailStatic(TaskId, PhoneModel.PhoneNO);
                // A missing statistics set falls back to the placeholder slice, so the chart never
                // keeps data from an earlier load.
                if (statisticsData != null && statisticsData.CallTypeStaticData != null)
                    Data = CreatePieData(statisticsData.CallTypeStaticData);
                else
                    Data = CreatePieData2(null);

                if (statisticsData != null && statisticsData.CallTimeStaticData != null)
                    Data2 = CreatePieData(statisticsData.CallTimeStaticData);
                else
                    Data2 = CreatePieData2(null);
                //手机号归属地
                if (!string.IsNullOrEmpty(PhoneModel.PhoneNO))
                {
                    // Only the first attribution entry is used, and its SF is copied onto
                    // PhoneModel. When there is no entry or no result, an empty CallAttributionDto
                    // is bound instead of null. An empty PhoneNO skips the lookup and leaves
                    // CallAttributionModel untouched.
                    var callAttrDto = RelationshipServiceProxy.Instance.GetCallAttrListByPhone(PhoneModel.PhoneNO);
                    if (null != callAttrDto)
                    {
                        var callAttributionDto = callAttrDto.callAttrListDto.FirstOrDefault();
                        if (null != callAttributionDto)
                        {
                            this.CallAttributionModel = callAttributionDto;
                            PhoneModel.SF = callAttributionDto.SF;
                        }
                        else
                        {
                            this.CallAttributionModel = new CallAttributionDto();
                        }
                    }
                    else
                    {
                        this.CallAttributionModel = new CallAttributionDto();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure stops all remaining steps; values set before it stay on the model, and
                // the message is prefixed with Name.
                ExceptionHelper.Show(ex, this.Name + "失败。");
            }
        }

        /// <summary>
        /// 获取手机持卡人信息
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="fun"></param>
        private void GetPhoneComplated(IAsyncResult ar, ProxyAsync<PhoneDto>.AsyncTask fun)
        {
            // Completion callback for an asynchronous PhoneDto fetch. It ends the call and closes
            // its wait handle. On a non-null result it builds a new model on the UI thread and
            // replaces PhoneModel, which triggers a single change notification. A null result
            // leaves PhoneModel alone, and IsBusy is cleared on both success and failure.
            PhoneDto result = null;
            try
            {
                result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                if (result != null)
                {
                    InvokeOnUIThread(() =>
                    {
                        PhonePortraitInfoModel model = new PhonePortraitInfoModel();
                        model.MapToModel(result);
                        this.PhoneModel = model;
                    });

                }
            }
            catch (Exception ex)
            {
                // An exception with a blank message gets the generic dialog; any other gets the
                // fixed failure text.
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    ExceptionHelper.Show(ex);
                }
                else
                {
                    ExceptionHelper.Show(ex, "获取手机档案失败！");
                }
            }
            this.IsBusy = false;
        }

        #region 命令执行
        /// <summary>
        /// 帐号双击事件
        /// </summary>
        /// <param name="obj"></param>
        private void AccountNumberDoubleClickCommandExecute(object obj)
        {
            return;
        }

        /// <summary>
        /// 删除标签
        /// </summary>
        /// <param name="obj"></param>
        private void DeletedTagCommandExecute(object obj)
        {
            return;
        }



        /// <summary>
        /// 新增人员
        /// </summary>
        /// <param name="obj"></param>
        private void AddPersonCommandExecute(object obj)
        {
            // The Id is generated before the window opens, and the window receives personDto as
            // its data. The check below reads Name and Nickname right after OpenWindow returns, so
            // it relies on the window having written into this same object by then. A name or a
            // nickname counts as a new person, but PhoneUser takes only Name.
            PersonDto personDto = new PersonDto()
            {
                TaskId = this.TaskId
            };
            personDto.Id = Guid.NewGuid().ToString();
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddPersonArchivesViewModel?taskid=" + this.TaskId), null, personDto, false, true);
            if (!string.IsNullOrEmpty(personDto.Name) || !string.IsNullOrEmpty(personDto.Nickname))
            {
                this.PhoneModel.PhoneUser = personDto.Name;
                this.PhoneModel.PersonID = personDto.Id;
                this.ConfirmComplated?.Invoke(PhoneModel);
            }
        }


        /// <summary>
        ///选择人员
        /// </summary>
        /// <param name="obj"></param>
        private void SelectPersonCommandExecute(object obj)
        {
            // The selection window fills para. The URL asks for a single selection, and only
            // para[0] is used; an empty collection changes nothing.
            var para = new ObservableCollection<PersonDto>();
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectPersonViewModel?selectedmult=false&sourcetype=phone&taskid=" + this.TaskId), (HViewModelBase para2) => { }, para, false, true);
            if (para.Count > 0)
            {
                this.PhoneModel.PhoneUser = para[0].Name;
                this.PhoneModel.PersonID = para[0].Id;
                PersonDto personDto = para[0];
                // The chosen person is copied onto PhoneModel.AddPerson only; the view model's own
                // AddPerson property is left as it was.
                this.PhoneModel.AddPerson = new UserPersonModel()
                {
                    Id = personDto.Id,
                    CarNO = personDto.CarNO,
                    Address = personDto.Address,
                    Name = personDto.Name,
                    Nickname = personDto.Nickname
                };
                this.ConfirmComplated?.Invoke(PhoneModel);
            }

        }

        /// <summary>
        ///确认事件执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            try
            {
                // Remark must be 1 to 200 characters. A non-empty return is the error text shown
                // to the user, and the method then stops before touching TaskId or the window.
                string text = ValidateHelper.ValidateStringLength(this.PhoneModel.Remark, "描述", new int[] { 1, 200 }, false);
                if (text.Length > 0)
                {
                    ToolDialog.ShowInfo(text, null, Miverio.IA.Client.Controls.DialogInfoTypes.Notify, null, null, null, false);
                    return;
                }
                // TaskId is stamped before the callback so the receiver gets a model tied to this
                // task. The window closes only after ConfirmComplated returns.
                PhoneModel.TaskId = TaskId;
                ConfirmComplated?.Invoke(PhoneModel);
                this.Windowbase.Close();
            }
            catch (Exception ex)
            {
                // IsBusy is reset here so a failed confirm does not leave the view in its busy
                // state.
                this.IsBusy = false;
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

        /// <summary>
        ///取消事件执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes the host window without invoking ConfirmComplated or CancleComplated.
            this.Windowbase.Close();
        }
        #endregion
        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);
        }
        /// <summary>
        /// 查看手机流水
        /// </summary>
        /// <param name="obj"></param>
        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            // Opens the call details with this phone as the only filter; personid and phoneno2 are
            // sent empty.
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ShowPhoneDetailsViewModel?type=0&taskid=" +
                 this.TaskId + "&personid=&phoneno=" + this.PhoneModel.PhoneNO + "&phoneno2="), null, null, false, true);
            return;
        }

        /// <summary>
        /// 修改人员
        /// </summary>
        /// <param name="obj"></param>
        private void ChangePersonCommandExecute(object obj)
        {
            // Triggered from an owner row; a parameter of any other type does nothing.
            PhonePortraitOwnerModel curent_selected = obj as PhonePortraitOwnerModel;
            if(curent_selected != null)
            {
                // Persons are looked up by display name within the task. When several match, the
                // one with the same IDCard wins, otherwise the first. For example, with two
                // matches where the owner's IDCard equals the second's, the second is chosen; an
                // owner without an IDCard gets the first.
                List<PersonDto> persons = RelationshipServiceProxy.Instance.GetPersonListByDisplaName(this.TaskId, curent_selected.Name);
                if (persons != null && persons.Count > 0)
                {
                    if (!string.IsNullOrEmpty(curent_selected.IDCard))
                    {
                        var person = persons.Where(t => t.IDCard == curent_selected.IDCard).FirstOrDefault();
                        if (person != null)
                        {
                            this.PhoneModel.PhoneUser = person.Name;
                            this.PhoneModel.PersonID = person.Id;
                        }
                        else
                        {
                            this.PhoneModel.PhoneUser = persons[0].Name;
                            this.PhoneModel.PersonID = persons[0].Id;
                        }
                    }
                    else
                    {
                        this.PhoneModel.PhoneUser = persons[0].Name;
                        this.PhoneModel.PersonID = persons[0].Id;
                    }
                    if (ConfirmComplated != null)
                    {
                        this.ConfirmComplated.Invoke(PhoneModel);
                    }
                }
                else
                {
                    // With no match, a new person is built from the owner row with a fresh GUID.
                    // PhoneUser takes its DisplayName, and the model is stored on both AddPerson
                    // properties so it travels with PhoneModel to the ConfirmComplated receiver.
                    UserPersonModel model = new UserPersonModel();
                    model.Id = Guid.NewGuid().ToString();
                    model.IDCard = curent_selected.IDCard;
                    model.Phone = curent_selected.Phone;
                    model.Address = curent_selected.Address;
                    model.Name = curent_selected.Name;
                    model.TaskId = TaskId;
                    this.PhoneModel.PhoneUser = model.DisplayName;
                    this.PhoneModel.PersonID = model.Id;
                    AddPerson = model;
                    this.PhoneModel.AddPerson = AddPerson;
                    if (ConfirmComplated != null)
                    {
                        this.ConfirmComplated.Invoke(PhoneModel);
                    }
                }
            }
            
           
        }


        /// <summary>
        /// 打开文件导入记录
        /// </summary>
        /// <param name="obj"></param>
        private void OpenImportFileRecordCommandExecute(object obj)
        {
            // The init callback subscribes to the detail window's DeletedComplated event. Deleting
            // import records there re-queries IsHaveImportFileRecord for this phone, so the flag
            // follows the deletion.
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ImportFileInfoDetailViewModel?type=1&taskid=" + this.TaskId + "&targetnumber=" + PhoneModel.PhoneNO), (HViewModelBase sender) =>
            {
                ImportFileInfoDetailViewModel vm = sender as ImportFileInfoDetailViewModel;
                if (null != vm)
                {
                    vm.DeletedComplated += (ImportFileInfoDetailViewModel parm) =>
                    {
                        this.IsHaveImportFileRecord = RelationshipServiceProxy.Instance.GetIsImportFileRecord(this.TaskId, FileTypes.话单流水, PhoneModel.PhoneNO);
                    };
                }
            }, null, false, true);
            return;
        }

        /// <summary>
        /// 导出报告
        /// </summary>
        /// <param name="obj"></param>
        private void ExportPhoneReportCommandExecute(object obj)
        {
            // PhoneModel itself is passed as the window's data, so the report filter sees the
            // loaded profile, including any owner picked before export.
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://PhoneportaitReportFilterViewModel?taskid=" + this.TaskId +
                "&phoneno=" + this.PhoneModel.PhoneNO), null, this.PhoneModel, false, true);
        }
    }
}
