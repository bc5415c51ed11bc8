/*
 * Edits or creates a person record in a dialog window. InitParm takes the input, which is a
 * diagram node, a person model or a new PersonDto. It works on a JSON copy of the person, so the
 * caller's object is left as passed in until confirm, and it picks add or edit mode from
 * OperationType. Initialized loads the element type list, which GetElementTypeID needs when text
 * extraction turns values found in the remark into element rows. ConfirmExecute validates, asks
 * about duplicate names or ID cards, cleans the element list, sets the follow and involvement
 * flags and saves a passed PersonDto. It then reports through ConfirmComplated and a refresh
 * message and closes the window.
 */
namespace RelationshipDepict.Diagram.Archives
{
    using Miverio.IA.Client.Controls;
    using Miverio.IA.Client.Controls.Attachment;
    using Miverio.IA.Client.Navigation;
    using Miverio.IA.Client.Windows;
    using Miverio.IA.Infrastructure.Core;
    using Newtonsoft.Json;
    using RelationshipDepict.Diagram.Object;
    using RelationshipDepict.Dto;
    using RelationshipDepict.Dto.Enum;
    using RelationshipDepict.Import;
    using RelationshipDepict.Interface;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Telerik.Windows.Controls;
using RelationshipDepict.Analysis;
using Miverio.IA.Client.Common;

    /// <summary>
    /// PersonModel is set only in InitParm, and the commands, Initialized and ConfirmExecute all
    /// read it, so InitParm has to run first.
    /// </summary>
    [RegisterViewModelUrl(typeof(AddPersonArchivesView), "AddPersonArchivesViewModel")]
    public class AddPersonArchivesViewModel : RsWindowBase
    {
        private bool _isShowCaseInfo = false;
        private bool _isNormalUser = false;
        private System.Threading.ManualResetEvent sign;
        private bool isAdd;
        private string personID;
        private int _state;
        private int _sex;
        private PersonInfoModel _personModel;
        private bool _isConfirmEffective;
        private TagListBoxViewModel _TagListBox;
        private PhoneInfoModel _PhoneModel;
        private BankCardInfoModel _BankCardModel;
        /// <summary>
        /// Holds the diagram node the person came from, kept only when InitParm receives a
        /// CurrentRelationDiagramModel.
        /// </summary>
        private CurrentRelationDiagramModel curCurrent;
        /// <summary>
        /// Set only when InitParm receives a PersonDto. ConfirmExecute then writes the edited
        /// values back into this object and saves it through the service.
        /// </summary>
        private PersonDto personDto;

        /// <summary>
        /// Controls whether the case section is shown. On confirm it becomes PersonModel.IsInvolved
        /// as 1 or 0.
        /// </summary>
        public bool IsShowCaseInfo
        {
            get { return this._isShowCaseInfo; }
            set
            {
                this._isShowCaseInfo = value;
                this.OnPropertyChanged("IsShowCaseInfo");
            }
        }

        /// <summary>
        /// Set by ShowPurchaseInfoCommandExecute from the product's ValidityDate.
        /// </summary>
        public bool IsNormalUser
        {
            get { return this._isNormalUser; }
            set
            {
                this._isNormalUser = value;
                this.OnPropertyChanged("IsNormalUser");
            }
        }

        /// <summary>
        /// Taken from the 'taskid' parameter. It is handed to the tag box and copied into
        /// PersonModel on confirm, where the phone and bank archive lookups use it.
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// Becomes true whenever InitParm gets a parameter dictionary. While it is false,
        /// ConfirmExecute does nothing and the window stays open.
        /// </summary>
        public bool CanEdit { get; set; }

