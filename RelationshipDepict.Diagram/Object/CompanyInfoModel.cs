/*
 * Models an organization node that can sit inside a diagram container and be collapsed. It holds
 * names, state, contact details, tags, member persons and an organization chart. Properties marked
 * with ImportMappingField are the ones a custom import fills, in their Order, and Name is the only
 * required one. MapToDto turns the State text into 0 or 1 and gives each member person the duty
 * stored for its Id in DutyValues. MapToModel does the reverse: it rebuilds both lists and refills
 * DutyValues from the DTO. GetData wraps MapToDto and can clear OperationType and the organization
 * chart from the result.
 */
using RelationshipDepict.Diagram.DiagramObject.CustomImport;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 机构节点
    /// </summary>
    public class CompanyInfoModel : TargetObjectModel, IModelSerialize, ISynModel, IContainerChild, ICollapsible, IContentProperty
    {
        #region 属性定义
        /// <summary>
        /// 获取或设置标识.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Unlike the bank card, which keys on its account number, this node's sync key is just Id.
        /// </summary>
        public string SynID
        {
            get
            {
                return this.Id;
            }
        }
        public string TaskId { get; set; }

        private string _Name;
        /// <summary>
        /// 获取或设置名称.
        /// </summary>
        [ImportMappingField(MapType = PropertyMapType.Dynamic, Name = "名称", IsRequired = true, Order = 2)]
        public string Name
        {
            get { return this._Name; }
            set
            {
                this._Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public string ValidName { get { return this.Name; } }

        public string DisplayName
        {
            get
            {
                return this.Name;
            }
        }

        private string _EnglishName;
        public string EnglishName
        {
            get { return _EnglishName; }
            set
            {
                _EnglishName = value;
                OnPropertyChanged("EnglishName");
            }
        }

        /// <summary>
        /// Starts as "在业", which MapToDto stores as 0. Any other non-empty text is stored as 1 and
        /// comes back from MapToModel as "停业", so custom state text does not survive a round trip.
        /// </summary>
        private string _State = "在业";
        /// <summary>
        /// 状态
        /// </summary>
        public string State
        {
            get { return _State; }
            set
            {
                _State = value;
                OnPropertyChanged("State");
            }
        }

        private string _Contact;
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Contact
        {
            get { return _Contact; }
            set
            {
                _Contact = value;
                OnPropertyChanged("Contact");
            }
        }
        private string _Address;
        [ImportMappingField(MapType = PropertyMapType.MultiColumn, Name = "地址", IsRequired = false, Order = 4)]
        public string Address
        {
            get { return _Address; }
            set
            {
                _Address = value;
                OnPropertyChanged("Address");
            }
        }
        private string _Position;
        public string Position
        {
            get { return _Position; }
            set
            {
                _Position = value;
                OnPropertyChanged("Position");
            }
        }
        private string _Remark;
        [ImportMappingField(MapType = PropertyMapType.MultiColumn, Name = "描述", IsRequired = false, Order = 5)]
        public string Remark
        {
            get { return _Remark; }
            set
            {
                _Remark = value;
                OnPropertyChanged("Remark");
            }
        }
        /// <summary>
        /// Maps a person Id to duty text. MapToModel writes it, and MapToDto reads it to set each
        /// exported person's Duty.
        /// </summary>
        public Dictionary<string, string> DutyValues
        {
            get;
            set;
        } = new Dictionary<string, string>();
        private ObservableCollection<PersonInfoModel> _PersonList;
        /// <summary>
        /// 机构人员列表
        /// </summary>
        public ObservableCollection<PersonInfoModel> PersonList
        {
            get { return _PersonList; }
            // Unlike TagList, the new collection is not hooked, so adding or removing persons
            // raises no notification from this model.
            set
            {
                _PersonList = value;
                OnPropertyChanged("PersonList");
            }
        }

        private ObservableCollection<TagTitleAplyViewModel> _TagList;
        /// <summary>
        /// 标签
        /// </summary>
        public ObservableCollection<TagTitleAplyViewModel> TagList
        {
            get { return _TagList; }
            // Hooks the new collection so membership changes raise Tag. A replaced collection
            // stays hooked, but the sender check in List_CollectionChanged ignores its events.
            set
            {
                _TagList = value;
                if (_TagList != null)
                    _TagList.CollectionChanged += List_CollectionChanged;
                OnPropertyChanged("TagList");
            }
        }

        private string _Icon;
        [ImportMappingField(MapType = PropertyMapType.Fixed, Name = "图标", IsRequired = false, Order = 1)]
        public string Icon
        {
            get { return _Icon; }
            // Sets OperationType to 3 unless it is already 1. MapToModel writes _Icon directly so
            // that loading does not trigger this.
            set
            {
                _Icon = value;
                if (OperationType != 1) OperationType = 3;
                this.OnPropertyChanged(() => this.Icon);
            }
        }

        /// <summary>
        /// 组织架构数据
        /// </summary>
        public OrganizationChartDto OrganizationChart { get; set; }
        /// <summary>
        /// Returns the sorted, semicolon-joined Content of the tags, or an empty string when
        /// TagList is null. The setter ignores its value and only raises Tag, so assigning anything
        /// just refreshes bindings.
        /// </summary>
        public string Tag
        {
            get
            {
                if (TagList != null)
                {
                    var list = TagList.Select(T => T.Content).ToList();
                    list.Sort();
                    return string.Join(";", list);
                }
                return string.Empty;
            }
            set
            {
                this.OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// 父容器，如果元素没有被添加进容器，那么该值为空
        /// </summary>
        public IContainerShape ParentContainer { get; set; }

        /// <summary>
        /// 是否折叠
        /// </summary>
        public bool IsCollapsed { get; set; }

        private string _type;
        /// <summary>
        /// 机构类型
        /// </summary>
        [ImportMappingField(MapType = PropertyMapType.Fixed, Name = "机构类型", IsRequired = false, Order = 3)]
        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        #endregion

        #region 方法实现
        /// <summary>
        /// Replaces both lists with empty ones through their setters, so existing tags and persons
        /// are dropped and the new TagList is hooked.
        /// </summary>
        public void Initial()
        {
            this.TagList = new ObservableCollection<TagTitleAplyViewModel>();
            this.PersonList = new ObservableCollection<PersonInfoModel>();
        }
        void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.TagList.Equals(sender))
            {
                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// ParentContainer, IsCollapsed and DutyValues itself are not copied. A null, empty or "在业"
        /// State becomes 0; any other text becomes 1.
        /// </summary>
        public CompanyDto MapToDto()
        {
            var company = new CompanyDto()
            {
                Id = this.Id,
                TaskId = this.TaskId,
                Name = this.Name,
                State = string.IsNullOrEmpty(this.State) ? 0 : this.State == "在业" ? 0 : 1,
                Position = this.Position,
                Address = this.Address,
                Remark = this.Remark,
                Contact = this.Contact,
                EnglishName = EnglishName,
                OrganizationChart = OrganizationChart,
                OperationType = OperationType,
                IsFollow = IsFollow,
                FollowSort = FollowSort,
                Icon = Icon,
                Type = Type
            };

            // A null or empty list leaves the matching DTO list unassigned.
            if (this.TagList != null && this.TagList.Count > 0)
            {
                company.TagList = new List<TagTitleAplyDto>();
                for (var i = 0; i < this.TagList.Count; i++)
                {
                    company.TagList.Add(this.TagList[i].MapToDto());
                }
            }
            if (this.PersonList != null && this.PersonList.Count > 0)
            {
                company.PersonList = new List<PersonDto>();
                for (var i = 0; i < this.PersonList.Count; i++)
                {
                    var person = this.PersonList[i].MapToDto();
                    // A person whose Id has no entry keeps whatever Duty its own MapToDto
                    // produced, and a null person Id makes ContainsKey throw.
                    if (DutyValues.ContainsKey(person.Id))
                    {
                        person.Duty = DutyValues[person.Id];
                    }
                    company.PersonList.Add(person);
                }
            }
            return company;
        }
        /// <summary>
        /// Fills this instance in place and does nothing for a null DTO. A DTO State of 0 becomes
        /// "在业", and any other number becomes "停业".
        /// </summary>
        public void MapToModel(CompanyDto dto)
        {
            if (dto == null)
                return;
            this.Id = dto.Id;
            this.TaskId = dto.TaskId;
            this.Name = dto.Name;
            this.EnglishName = dto.EnglishName;
            this.Contact = dto.Contact;
            this.State = dto.State == 0 ? "在业" : "停业";
            this.Position = dto.Position;
            this.Address = dto.Address;
            this.Remark = dto.Remark;
            Type = dto.Type;
            OrganizationChart = dto.OrganizationChart;
            IsFollow = dto.IsFollow;
            FollowSort = dto.FollowSort;
            // Writes the field directly, bypassing the Icon setter, so loading neither changes
            // OperationType nor raises an Icon notification. OperationType itself is not read from
            // the DTO in this method.
            _Icon = dto.Icon;
            // The list is assigned through the setter before it is filled, so each Add raises a
            // Tag notification.
            this.TagList = new ObservableCollection<TagTitleAplyViewModel>();
            if (dto.TagList != null && dto.TagList.Count > 0)
            {
                dto.TagList.ForEach(t => { this.TagList.Add(TagTitleAplyViewModel.MapToModel(t)); });
            }
            // PersonList is always replaced, even when the DTO has no persons. TagList is
            // replaced the same way.
            this.PersonList = new ObservableCollection<PersonInfoModel>();
            if (dto.PersonList != null && dto.PersonList.Count > 0)
            {
                dto.PersonList.ForEach(p => {
                    // Duty is set from the DTO after the person's own MapToModel, then recorded in
                    // DutyValues so MapToDto can write it back.
                    PersonInfoModel personinfo = new PersonInfoModel();
                    personinfo.MapToModel(p);
                    personinfo.Duty = p.Duty;
                    this.PersonList.Add(personinfo);
                    // DutyValues is not cleared in this method. A later entry with the same Id
                    // overwrites the earlier one; a null person Id throws.
                    DutyValues[personinfo.Id] = personinfo.Duty;
                });
            }
        }
        /// <summary>
        /// In the ignore case, OperationType and OrganizationChart are cleared only on the returned
        /// DTO; the model keeps its own values.
        /// </summary>
        public object GetData(bool ignoreOperationType)
        {
            var data = MapToDto();
            if (ignoreOperationType)
            {
                data.OperationType = 0;
                data.OrganizationChart = null;
            }
            return data;
        }

        /// <summary>
        /// Raises Tag so bindings re-read the tag text, for example after a tag's Content changes
        /// without any collection change.
        /// </summary>
        public void UpdatePropertyChanged()
        {
            this.OnPropertyChanged("Tag");
        }
        #endregion
    }
}
