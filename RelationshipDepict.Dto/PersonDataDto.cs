using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Person row, carried under ProtoInclude 400. Tag 2 is skipped, and its number must not be
    /// taken by a new member. Gender is an int, so 0 means unset, since only 1 and 2 are
    /// meaningful. Source uses 1 for import, 2 for manual and 4 for cloud; tag 3 is not listed.
    /// State is 0 or 1, and IsFollow is an int, not a bool. DisplayIconList is a nested list of
    /// AttachDto, so AttachDto must be serializable under both contracts for this type to
    /// round-trip. An empty list may arrive as null after protobuf deserialization.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "PersonDataDto")]
    public class PersonDataDto : ImportBase
    {
        /// <summary>
        /// 来源类型(人员类型,1、嫌疑人,2、受害人)
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string PersonType { get; set; }

        /// <summary>
        /// 性别（1、男，2、女）
        /// </summary>
        [DataMember, ProtoMember(3)]
        public int Gender { get; set; }

        /// <summary>
        /// 人员姓名
        /// </summary>
        [DataMember, ProtoMember(4)]
        public string Name { get; set; }

        /// <summary>
        /// 国籍
        /// </summary>
        [DataMember, ProtoMember(5)]
        public string Nationality { get; set; }

        /// <summary>
        /// 绰号
        /// </summary>
        [DataMember, ProtoMember(6)]
        public string Nickname { get; set; }

        /// <summary>
        /// 身份证件号
        /// </summary>
        [DataMember, ProtoMember(7)]
        public string IDCard { get; set; }

        /// <summary>
        /// 护照号
        /// </summary>
        [DataMember, ProtoMember(8)]
        public string Passport { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        [DataMember, ProtoMember(9)]
        public string CarNO { get; set; }

        /// <summary>
        /// 籍贯
        /// </summary>
        [DataMember, ProtoMember(10)]
        public string Position { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember, ProtoMember(11)]
        public string Address { get; set; }

      

        /// <summary>
        /// 备注描述
        /// </summary>
        [DataMember, ProtoMember(12)]
        public string Remark { get; set; }

        /// <summary>
        /// 职务（目标部分使用）
        /// </summary>
        [DataMember, ProtoMember(13)]
        public string Duty { get; set; }

        /// <summary>
        /// 目标对象来源（1、导入，2、手动增加,4.云端）
        /// </summary>
        [DataMember, ProtoMember(14)]
        public int Source { get; set; }

        /// <summary>
        /// 状态 0 待分析 1 已分析 ，根据实时软件的记录判断，已分析即已出现图谱图中
        /// </summary>
        [DataMember, ProtoMember(15)]
        public int State { get; set; }

        

        /// <summary>
        /// 扩展字段一
        /// </summary>
        [DataMember, ProtoMember(16)]
        public string Extend1 { get; set; }

        /// <summary>
        /// 扩展字段二
        /// </summary>
        [DataMember, ProtoMember(17)]
        public string Extend2 { get; set; }

        /// <summary>
        /// 扩展字段三
        /// </summary>
        [DataMember, ProtoMember(18)]
        public string Extend3 { get; set; }

        /// <summary>
        /// 扩展字段四
        /// </summary>
        [DataMember, ProtoMember(19)]
        public string Extend4 { get; set; }

        /// <summary>
        /// 扩展字段五
        /// </summary>
        [DataMember, ProtoMember(20)]
        public string Extend5 { get; set; }


        /// <summary>
        /// 是否关注
        /// </summary>
        [DataMember, ProtoMember(21)]
        public int IsFollow { get; set; }

        /// <summary>
        /// 关注时间
        /// </summary>
        [DataMember, ProtoMember(22)]
        public DateTime? FollowTime { get; set; }

        /// <summary>
        /// 展示的头像
        /// </summary>
        [DataMember, ProtoMember(23)]
        public List<AttachDto> DisplayIconList { get; set; }
    }
}