        public AddPersonArchivesViewModel()
        {
            double _workingAreaHeight = System.Windows.SystemParameters.WorkArea.Size.Height;
            this.Width = 800;
            // Height is the work area minus 35, capped at 640. For example, a 1040 work area gives
            // 1005, which is capped to 640, while a 600 work area gives 565.
            this.Height = (_workingAreaHeight - 35) > 640 ? 640 : (_workingAreaHeight - 35);
            this.CanMaxBox = true;

            this.CancelCommand = new DelegateCommand(this.CancelExecute);
            this.ConfirmCommand = new DelegateCommand(this.ConfirmExecute);
            this.PersonTypeSelectedCommand = new DelegateCommand(this.PersonTypeSelectedCommandExecute);
            this.AddElementCommand = new DelegateCommand(this.AddElementCommandExecute);
            this.DeletedElementCommand = new DelegateCommand(this.DeletedElementCommandExecute);
            this.DeletedTagCommand = new DelegateCommand(this.DeletedTagCommandExecute);
            this.ExtractionTextCommand = new DelegateCommand(this.ExtractionTextCommandExecute);
            this.ShowPurchaseInfoCommand = new DelegateCommand(ShowPurchaseInfoCommandExecute);
        }

        public int State
        {
            get { return this._state; }
            set
            {
                this._state = value;
                this.OnPropertyChanged("State");
            }
        }

        public int Sex
        {
            get { return this._sex; }
            set
            {
                this._sex = value;
                this.OnPropertyChanged("Sex");
            }
        }

        /// <summary>
        /// Working copy bound to the window; it is assigned only in InitParm.
        /// </summary>
        public PersonInfoModel PersonModel
        {
            get { return this._personModel; }
            set
            {
                this._personModel = value;
                this.OnPropertyChanged("PersonModel");
            }
        }

        public string PersonModelCopy { get; set; }

        public bool ISConfirmEffective
        {
            get { return this._isConfirmEffective; }
            set
            {
                this._isConfirmEffective = value;
                this.OnPropertyChanged("ISConfirmEffective");
            }
        }

        public TagListBoxViewModel TagListBox
        {
            get { return this._TagListBox; }
            set
            {
                this._TagListBox = value;
                this.OnPropertyChanged("TagListBox");
            }
        }

        public PhoneInfoModel PhoneModel
        {
            get { return this._PhoneModel; }
            set
            {
                this._PhoneModel = value;
                this.OnPropertyChanged("PhoneModel");
            }
        }

        public BankCardInfoModel BankCardModel
        {
            get { return this._BankCardModel; }
            set
            {
                this._BankCardModel = value;
                this.OnPropertyChanged("BankCardModel");
            }
        }

        /// <summary>
        /// ConfirmExecute recomputes this flag by comparing the element values with Elementkey, so
        /// the value set by the delete command holds only until confirm.
        /// </summary>
        public bool ElementChanged { get; set; }

        /// <summary>
        /// Element values at open, joined with ';', for example 'x;y'. ConfirmExecute compares it
        /// with the same join of the saved values, so reordering also counts as a change.
        /// </summary>
        public string Elementkey { get; set; } = "";

        /// <summary>
        /// Invoked with the edited PersonModel after validation and any DTO save, before the
        /// refresh message is sent and the window closes.
        /// </summary>
        public System.Action<PersonInfoModel> ConfirmComplated;

        public System.Action<int> CancleComplated;

        /// <summary>
        /// Filled in Initialized; GetElementTypeID searches it by Meaning.
        /// </summary>
        public List<PersonElementTypeDto> ElementTypeList { get; set; }

        /// <summary>
        /// Duplicate checks supplied by the owner. A true result makes ConfirmExecute ask the user
        /// before going on, and with no handler attached the check is skipped.
        /// </summary>
        public System.Func<string, bool> ValidateNameEvent;

        public System.Func<string, bool> ValidateIDCardEvent;

        public System.Func<List<string>, string> ValidatePhoneEvent;

        #region 命令

        ///<summary>人员类型选择</summary>
        public DelegateCommand PersonTypeSelectedCommand { get; set; }

        /// <summary>档案选项和入案选项是否能同时选中</summary>
        public DelegateCommand CheckChanged { get; set; }

        /// <summary>取消的命令</summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>确定的命令</summary>
        public DelegateCommand ConfirmCommand { get; set; }

