/*
 * A diagram person node that also serves as the editable archive record. Its data travels to and
 * from PersonDto through MapToDto and MapToModel, and GetData reuses MapToDto when the diagram is
 * saved. Tag is a computed string kept current by listening to the TagList collection. Phone, bank
 * account, WeChat and QQ lists are read from ElementList on each access rather than stored.
 * Setting Icon marks the person modified unless it is new, while MapToModel writes the icon field
 * directly and keeps the dto's operation type.
 */
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 人员节点
    /// </summary>
    public class PersonInfoModel : TargetObjectModel, ISynModel, IModelSerialize, IContentProperty
    {
        public string Id { get; set; }

        /// <summary>
        /// 同步标识即 Id
        /// </summary>
        public string SynID
        {
            get { return this.Id; }
        }

        public string TaskId { get; set; }

        private string _Name;
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name
        {
            get { return _Name; }
            // DisplayName is derived from Name, so both are announced whenever Name is set, even
            // to the same value.
            set { _Name = value; OnPropertyChanged("Name"); OnPropertyChanged("DisplayName"); }
        }

        /// <summary>
        /// Duplicate-name checks use the plain Name.
        /// </summary>
        public string ValidName { get { return this.Name; } }

        public string DisplayName
        {
            get { return Name; }
        }

        /// <summary>
        /// 人员类型：-1 自定义图片，1 按图标显示
        /// </summary>
        public int PersonType { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Gender { get; set; }

        /// <summary>
        /// 国籍
        /// </summary>
        public string Nationality { get; set; }

        private string _Photo;
        /// <summary>
        /// 照片
        /// </summary>
        public string Photo
        {
            get { return _Photo; }
            set { _Photo = value; OnPropertyChanged("Photo"); }
        }

        private string _Icon;
        /// <summary>
        /// 图标
        /// </summary>
        public string Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                // A person still marked new (1) keeps that mark; any other state, including
                // deleted (2), becomes modified (3). Example: a loaded person with 0 becomes 3
                // after its icon changes.
                if (this.OperationType != 1) this.OperationType = 3;
                this.OnPropertyChanged(() => this.Icon);
            }
        }

        public string Nickname { get; set; }

        private string _IDCard;
        /// <summary>
        /// 身份证号
        /// </summary>
        public string IDCard
        {
            get { return _IDCard; }
            set { _IDCard = value; OnPropertyChanged("IDCard"); }
        }

        public string Passport { get; set; }

        public string CarNO { get; set; }

        public string Position { get; set; }

        public string Address { get; set; }

        private string _Remark;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return _Remark; }
            set { _Remark = value; OnPropertyChanged("Remark"); }
        }

        /// <summary>
        /// 职务（所在单位中）
        /// </summary>
        public string Duty { get; set; }

        public int Source { get; set; }

        public int State { get; set; }

        public int Sort { get; set; }

        public int CallsNumber { get; set; }

        public int TradesNumber { get; set; }

        public int EmailsNumber { get; set; }

        public string TagString { get; set; }

        /// <summary>
        /// 关系说明
        /// </summary>
        public string RelationshipContent { get; set; }

        public string Occupation { get; set; }

        public string Extend1 { get; set; }
        public string Extend2 { get; set; }
        public string Extend3 { get; set; }
        public string Extend4 { get; set; }
        public string Extend5 { get; set; }

        public string Pkey { get; set; }

        public int? IsInvolved { get; set; }

        public DateTime Createtime { get; set; }

        public DateTime Modifytime { get; set; }

        private ObservableCollection<FileInfoModel> _DisplayIconList;
        /// <summary>
        /// 人员图片
        /// </summary>
        public ObservableCollection<FileInfoModel> DisplayIconList
        {
            get { return _DisplayIconList; }
            set { _DisplayIconList = value; OnPropertyChanged("DisplayIconList"); }
        }

        private FileInfoModel _DisplayIcon;
        /// <summary>
        /// 显示的图片
        /// </summary>
        [JsonIgnore]
        public FileInfoModel DisplayIcon
        {
            get { return _DisplayIcon; }
            set { _DisplayIcon = value; OnPropertyChanged("DisplayIcon"); }
        }

        /// <summary>
        /// Starts true, so a new person is enabled unless set otherwise; MapToModel does not touch
        /// it.
        /// </summary>
        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// 手机号（档案中录入）
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 与目标通联的号码
        /// </summary>
        public string PhoneNO { get; set; }

        /// <summary>
        /// 地位作用
        /// </summary>
        public string PositionRole { get; set; }

        /// <summary>
        /// 关系强度
        /// </summary>
        public int RelationStrength { get; set; }

        /// <summary>
        /// 国籍选项
        /// </summary>
        [JsonIgnore]
        public List<NationalFlagInfoModel> NationalityList { get; set; } = new List<NationalFlagInfoModel>();

        /// <summary>
        /// 是否嫌疑人
        /// </summary>
        public bool IsSuspect { get; set; }

        /// <summary>
        /// 银行账户（档案中录入）
        /// </summary>
        public string BankAccount { get; set; }

        /// <summary>
        /// Starts as an empty collection, unlike ElementList, TagList and DisplayIconList, which
        /// stay null until Initial or MapToModel sets them.
        /// </summary>
        private ObservableCollection<PersonTypeModel> _PersonTypeList = new ObservableCollection<PersonTypeModel>();
        /// <summary>
        /// 人员类型选项
        /// </summary>
        public ObservableCollection<PersonTypeModel> PersonTypeList
        {
            get { return _PersonTypeList; }
            set { _PersonTypeList = value; OnPropertyChanged("PersonTypeList"); }
        }

        /// <summary>
        /// 电话号码要素
        /// </summary>
        [JsonIgnore]
        public List<string> PhoneList
        {
            // Built anew on every read, so adding to the returned list does not change the person.
            get { return ElementValues(Constant.PHONE_ELEMENT_ETypeID, Constant.PHONE_ELEMENT_EType); }
        }

        /// <summary>
        /// 银行账户要素
        /// </summary>
        [JsonIgnore]
        public List<string> BankAccountList
        {
            get { return ElementValues(Constant.ACCOUNT_ELEMENT_ETypeID, Constant.ACCOUNT_ELEMENT_EType); }
        }

        /// <summary>
        /// 电话号码（同 PhoneList）
        /// </summary>
        [JsonIgnore]
        public List<string> Phones
        {
            get { return PhoneList; }
        }

        /// <summary>
        /// 微信号要素
        /// </summary>
        [JsonIgnore]
        public List<string> Wechats
        {
            get { return ElementValues(null, RelationshipDepict.Dto.Enum.ElementTypeEnum.WECHAT.ToString()); }
        }

        /// <summary>
        /// QQ 号要素
        /// </summary>
        [JsonIgnore]
        public List<string> QQS
        {
            get { return ElementValues(null, "QQ"); }
        }

        /// <summary>
        /// 身份证号（多个以分号分隔）
        /// </summary>
        [JsonIgnore]
        public List<string> IDCards
        {
            // Splits on ';' and drops empty pieces: "A;;B;" gives [A, B], and a null IDCard gives
            // an empty list. Pieces are not trimmed, so "A; B" gives "A" and " B".
            get { return (IDCard ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
        }

        /// <summary>
        /// An element is taken when its ETypeID equals typeId or its EType equals type, and only if
        /// its EValue is not empty. Values keep the order of ElementList, and duplicates stay.
        /// Without an ElementList the result is an empty list, not null.
        /// </summary>
        private List<string> ElementValues(string typeId, string type)
        {
            return ElementList?.Where(e => (e.ETypeID == typeId || e.EType == type) && !string.IsNullOrEmpty(e.EValue)).Select(e => e.EValue).ToList() ?? new List<string>();
        }

        /// <summary>
        /// 是否有此电话号码
        /// </summary>
        public bool HasPhone(string phone)
        {
            // Exact, case-sensitive match against the phone elements; a null argument gives false.
            return phone != null && PhoneList.Contains(phone);
        }

        /// <summary>
        /// 新建后的初始化：空的要素、标签、图片与人员类型
        /// </summary>
        public void Initial()
        {
            // Replaces any existing lists, so calling it on a loaded person drops its elements,
            // tags and pictures; assigning TagList here also hooks the change handler.
            this.ElementList = new ObservableCollection<ElementModel>();
            this.TagList = new ObservableCollection<TagTitleAplyViewModel>();
            this.DisplayIconList = new ObservableCollection<FileInfoModel>();
            this.PersonTypeList = new ObservableCollection<PersonTypeModel>();
        }

        /// <summary>
        /// 复制一张图片
        /// </summary>
        public static FileInfoModel CloneImages(FileInfoModel file)
        {
            // Only these seven fields are copied into a new object; a null file gives null.
            if (file == null) return null;
            return new FileInfoModel
            {
                Id = file.Id,
                FileID = file.FileID,
                FileName = file.FileName,
                FilePath = file.FilePath,
                FileType = file.FileType,
                FileSize = file.FileSize,
                CanDelete = file.CanDelete,
            };
        }

        private ObservableCollection<ElementModel> _ElementList;
        /// <summary>
        /// 要素（电话、卡号、证件等）
        /// </summary>
        public ObservableCollection<ElementModel> ElementList
        {
            get { return _ElementList; }
            set { _ElementList = value; OnPropertyChanged("ElementList"); }
        }

        private ObservableCollection<TagTitleAplyViewModel> _TagList;
        /// <summary>
        /// 标签
        /// </summary>
        public ObservableCollection<TagTitleAplyViewModel> TagList
        {
            get { return _TagList; }
            set
            {
                _TagList = value;
                // A null assignment subscribes nothing, and Tag then reads as empty.
                if (_TagList != null)
                    _TagList.CollectionChanged += List_CollectionChanged;
                this.OnPropertyChanged("TagList");
            }
        }

        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An earlier TagList stays subscribed after being replaced, and this check keeps its
            // changes from refreshing Tag.
            if (TagList.Equals(sender))
            {
                // Tag is computed, so any add, remove or reset of the tags announces it to the
                // view.
                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// 用于前台表示的标签字符串，排序后以分号连接
        /// </summary>
        public string Tag
        {
            get
            {
                if (TagList != null)
                {
                    // Example: tags "b", "a", "c" give "a;b;c"; the sort uses the current
                    // culture's string comparison.
                    var list = TagList.Select(T => T.Content).ToList();
                    list.Sort();
                    return string.Join(";", list);
                }
                return string.Empty;
            }
        }

        #region dto-model转换
        public PersonDto MapToDto()
        {
            // PersonType is sent as text, so 1 becomes "1". Each picture becomes an attachment dto
            // with FileType as its Extension.
            var dto = new PersonDto()
            {
                Id = Id,
                TaskId = TaskId,
                OperationType = OperationType,
                PersonType = PersonType.ToString(),
                Gender = Gender,
                Name = Name,
                Nationality = Nationality,
                Photo = Photo,
                Icon = Icon,
                Nickname = Nickname,
                IDCard = IDCard,
                Passport = Passport,
                CarNO = CarNO,
                Position = Position,
                Address = Address,
                Remark = Remark,
                Duty = Duty,
                Source = Source,
                State = State,
                DisplayIconList = DisplayIconList?.Select(f => new AttachDto { Id = f.Id, FileID = f.FileID, FileName = f.FileName, Extension = f.FileType, FileSize = (long)f.FileSize }).ToList(),
                Sort = Sort,
                IsFollow = IsFollow,
                FollowSort = FollowSort,
                FollowTime = FollowTime,
                CallsNumber = CallsNumber,
                TradesNumber = TradesNumber,
                EmailsNumber = EmailsNumber,
                TagString = TagString,
                RelationshipContent = RelationshipContent,
                Occupation = Occupation,
                Extend1 = Extend1,
                Extend2 = Extend2,
                Extend3 = Extend3,
                Extend4 = Extend4,
                Extend5 = Extend5,
                Pkey = Pkey,
                IsInvolved = IsInvolved,
                Createtime = Createtime,
                Modifytime = Modifytime,
            };
            // Empty element and tag lists are not sent; the dto keeps its own default for them.
            if (ElementList != null && ElementList.Count > 0)
            {
                dto.ElementList = ElementList.Select(e => e.MapTo<ElementModel, ElementDto>()).ToList();
            }
            if (TagList != null && TagList.Count > 0)
            {
                dto.TagList = TagList.Select(t => t.MapToDto()).ToList();
            }
            return dto;
        }

        public void MapToModel(PersonDto dto)
        {
            // A null dto leaves the person untouched.
            if (dto == null)
                return;
            Id = dto.Id;
            TaskId = dto.TaskId;
            OperationType = dto.OperationType;
            // Text that is null or not an integer becomes 0; "-1" gives -1.
            PersonType = int.TryParse(dto.PersonType, out var personType) ? personType : 0;
            Gender = dto.Gender;
            Name = dto.Name;
            Nationality = dto.Nationality;
            Photo = dto.Photo;
            // 直接写字段，不改 OperationType
            _Icon = dto.Icon;
            Nickname = dto.Nickname;
            IDCard = dto.IDCard;
            Passport = dto.Passport;
            CarNO = dto.CarNO;
            Position = dto.Position;
            Address = dto.Address;
            Remark = dto.Remark;
            Duty = dto.Duty;
            Source = dto.Source;
            State = dto.State;
            // Pictures are rebuilt from scratch, and the first one, or null if there are none,
            // becomes the displayed one.
            DisplayIconList = new ObservableCollection<FileInfoModel>();
            dto.DisplayIconList?.ForEach(f => DisplayIconList.Add(new FileInfoModel { Id = f.Id, FileID = f.FileID, FileName = f.FileName, FileType = f.Extension, FileSize = f.FileSize }));
            DisplayIcon = DisplayIconList.FirstOrDefault();
            Sort = dto.Sort;
            IsFollow = dto.IsFollow;
            FollowSort = dto.FollowSort;
            FollowTime = dto.FollowTime;
            CallsNumber = dto.CallsNumber;
            TradesNumber = dto.TradesNumber;
            EmailsNumber = dto.EmailsNumber;
            TagString = dto.TagString;
            RelationshipContent = dto.RelationshipContent;
            Occupation = dto.Occupation;
            Extend1 = dto.Extend1;
            Extend2 = dto.Extend2;
            Extend3 = dto.Extend3;
            Extend4 = dto.Extend4;
            Extend5 = dto.Extend5;
            Pkey = dto.Pkey;
            IsInvolved = dto.IsInvolved;
            Createtime = dto.Createtime;
            Modifytime = dto.Modifytime;
            // Elements are always replaced, with an empty list when the dto has none.
            ElementList = new ObservableCollection<ElementModel>();
            if (dto.ElementList != null)
            {
                dto.ElementList.ForEach(e => ElementList.Add(e.MapTo<ElementDto, ElementModel>()));
            }
            // Tags are replaced only when the dto has some; otherwise the existing TagList, if
            // any, is kept.
            if (dto.TagList != null && dto.TagList.Count > 0)
            {
                // Setting the property rather than the field hooks the change handler before the
                // tags are added, so each add refreshes Tag.
                this.TagList = new ObservableCollection<TagTitleAplyViewModel>();
                dto.TagList.ForEach(t => { this.TagList.Add(TagTitleAplyViewModel.MapToModel(t)); });
            }
        }

        /// <summary>
        /// A null model gives null.
        /// </summary>
        public static PersonDto MapToDto(PersonInfoModel model)
        {
            return model?.MapToDto();
        }

        public object GetData(bool ignoreOperationType)
        {
            // The operation type is reset on the dto only, not on the person. Example: a modified
            // person (3) saved with ignoreOperationType true gives data with 0, and the person
            // itself stays 3.
            var data = MapToDto();
            if (ignoreOperationType)
            {
                data.OperationType = 0;
            }
            return data;
        }

        /// <summary>
        /// Needed after MapToModel in particular, since the icon is written to its field there
        /// without any notification.
        /// </summary>
        public void UpdatePropertyChanged()
        {
            OnPropertyChanged("Tag");
            OnPropertyChanged("Name");
            OnPropertyChanged("Icon");
        }
        #endregion
    }
}
