/*
 * Bindable model of one phone number in the phone analysis. MapToModel fills it from a PhoneDto or
 * a PhoneStaticDto, usually through the static BindToModel, and MapToDto turns it back into a
 * PhoneDto. Several display strings, such as SynID, MaybeOwner and the duration texts, are
 * computed on each read rather than stored. When loading, owner entries are merged per data
 * source, and MaybeOwner later joins those merged entries. TaskId is not declared here and comes
 * from the base class.
 */
using Miverio.IA.Client.Controls;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis
{
    ///<summary>
    /// 电话分析属性Dto
    /// 用于存储并维护时使用
    ///</summary>
    public class PhonePortraitInfoModel : TagModelBase
    {
        #region 属性
        public string Id { get; set; }

        /// <summary>
        /// Built on every read as the constant prefix followed by PhoneNO; with PhoneNO null the
        /// result is the prefix alone.
        /// </summary>
        public string SynID
        {
            get
            {
                return Constant.PHONE_ELEMENT_ETypeID + PhoneNO;
            }
        }

       

        public string PersonID { get; set; }

        public string CompanyID { get; set; }

        public string PhoneNO { get; set; }

        public string OwnerShipPlace { get; set; }

        /// <summary>
        /// 展示名称
        /// </summary>
        public string DisplayName
        {
            // DisplayName and ValidName both return PhoneNO unchanged.
            get
            {
                return PhoneNO;
            }
        }
        /// <summary>
        /// 默认展示名
        /// </summary>
        public string ValidName
        {
            get
            {
                return PhoneNO;
            }
        }

        public DateTime? FirstCallDate { get; set; }


        public DateTime? LastCallDate { get; set; }


        /// <summary>
        /// 可能拥有者
        /// </summary>
        public string MaybeOwner
        {
            // Joins the Name of each PhoneOwnerList entry with a plain semicolon, in list order,
            // and gives an empty string when the list is null or empty. After MapToModel each
            // entry already holds one source's names joined by a full-width semicolon, so entries
            // A；B and C read as A；B;C. Replacing PhoneOwnerList raises no notification for this
            // property.
            get
            {
                List<string> personList = new List<string>();
                if (PhoneOwnerList != null && PhoneOwnerList.Count >0)
                {
                    PhoneOwnerList.ToList().ForEach((p) => {
                        
                        personList.Add(p.Name);
                      
                    }    ); 
                }
                return string.Join(";", personList);
            }
        }

        /// <summary>
        /// 拥有者名称
        /// </summary>
        private string _PhoneUser;

        /// <summary>
        /// Setting PhoneUser raises its notification, and both MapToModel overloads assign it
        /// through this setter, so bindings refresh on load.
        /// </summary>
        public string PhoneUser
        {
            get { return _PhoneUser; }
            set
            {
                _PhoneUser = value;
                OnPropertyChanged("PhoneUser");
            }
        }
        /// <summary>
        /// 图标
        /// </summary>
        private string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                // Icon raises its notification through the expression overload; the other setters
                // pass the name as a string, which has to match the property name.
                OnPropertyChanged(() => Icon);
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _Remark;
       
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
        /// 可能拥有者集合
        /// </summary>
        private ObservableCollection<PhoneOwnerDto> _PhoneOwnerList;
       

        public ObservableCollection<PhoneOwnerDto> PhoneOwnerList
        {
            get { return _PhoneOwnerList; }
            set
            {
                _PhoneOwnerList = value;
                OnPropertyChanged("PhoneOwnerList");
            }
        }

        /// <summary>
        /// Neither mapper here fills this list.
        /// </summary>
        private ObservableCollection<PhonePortraitOwnerModel> _PhoneOwnerModelList;

        public ObservableCollection<PhonePortraitOwnerModel> PhoneOwnerModelList
        {
            get { return _PhoneOwnerModelList; }
            set
            {
                _PhoneOwnerModelList = value;
                OnPropertyChanged("PhoneOwnerModelList");
            }
        }

        /// <summary>
        /// 标签
        /// </summary>
        public string Tag
        {
            get
            {
                return String.Empty;
            }
            set
            {
                OnPropertyChanged("Tag");
            }
        }


        public int CallsNumber { get; set; }
        /// <summary>
        /// CallsTime is set by neither MapToModel overload, so CallsTimeString shows 0分0秒 until
        /// something else assigns it.
        /// </summary>
        public int CallsTime { get; set; }


        public string TagString { get; set; }

        public string PhoneOwnerString { get; set; }

        /// <summary>
        /// Starts as true, so the related features are on until turned off.
        /// </summary>
        private bool _IsEnabled = true;

        /// <summary>
        /// 是否开启相关功能
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// 是否选中(用于一度扩散)
        /// </summary>
        private bool _IsChecked;

       
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 新增人员对象
        /// </summary>
        public UserPersonModel AddPerson { get; set; }

        /// <summary>
        /// 机主类型
        /// </summary>
        public string HMType { get; set; }

        /// <summary>
        /// 虚拟运营商
        /// </summary>
        private string _SF;
        public string SF {
            get { return _SF; }
            set
            {
                _SF = value;
                OnPropertyChanged("SF");
            }
        }
        /// <summary>
        /// 副号标识
        /// </summary>
        private string _CS;
        public string CS { get {
                return _CS; }
            set { _CS = value;
                OnPropertyChanged("CS");
            }
        }
        /// <summary>
        /// 归属地
        /// </summary>
        public string Attribution { get; set; }

        /// <summary>
        /// 总通话时长
        /// </summary>
        public int TalkTime { get; set; }

        public string TalkTimeString
        {
            get
            {
                string day = "";
                int second = TalkTime;
                // m and s are recomputed below from the remainder after whole hours, so these
                // first values don't reach the result. For TalkTime 3725, h is 1 and the remainder
                // 125 gives 2 minutes and 5 seconds, so the text is 1时2分5秒. Below an hour the hour
                // part is left out, so 59 gives 0分59秒.
                int s = (TalkTime % 60);
                 
                int m = (TalkTime / 60);
                int h = TalkTime / 3600;
                if (h>0) {
                    day = h.ToString() + "时" ;
                    second = TalkTime % 3600;
                }
                m = second / 60;
                s = (second % 60);
                day = day + m.ToString() + "分" ;
                day = day + s.ToString()  + "秒";

                return day;
            }
        }

        public string CallsTimeString
        {
            get
            {
                // Minutes are not rolled into hours here, so 3725 seconds reads 62分5秒.
                int s = (CallsTime % 60);
                int m = (CallsTime / 60);
                m = (CallsTime / 60);
                return m.ToString() + "分" + s.ToString() + "秒";
            }
        }



        /// <summary>
        /// Newtonsoft.Json skips this command when serialising or deserialising the model.
        /// </summary>
        [JsonIgnore]
        public DelegateCommand PhoneRivalAnalysisCommand { get; set; }

        #endregion

        #region 功能函数

        /// <summary>
        /// 电话画像Model转换为PhoneDto
        /// </summary>
        /// <param name="model1"></param>
        /// <returns></returns>
        public static PhoneDto MapToDto(PhonePortraitInfoModel model1)
        {
             
            var model=model1;
            // A null model gives null. PhoneOwnerList is copied into a new List of the same
            // entries, so the dto gets the merged per-source entries built by MapToModel rather
            // than the original ones. TagString, PhoneOwnerString, Attribution and the call
            // statistics are not copied back.
            if (model == null)
            {
                return null;
            }
            return new PhoneDto
            {
                Id = model.Id,
                TaskId = model.TaskId,
                CompanyID = model.CompanyID,
                PersonID = model.PersonID,
                PhoneNo = model.PhoneNO,
                Remark = model.Remark,
                PhoneUser = model.PhoneUser,
                PhoneOwnerList = model.PhoneOwnerList?.ToList(),
              
                OwnershipPlace = model.OwnerShipPlace,
                HMType = model.HMType,
                SF = model.SF,
                CS = model.CS,
                Icon = model.Icon
            };
        }
        /// <summary>
        /// PhoneDto转换为VModel
        /// </summary>
        public void MapToModel(PhoneDto dto)
        {
            // A null dto leaves every property as it was.
            if (dto == null)
            {
                return;
            }
            this.Id = dto.Id;
            this.TaskId = dto.TaskId;
            this.CompanyID = dto.CompanyID;
            this.PersonID = dto.PersonID;
            this.PhoneNO = dto.PhoneNo;
            this.Remark = dto.Remark;
            this.OwnerShipPlace = dto.OwnershipPlace;
            this.PhoneUser = dto.PhoneUser;
            this.TagString = dto.TagString;
            PhoneOwnerString = dto.PhoneOwnerString;
            this.HMType = dto.HMType;
            this.SF = dto.SF;
            this.CS = dto.CS;
            this.Icon = dto.Icon;
            this.Attribution = dto.Attribution;
          
            // The owner list is only replaced when the dto has entries; a null or empty list keeps
            // whatever list the model already holds.
            if (dto.PhoneOwnerList != null && dto.PhoneOwnerList.Count > 0)
            {
                this.PhoneOwnerList = new ObservableCollection<PhoneOwnerDto>();
                // Grouping by an anonymous type compares Source values, and groups come out in
                // order of first appearance. Owners A and C from source X and B from source Y
                // become two entries: A and C joined, then B.
                foreach (var a in dto.PhoneOwnerList.GroupBy(g => new { g.Source }))
                {
                    // AsParallel may change the order of names within a group. A source that
                    // already contains "数据来源" is kept as it is, and any other is wrapped as
                    // "(数据来源：...)". A null Source is wrapped as an empty one.
                    this.PhoneOwnerList.Add(new PhoneOwnerDto() { Name = String.Join("；", a.AsParallel().Select(o => o.Name).ToList()), Source = (a.FirstOrDefault().Source ?? "").IndexOf("数据来源") > -1 ? a.FirstOrDefault().Source : "(数据来源：" + a.FirstOrDefault().Source + ")" });
                }

            }
 
        }

        /// <summary>
        /// Sets the same fields as the PhoneDto overload, plus CallsNumber, FirstCallDate,
        /// LastCallDate and TalkTime, and merges owners the same way.
        /// </summary>
        public void MapToModel(PhoneStaticDto dto)
        {
            if (dto == null)
            {
                return;
            }
            this.Id = dto.Id;
            this.TaskId = dto.TaskId;
            this.CompanyID = dto.CompanyID;
            this.PersonID = dto.PersonID;
            this.PhoneNO = dto.PhoneNo;
            this.Remark = dto.Remark;
            this.OwnerShipPlace = dto.OwnershipPlace;
            this.PhoneUser = dto.PhoneUser;
            this.CallsNumber = dto.CallsNumber;
            this.TagString = dto.TagString;
            PhoneOwnerString = dto.PhoneOwnerString;
            this.HMType = dto.HMType;
            this.SF = dto.SF;
            this.CS = dto.CS;
            this.Icon = dto.Icon;
            this.FirstCallDate = dto.FirstCallDate;
            this.LastCallDate = dto.LastCallDate;
            this.TalkTime = dto.TalkTime;
            this.Attribution = dto.Attribution;
            if (dto.PhoneOwnerList != null && dto.PhoneOwnerList.Count > 0)
            {
                // As in the other overload, the merged entries go into a new collection instead of
                // being added to the previous one.
                this.PhoneOwnerList = new ObservableCollection<PhoneOwnerDto>();
                foreach (var a in dto.PhoneOwnerList.GroupBy(g => new { g.Source }))
                {
                    this.PhoneOwnerList.Add(new PhoneOwnerDto() { Name = String.Join("；", a.AsParallel().Select(o => o.Name).ToList()), Source = (a.FirstOrDefault().Source ?? "").IndexOf("数据来源") > -1 ? a.FirstOrDefault().Source : "(数据来源：" + a.FirstOrDefault().Source + ")" });
                }

            }

        }

        /// <summary>
        /// Raises notifications for Tag and PhoneUser so bound controls read both again without
        /// either being assigned.
        /// </summary>
        public void UpdatePropertyChanged() {
            OnPropertyChanged("Tag");
            OnPropertyChanged("PhoneUser");
        }

        /// <summary>
        /// 基础资料转为VModel
        /// </summary>
        public static PhonePortraitInfoModel BindToModel(PhoneStaticDto dto)
        {
            // Unlike MapToDto, a null dto still yields a new model with default values, since
            // MapToModel returns without changes.
            var model = new PhonePortraitInfoModel();
            model.MapToModel(dto);
            return model;
        }
        /// <summary>
        /// 基础资料转为VModel
        /// </summary>
        public static PhonePortraitInfoModel BindToModel(PhoneDto dto)
        {
            // Works like the PhoneStaticDto overload but goes through the PhoneDto mapping, so no
            // call statistics are set.
            var model = new PhonePortraitInfoModel();
            model.MapToModel(dto);
            return model;
        }

        #endregion
    }
}