        /// <summary>删除元素</summary>
        public DelegateCommand DeletedElementCommand { get; set; }

        /// <summary>添加元素命令</summary>
        public DelegateCommand AddElementCommand { get; set; }

        /// <summary>加载元素命令</summary>
        public DelegateCommand LoadElementInfoCommand { get; set; }

        /// <summary>完成</summary>
        public DelegateCommand CompletedCommand { get; set; }

        /// <summary>显示手机档案</summary>
        public DelegateCommand ShowPhoneArchivesCommand { get; set; }

        /// <summary>显示银行卡档案</summary>
        public DelegateCommand ShowBankCardArchivesCommand { get; set; }

        ///<summary>删除标签命令</summary>
        public DelegateCommand DeletedTagCommand { get; set; }

        ///<summary>添加标签命令</summary>
        public DelegateCommand AddTagCommand { get; set; }

        ///<summary>提取文本信息</summary>
        public DelegateCommand ExtractionTextCommand { get; set; }

        public DelegateCommand ShowPurchaseInfoCommand { get; set; }

        #endregion

        /// <summary>
        /// 人员类型选择
        /// </summary>
        /// <param name="obj">选择类型</param>
        private void PersonTypeSelectedCommandExecute(object obj)
        {
            // IsSuspect follows which type was clicked, not its new checked state, so clicking the
            // 嫌疑人 entry sets it true even when that click unchecks it. ConfirmExecute recomputes
            // IsSuspect from the entry's checked state before saving.
            PersonTypeModel seletedItem = obj as PersonTypeModel;
            if (seletedItem != null)
            {
                seletedItem.IsChecked = !seletedItem.IsChecked;
                this.PersonModel.IsSuspect = seletedItem.TypeName.Equals("嫌疑人");
            }
        }

        /// <summary>
        /// 删除元素
        /// </summary>
        /// <param name="obj">元素类型</param>
        private void DeletedElementCommandExecute(object obj)
        {
            // Nothing happens when the item is not an ElementModel or the person has no element
            // list. Otherwise the row is removed and the list is marked changed.
            ElementModel seletedItem = obj as ElementModel;
            if (seletedItem != null && this.PersonModel.ElementList != null)
            {
                this.PersonModel.ElementList.Remove(seletedItem);
                this.ElementChanged = true;
            }
        }

        /// <summary>
        /// 添加元素命令
        /// </summary>
        /// <param name="obj">元素类型</param>
        private void AddElementCommandExecute(object obj)
        {
            // The list is created first so the selection window is handed a collection rather than
            // null. The same list is passed to that window as its argument.
            if (this.PersonModel.ElementList == null)
            {
                this.PersonModel.ElementList = new ObservableCollection<ElementModel>();
            }

            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectElementTypeViewModel"), null, this.PersonModel.ElementList, false, true);
        }

        /// <summary>
        /// 删除标签命令
        /// </summary>
        /// <param name="obj">标签命令</param>
        private void DeletedTagCommandExecute(object obj)
        {
            // Removes the tag from PersonModel.TagList; any other argument type, or a missing
            // list, is ignored.
            TagTitleAplyViewModel seletedItem = obj as TagTitleAplyViewModel;
            if (seletedItem != null && this.PersonModel.TagList != null)
            {
                this.PersonModel.TagList.Remove(seletedItem);
            }
        }

        /// <summary>
        /// Reads 'taskid' and 'data' from the navigation parameters. 'data' is tried as a diagram
        /// node (using its Data as a person), then as a PersonInfoModel, then as a PersonDto, which
        /// yields a fresh model in add mode. Any other type leaves PersonModel unset.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"].ToString();
                }

