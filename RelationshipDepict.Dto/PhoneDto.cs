using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Phone number entity and known type of RelationshipDtoBase. TagList and PhoneOwnerList are
    /// not created here and arrive as null when the sender omits them. Attribution lacks
    /// DataMember, so the data contract serializer drops it and a received instance always has it
    /// null. IsFollow and FollowSort start at 0 when constructed locally.
    /// </summary>
    [DataContract]
    ///<summary>PhoneDto: </summary>
    public class PhoneDto : RelationshipDtoBase
    {
        #region fields

        /// <summary>
        ///  电话号码
        /// </summary>
        [DataMember]
        public string PhoneNo { get; set; }

        /// <summary>
        ///  归属地
        /// </summary>
        [DataMember]
        public string OwnershipPlace { get; set; }

        /// <summary>
        ///  号码类型
        /// </summary>
        [DataMember]
        public string PhoneType { get; set; }

        /// <summary>
        ///  所属人
        /// </summary>
        [DataMember]
        public string PersonID { get; set; }
        /// <summary>
        /// 图标
        /// </summary>
        [DataMember]
        public string Icon { get; set; }

        /// <summary>
        /// 使用人
        /// </summary>
        [DataMember]
        public string PhoneUser { get; set; }

        /// <summary>
        /// 公司id
        /// </summary>
        [DataMember]
        public string CompanyID { get; set; }

        /// <summary>
        ///  是否手动创建；1自动，0手动
        /// </summary>
        [DataMember]
        public Int32 IsManual { get; set; }

        /// <summary>
        /// 1：可疑号码
        /// </summary>
        [DataMember]
        public Int32 IsSuspect { get; set; }

        /// <summary>
        /// 备注 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 标签集合
        /// </summary>
        [DataMember]
        public List<TagTitleAplyDto> TagList { get; set; }

        /// <summary>
        /// 持有人集合
        /// </summary>
        [DataMember]
        public List<PhoneOwnerDto> PhoneOwnerList { get; set; }

        /// <summary>
        /// 通话数
        /// </summary>
        [DataMember]
        public int CallsNumber { get; set; }

        /// <summary>
        /// 0 未关注 1已关注
        /// </summary>
        [DataMember]
        public int? IsFollow { get; set; } = 0;
        /// <summary>
        /// 关注排序 按年月日时分秒顺序排序
        /// </summary>
        [DataMember]
        public int? FollowSort { get; set; } = 0;

        /// <summary>
        /// 标签
        /// </summary>
        [DataMember]
        public string TagString { get; set; }

        /// <summary>
        /// 持有人字符串
        /// </summary>
        [DataMember]
        public string PhoneOwnerString { get; set; }

        /// <summary>
        /// 关注时间
        /// </summary>
        [DataMember]
        public DateTime? FollowTime { get; set; }
        /// <summary>
        /// HM类型
        /// </summary>
        [DataMember]
        public string HMType { get; set; }

        /// <summary>
        /// SF类型
        /// </summary>
        [DataMember]
        public string SF { get; set; }

        /// <summary>
        /// CS类型
        /// </summary>
        [DataMember]
        public string CS { get; set; }
        /// <summary>
        /// 首次通话时间
        /// </summary>
        [DataMember]
        public DateTime? FirstCallDate { get; set; }

        /// <summary>
        /// 最近通话时间
        /// </summary>
        [DataMember]
        public DateTime? LastCallDate { get; set; }

        /// <summary>
        /// 通话时长
        /// </summary>
        [DataMember]
        public int TalkTime { get; set; }
        /// <summary>
        /// 号码归属地(格式精确到市/县)
        /// </summary>
        public string Attribution { get; set; }
        #endregion
    }
}
