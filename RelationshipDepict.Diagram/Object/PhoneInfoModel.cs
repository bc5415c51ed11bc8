/*
 * Represents a phone number node in the diagram, raising change notifications for bound properties
 * and converting to and from PhoneDto. Its synchronisation identity is derived from the number, so
 * two nodes with the same number share a SynID. MapToModel fills the model from a DTO and writes
 * the icon field directly. MapToDto and GetData build a fresh DTO that includes the mapped tags.
 * Edits to TagList are forwarded as notifications for the computed Tag string, which joins the
 * sorted tag contents.
 */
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
    /// 电话号码节点，同步标识来自号码
    /// </summary>
    public class PhoneInfoModel : TargetObjectModel, ISynModel, IModelSerialize
    {
        public string Id { get; set; }

        /// <summary>
        /// 号码相同的两个节点同步标识相同
        /// </summary>
        public string SynID
        {
            // Concatenates the constant prefix with PhoneNO. For a null PhoneNO the result is just
            // the prefix, since string concatenation treats null as empty.
            get { return Constant.PHONE_ELEMENT_ETypeID + this.PhoneNO; }
        }

        public string TaskId { get; set; }

        private string _PhoneNO;
        /// <summary>
        /// 号码
        /// </summary>
        public string PhoneNO
        {
            get { return _PhoneNO; }
            // Also raises DisplayName, because DisplayName has no storage of its own and only
            // reads PhoneNO.
            set { _PhoneNO = value; OnPropertyChanged("PhoneNO"); OnPropertyChanged("DisplayName"); }
        }

        public string DisplayName
        {
            get { return PhoneNO; }
        }

        public string ValidName { get { return this.PhoneNO; } }

        /// <summary>
        /// 归属地
        /// </summary>
        public string OwnerShipPlace { get; set; }

        public string PhoneType { get; set; }

        public string PersonID { get; set; }

        private string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                // Any icon set through this property moves OperationType to 3 unless it is already
                // 1, even when the new value equals the old one.
                if (this.OperationType != 1) this.OperationType = 3;
                this.OnPropertyChanged(() => this.Icon);
            }
        }

        /// <summary>
        /// 使用人
        /// </summary>
        public string PhoneUser { get; set; }

        public string CompanyID { get; set; }

        public int IsManual { get; set; }

        public int IsSuspect { get; set; }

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
        /// 机主
        /// </summary>
        public List<PhoneOwnerDto> PhoneOwnerList { get; set; }

        /// <summary>
        /// 可能使用人（机主名称，分号连接）
        /// </summary>
        public string MaybeOwner
        {
            // Returns PhoneOwnerString as stored. Nothing here builds it from PhoneOwnerList, and
            // no change notification is raised for either.
            get { return PhoneOwnerString; }
        }

        public string PhoneOwnerString { get; set; }

        public int CallsNumber { get; set; }

        public string TagString { get; set; }

        /// <summary>
        /// 号码类型
        /// </summary>
        public string HMType { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string SF { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string CS { get; set; }

        public DateTime? FirstCallDate { get; set; }

        public DateTime? LastCallDate { get; set; }

        /// <summary>
        /// 通话时长
        /// </summary>
        public int TalkTime { get; set; }

        public string Attribution { get; set; }

        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        private ObservableCollection<TagTitleAplyViewModel> _TagList;
        public ObservableCollection<TagTitleAplyViewModel> TagList
        {
            get { return _TagList; }
            set
            {
                _TagList = value;
                // Subscribes the new collection so that edits to it refresh Tag. Assigning null
                // leaves nothing subscribed.
                if (_TagList != null)
                    _TagList.CollectionChanged += List_CollectionChanged;
                this.OnPropertyChanged("TagList");
            }
        }

        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the collection currently held in TagList triggers the Tag notification, so
            // events from a collection that was assigned earlier and later replaced are ignored.
            if (TagList.Equals(sender))
            {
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
                    // Example: tags with contents "b" and "a" give "a;b". Sort uses the default
                    // string comparison, and an empty TagList yields an empty string.
                    var list = TagList.Select(T => T.Content).ToList();
                    list.Sort();
                    return string.Join(";", list);
                }
                return string.Empty;
            }
        }

        #region dto-model转换
        public PhoneDto MapToDto()
        {
            // OperationType, IsFollow, FollowSort and FollowTime come from the base class.
            // PhoneOwnerList is copied by reference, so the DTO and the model share one list
            // instance.
            var dto = new PhoneDto()
            {
                Id = Id,
                TaskId = TaskId,
                OperationType = OperationType,
                PhoneNo = PhoneNO,
                OwnershipPlace = OwnerShipPlace,
                PhoneType = PhoneType,
                PersonID = PersonID,
                Icon = Icon,
                PhoneUser = PhoneUser,
                CompanyID = CompanyID,
                IsManual = IsManual,
                IsSuspect = IsSuspect,
                Remark = Remark,
                PhoneOwnerList = PhoneOwnerList,
                CallsNumber = CallsNumber,
                IsFollow = IsFollow,
                FollowSort = FollowSort,
                FollowTime = FollowTime,
                TagString = TagString,
                PhoneOwnerString = PhoneOwnerString,
                HMType = HMType,
                SF = SF,
                CS = CS,
                FirstCallDate = FirstCallDate,
                LastCallDate = LastCallDate,
                TalkTime = TalkTime,
                Attribution = Attribution,
            };
            // When the model has no tags, dto.TagList keeps whatever PhoneDto initialises it to.
            // Otherwise each tag is converted with TagTitleAplyViewModel.MapToDto.
            if (TagList != null && TagList.Count > 0)
            {
                dto.TagList = TagList.Select(t => t.MapToDto()).ToList();
            }
            return dto;
        }

        public void MapToModel(PhoneDto dto)
        {
            // A null DTO leaves the model unchanged.
            if (dto == null)
                return;
            Id = dto.Id;
            TaskId = dto.TaskId;
            OperationType = dto.OperationType;
            // Goes through the property, so the PhoneNO and DisplayName notifications fire.
            PhoneNO = dto.PhoneNo;
            OwnerShipPlace = dto.OwnershipPlace;
            PhoneType = dto.PhoneType;
            PersonID = dto.PersonID;
            // 直接写字段，不改 OperationType
            _Icon = dto.Icon;
            PhoneUser = dto.PhoneUser;
            CompanyID = dto.CompanyID;
            IsManual = dto.IsManual;
            IsSuspect = dto.IsSuspect;
            Remark = dto.Remark;
            PhoneOwnerList = dto.PhoneOwnerList;
            CallsNumber = dto.CallsNumber;
            IsFollow = dto.IsFollow;
            FollowSort = dto.FollowSort;
            FollowTime = dto.FollowTime;
            TagString = dto.TagString;
            PhoneOwnerString = dto.PhoneOwnerString;
            HMType = dto.HMType;
            SF = dto.SF;
            CS = dto.CS;
            FirstCallDate = dto.FirstCallDate;
            LastCallDate = dto.LastCallDate;
            TalkTime = dto.TalkTime;
            Attribution = dto.Attribution;
            // Tags are replaced only when the DTO carries at least one; otherwise the existing
            // TagList is kept. The new collection is assigned before it is filled, so the setter's
            // subscription makes each Add raise a Tag notification.
            if (dto.TagList != null && dto.TagList.Count > 0)
            {
                this.TagList = new ObservableCollection<TagTitleAplyViewModel>();
                dto.TagList.ForEach(t => { this.TagList.Add(TagTitleAplyViewModel.MapToModel(t)); });
            }
        }

        public static PhoneDto MapToDto(PhoneInfoModel model)
        {
            // Returns null for a null model instead of throwing.
            return model?.MapToDto();
        }

        public object GetData(bool ignoreOperationType)
        {
            // Each call builds a new DTO. Clearing OperationType to 0 affects only that DTO, not
            // the model's own value.
            var data = MapToDto();
            if (ignoreOperationType)
            {
                data.OperationType = 0;
            }
            return data;
        }

        public void UpdatePropertyChanged()
        {
            // Raises notifications for Tag and Remark without changing any value, for callers that
            // need bindings to re-read them.
            OnPropertyChanged("Tag");
            OnPropertyChanged("Remark");
        }
        #endregion
    }
}