                this.CanEdit = true;
                if (param.ContainsKey("data") && param["data"] != null)
                {
                    PersonInfoModel model = null;
                    CurrentRelationDiagramModel currentModel = param["data"] as CurrentRelationDiagramModel;
                    if (currentModel != null)
                    {
                        curCurrent = currentModel;
                        model = currentModel.Data as PersonInfoModel;
                    }
                    else if (param["data"] is PersonInfoModel)
                    {
                        model = (PersonInfoModel)param["data"];
                    }
                    else if (param["data"] is PersonDto dto)
                    {
                        // 画像“新增人员”传入新建的 PersonDto：新增人员档案，确定时填回该对象并存入案件
                        personDto = dto;
                        model = new PersonInfoModel();
                        model.Initial();
                        model.MapToModel(dto);
                        model.OperationType = 1;
                    }
                    if (model != null)
                    {
                        // The window edits a JSON round-trip copy, so its changes reach the caller
                        // only through ConfirmComplated or the saved DTO. Elementkey is built from
                        // the original's element values for the comparison on confirm.
                        string str = JsonConvert.SerializeObject(model);
                        PersonModel = JsonConvert.DeserializeObject<PersonInfoModel>(str);
                        var eleValue = model.ElementList?.Select(T => T.EValue);
                        if (eleValue != null && eleValue.Count() > 0)
                        {
                            this.Elementkey = string.Join(";", eleValue);
                        }
                        // The icon list and the main icon are rebuilt item by item through
                        // CloneImages rather than kept from the JSON copy.
                        if (model.DisplayIconList != null)
                        {
                            this.PersonModel.DisplayIconList = new ObservableCollection<FileInfoModel>();
                            model.DisplayIconList.ToList().ForEach(f =>
                            {
                                this.PersonModel.DisplayIconList.Add(PersonInfoModel.CloneImages(f));
                            });
                        }
                        if (model.DisplayIcon != null)
                        {
                            this.PersonModel.DisplayIcon = PersonInfoModel.CloneImages(model.DisplayIcon);
                        }
                    }
                }
                // The tag box gets this person's tag list, the task id and the person tag type.
                this.TagListBox = new TagListBoxViewModel();
                this.TagListBox.TagList = this.PersonModel.TagList;
                this.TagListBox.TaskId = this.TaskId;
                this.TagListBox.TagType = TagTypeEnum.Person;
            }
            // OperationType 1 means add; 0, 3 and 4 open in edit mode. The window title follows
            // the mode, and other values leave it unchanged.
            if (PersonModel.OperationType == 1)
            {
                this.isAdd = true;
                this.Name = "新增人员档案";
            }
            //编辑情况
            else if (PersonModel.OperationType == 0 || PersonModel.OperationType == 3 || PersonModel.OperationType == 4)
            {
                this.Name = "编辑人员档案";
                // In edit mode an element with a value shows its archive link only when IsArchives
                // is 1 and it has an EId. Elements without a value keep whatever CanShowArchives
                // they already had.
                if (this.PersonModel.ElementList != null && this.PersonModel.ElementList.Count > 0)
                {
                    this.PersonModel.ElementList.ToList().ForEach(e =>
                    {
                        if (!string.IsNullOrEmpty(e.EValue))
                        {
                            e.CanShowArchives = (e.IsArchives == 1 && !string.IsNullOrEmpty(e.EId));
                        }
                    });
                }
            }
            // The case section starts open when IsInvolved is 1, or when case details already
            // exist, so filled case fields are not hidden.
            this.IsShowCaseInfo = (PersonModel.IsInvolved == 1) ? true : false;
            if (HasCaseInfo())
            {
                this.IsShowCaseInfo = true;
            }
        }

        /// <summary>
        /// 存在案件信息
        /// </summary>
        /// <returns></returns>
        private bool HasCaseInfo()
        {
            // True when any person type is checked, or when Position or Address is not blank. For
            // example, no types checked, Position '  ' and Address 'x' gives true.
            bool iscaseInfo = false;
            if (this.PersonModel.PersonTypeList.Where(t => t.IsChecked).Count() > 0 ||
                !Miverio.IA.Infrastructure.Core.StringHelper.IsNullOrEmptyOrWhiteSpace(this.PersonModel.Position) ||
                !Miverio.IA.Infrastructure.Core.StringHelper.IsNullOrEmptyOrWhiteSpace(this.PersonModel.Address))
            {
                iscaseInfo = true;
            }
            return iscaseInfo;
        }

        public override void Initialized()
        {
            // Element types are loaded before LoadElementInfoCommand runs, if one has been
            // assigned, so type ids are available to extraction afterwards.
            base.Initialized();
            // 获取人员元素类型
            this.ElementTypeList = RelationshipServiceProxy.Instance.GetPersonElementTypeList();
            this.LoadElementInfoCommand?.Execute(null);
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            try
            {
                if (this.CanEdit)
                {
                    // The first validation failure is shown and the window stays open; an empty
                    // message means every check passed.
                    string validateMessage = ValidateInput();
                    if (validateMessage.Length > 0)
                    {
                        ToolDialog.ShowInfo(validateMessage);
                        return;
                    }
                    //检查人员名称和代号是否存在
                    bool? vname = ValidateNameEvent?.Invoke(PersonModel.DisplayName);
                    if (vname.HasValue && vname.Value)
                    {
                        //同意覆盖操作
                        if (!ToolDialog.ShowConfirm("姓名或代号在该任务中已存在，是否继续进行操作？"))
                        {
                            return;
                        }
                    }
                    bool? vIdcard = ValidateIDCardEvent?.Invoke(PersonModel.IDCard);
                    if (vIdcard.HasValue && vIdcard.Value)
                    {
                        //同意覆盖操作
                        if (!ToolDialog.ShowConfirm("身份证在该任务中已存在，是否继续进行操作？"))
                        {
                            return;
                        }
                    }
                    //对元素分类去重
                    //目的：只存在一个相同的元素类型与元素值键值对，
                    this.PersonModel.ElementList = new ObservableCollection<ElementModel>((from g in this.PersonModel.ElementList
                                                                                           group g by new { g.EType, g.EValue }
                                                                            into e
                                                                            select e.FirstOrDefault()).ToList());
                    // 不保存空值
                    this.PersonModel.ElementList = new ObservableCollection<ElementModel>((from p in this.PersonModel.ElementList
                                                                                            where !Miverio.IA.Infrastructure.Core.StringHelper.IsNullOrEmptyOrWhiteSpace(p.EValue)
                                                                                            select p).ToList());
                    // IsSuspect is recomputed from whether the 嫌疑人 entry is checked; with no such
                    // entry it is false.
                    var currentPerType = this.PersonModel.PersonTypeList.FirstOrDefault(p => p.TypeName.Equals("嫌疑人"));
                    this.PersonModel.IsSuspect = currentPerType != null ? currentPerType.IsChecked : false;
                    this.PersonModel.TaskId = this.TaskId;
                    // Any record not in add mode is saved with OperationType 3, while add mode
                    // keeps 1.
                    if (this.PersonModel.OperationType != 1)
                    {
                        this.PersonModel.OperationType = 3;
                    }
                    var eleValue = this.PersonModel.ElementList.Select(T => T.EValue);
                    // Compares the cleaned values in their current order with Elementkey. For
                    // example, 'x;y' at open and only x left now gives 'x', so ElementChanged
                    // becomes true.
                    this.ElementChanged = Elementkey == string.Join(";", eleValue) ? false : true;
                    // Follow status is copied from the phone or bank card archive with the same
                    // number in this task. The loop stops as soon as IsFollow is 1, otherwise the
                    // last archive found wins, and with none found the person's own value stays.
                    foreach (var ele in this.PersonModel.ElementList)
                    {
                        if (this.PersonModel.IsFollow == 1)
                        {
                            break;
                        }

                        if (ele.EType == ElementTypeEnum.PHONE.ToString() &&
                           !string.IsNullOrWhiteSpace(ele.EValue))
                        {
                            var phoneArchives = RelationshipServiceProxy.Instance.GetPhoneByNO(this.PersonModel.TaskId, ele.EValue);
                            if (phoneArchives != null)
                            {
                                this.PersonModel.IsFollow = phoneArchives.IsFollow;
                            }
                        }
                        else if (ele.EType == ElementTypeEnum.ACCOUNT.ToString()
                           && !string.IsNullOrWhiteSpace(ele.EValue))
                        {
                            var bankArchives = RelationshipServiceProxy.Instance.GetBankCardInfoByNO(this.PersonModel.TaskId, ele.EValue);
                            if (bankArchives != null)
                            {
                                this.PersonModel.IsFollow = bankArchives.IsFollow;
                            }
                        }
                    }
                    // IsInvolved mirrors whether the case section is shown at the moment of
                    // confirm.
                    this.PersonModel.IsInvolved = IsShowCaseInfo ? 1 : 0;
                    // Only a DTO passed in through InitParm is mapped and saved here. Otherwise
                    // the model leaves this window only through ConfirmComplated.
                    if (personDto != null)
                    {
                        this.PersonModel.MapToDto().MapToValue(personDto);
                        RelationshipServiceProxy.Instance.SavePerson(personDto);
                    }
                    this.ConfirmComplated?.Invoke(this.PersonModel);
                    // Subscribers are told to refresh, with the person type as argument, before
                    // the window closes.
                    var eventArgs = new Miverio.IA.Client.Navigation.MessageEventArgs() { Argument = this.PersonModel.PersonType };
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshurappearanceData, this, eventArgs);
                    this.Windowbase.Close();
                }
            }
            catch (Exception ex)
            {
                // On failure the busy flag is cleared, ISConfirmEffective is set and the window
                // stays open. The error is shown with the window title plus 失败。 unless its message
                // is blank.
                this.IsBusy = false;
                this.ISConfirmEffective = true;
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
        /// 校验人员信息
        /// </summary>
        /// <returns></returns>
        private string ValidateInput()
        {
            // Trims name, nickname, position and remark in place, turning null into empty. It
            // returns the first non-empty message from the checks, or an empty string when all
            // pass. IDCard, Occupation and Address are checked untrimmed.
            string res = string.Empty;
            PersonModel.Name = (PersonModel.Name ?? "").Trim();
            PersonModel.Nickname = (PersonModel.Nickname ?? "").Trim();
            PersonModel.Position = (PersonModel.Position ?? "").Trim();
            PersonModel.Remark = (PersonModel.Remark ?? "").Trim();
            // Each call gets the field value, its display label and a two-number range for
            // ValidateHelper; a non-empty result stops validation there.
            res = ValidateHelper.ValidateStringLength(PersonModel.Name, "姓名", new int[] { 1, 100 });
            if (res.Length > 0)
            {
                return res;
            }
            res = ValidateHelper.ValidateStringLength(PersonModel.Nickname, "代号", new int[] { 1, 100 });
            if (res.Length > 0)
            {
                return res;
            }
            // Besides the length checks, at least one of name and nickname must be filled.
            if (string.IsNullOrWhiteSpace(PersonModel.Name) &&
                string.IsNullOrWhiteSpace(PersonModel.Nickname))
            {
                return "姓名和代号至少填写一项！";
            }
            res = ValidateHelper.ValidateStringLength(PersonModel.IDCard, "身份证号", new int[] { 1, 200 });
            if (res.Length > 0)
            {
                return res;
            }
            res = ValidateHelper.ValidateStringLength(PersonModel.Occupation, "职业", new int[] { 1, 50 });
            if (res.Length > 0)
            {
                return res;
            }
            res = ValidateHelper.ValidateStringLength(PersonModel.Address, "住址(落脚点)", new int[] { 1, 100 });
            if (res.Length > 0)
            {
                return res;
            }
            res = ValidateHelper.ValidateStringLength(PersonModel.Position, "地位作用", new int[] { 1, 100 });
            if (res.Length > 0)
            {
                return res;
            }
            res = ValidateHelper.ValidateStringLength(PersonModel.Remark, "描述", new int[] { 1, 200 });
            if (res.Length > 0)
            {
                return res;
            }

            return res;
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes without any callback. Edits lived only in the copy made by InitParm, and a
            // passed PersonDto is not written.
            this.Windowbase.Close();
        }

        /// <summary>
        /// Returns the Id of the first element type whose Meaning equals the given text, or an
        /// empty string when none matches. It relies on ElementTypeList loaded in Initialized.
        /// </summary>
        private string GetElementTypeID(string eMeaning)
        {
            string elementTypeID = string.Empty;
            var elementList = this.ElementTypeList.FirstOrDefault(e => e.Meaning.Equals(eMeaning));
            if (elementList != null)
            {
                elementTypeID = elementList.Id;
            }

            return elementTypeID;
        }

        /// <summary>
        /// Scans the remark for key values and merges them into the element list. An empty remark
        /// does nothing, and any failure is shown as 提取失败.
        /// </summary>
        public void ExtractionTextCommandExecute(object obj)
        {
            if (string.IsNullOrEmpty(PersonModel.Remark))
            {
                return;
            }
            try
            {
                KeyElement.GetKeyElements(PersonModel.Remark).ForEach(e =>
                {
                    // For each list-type value not already present under the same type, the first
                    // entry of that type whose value is exactly an empty string is filled;
                    // otherwise a new row is added. Null values do not count as empty. For
                    // example, two numbers found with one blank phone row: the first fills the row
                    // and the second is appended.
                    switch (e.Meaning)
                    {
                        case "Mobile":
                            //手机号资料汇总
                            e.Values.ForEach(v =>
                            {
                                if (!this.PersonModel.ElementList.ToList().Exists(o => o.EType == ElementTypeEnum.PHONE.ToString() && o.EValue == v))
                                {
                                    var model = this.PersonModel.ElementList.FirstOrDefault(o => o.EType == ElementTypeEnum.PHONE.ToString() && o.EValue == "");
                                    if (model == null)
                                    {
                                        // Phone, email and bank rows are added with IsArchives 1,
                                        // while passport, WeChat and QQ rows are added without it.
                                        // Repeated values in one result are added once, because
                                        // each check sees the rows added before it.
                                        this.PersonModel.ElementList.Add(new ElementModel
                                        {
                                            EType = ElementTypeEnum.PHONE.ToString(),
                                            EName = "手机号码",
                                            EValue = v,
                                            ETypeID = GetElementTypeID(ElementTypeEnum.PHONE.ToString()),
                                            IsArchives = 1
                                        });
                                    }
                                    else
                                    {
                                        model.EValue = v;
                                    }
                                }
                            });
                            break;
                        case "Mail":
                            //邮箱资料汇总
                            e.Values.ForEach(v =>
                            {
                                if (!this.PersonModel.ElementList.ToList().Exists(o => o.EType == ElementTypeEnum.EMAIL.ToString() && o.EValue == v))
                                {
                                    var model = this.PersonModel.ElementList.FirstOrDefault(o => o.EType == ElementTypeEnum.EMAIL.ToString() && o.EValue == "");
                                    if (model == null)
                                    {
                                        this.PersonModel.ElementList.Add(new ElementModel
                                        {
                                            EType = ElementTypeEnum.EMAIL.ToString(),
                                            EName = "邮箱号",
                                            ETypeID = GetElementTypeID(ElementTypeEnum.EMAIL.ToString()),
                                            IsArchives = 1,
                                            EValue = v
                                        });
                                    }
                                    else
                                    {
                                        model.EValue = v;
                                    }
                                }
                            });
                            break;
                        case "BankAccount":
                            //银行卡资料汇总
                            e.Values.ForEach(v =>
                            {
                                if (!this.PersonModel.ElementList.ToList().Exists(o => o.EType == ElementTypeEnum.ACCOUNT.ToString() && o.EValue == v))
                                {
                                    var model = this.PersonModel.ElementList.FirstOrDefault(o => o.EType == ElementTypeEnum.ACCOUNT.ToString() && o.EValue == "");
                                    if (model == null)
                                    {
                                        this.PersonModel.ElementList.Add(new ElementModel
                                        {
                                            EType = ElementTypeEnum.ACCOUNT.ToString(),
                                            EName = "银行账户",
                                            ETypeID = GetElementTypeID(ElementTypeEnum.ACCOUNT.ToString()),
                                            IsArchives = 1,
                                            EValue = v
                                        });
                                    }
                                    else
                                    {
                                        model.EValue = v;
                                    }
                                }
                            });
                            break;
                        case "IdentityCard": //身份证
                            // Only the first ID card value is used, and it replaces whatever
                            // IDCard held.
                            this.PersonModel.IDCard = e.Values[0];
                            break;
                        case "Passport": //护照
                            e.Values.ForEach(v =>
                            {
                                if (!this.PersonModel.ElementList.ToList().Exists(o => o.EType == ElementTypeEnum.PASSPORT.ToString() && o.EValue == v))
                                {
                                    var model = this.PersonModel.ElementList.FirstOrDefault(o => o.EType == ElementTypeEnum.PASSPORT.ToString() && o.EValue == "");
                                    if (model == null)
                                    {
                                        this.PersonModel.ElementList.Add(new ElementModel
                                        {
                                            EType = ElementTypeEnum.PASSPORT.ToString(),
                                            EName = "护照号",
                                            ETypeID = GetElementTypeID(ElementTypeEnum.PASSPORT.ToString()),
                                            EValue = v
                                        });
                                    }
                                    else
                                    {
                                        model.EValue = v;
                                    }
                                }
                            });
                            break;
                        case "WeChat":
                            e.Values.ForEach(v =>
                            {
                                if (!this.PersonModel.ElementList.ToList().Exists(o => o.EType == ElementTypeEnum.WECHAT.ToString() && o.EValue == v))
                                {
                                    var model = this.PersonModel.ElementList.FirstOrDefault(o => o.EType == ElementTypeEnum.WECHAT.ToString() && o.EValue == "");
                                    if (model == null)
                                    {
                                        this.PersonModel.ElementList.Add(new ElementModel
                                        {
                                            EType = ElementTypeEnum.WECHAT.ToString(),
                                            EName = "微信",
                                            ETypeID = GetElementTypeID(ElementTypeEnum.WECHAT.ToString()),
                                            EValue = v
                                        });
                                    }
                                    else
                                    {
                                        model.EValue = v;
                                    }
                                }
                            });
                            break;
                        case "QQ":
                            e.Values.ForEach(v =>
                            {
                                // QQ rows are matched and created by the literal type text QQ
                                // rather than an ElementTypeEnum name.
                                if (!this.PersonModel.ElementList.ToList().Exists(o => o.EType == "QQ" && o.EValue == v))
                                {
                                    var model = this.PersonModel.ElementList.FirstOrDefault(o => o.EType == "QQ" && o.EValue == "");
                                    if (model == null)
                                    {
                                        this.PersonModel.ElementList.Add(new ElementModel
                                        {
                                            EType = "QQ",
                                            EName = "QQ号",
                                            ETypeID = GetElementTypeID("QQ"),
                                            EValue = v
                                        });
                                    }
                                    else
                                    {
                                        model.EValue = v;
                                    }
                                }
                            });
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, $"提取失败");
            }
        }

        /// <summary>
        /// 点击查看详情显示弹框
        /// </summary>
        /// <param name="obj"></param>
        private void ShowPurchaseInfoCommandExecute(object obj)
        {
            // Opens the purchase information window, then sets IsNormalUser to true when the
            // product's ValidityDate is 0 and to false for any other value.
            this.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://PurchaseInfoViewModel"), null, null, false, true);
            if (SystemContext.Product.ValidityDate == 0)
            {
                this.IsNormalUser= true;
            }
            else
            {
                this.IsNormalUser = false;
            }
        }
    }
}
