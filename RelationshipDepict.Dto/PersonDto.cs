using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Person record sent as a data contract. It is listed as a known type on RelationshipDtoBase,
    /// so an instance placed in a list of the base type keeps its concrete type when serialized.
    /// Only members marked DataMember travel on the wire. IsFollow and FollowSort start at 0
    /// instead of null when the object is constructed here. A sender can still set them to null
    /// explicitly. Under DataContract rules the inherited OperationType, Id and TaskId are also
    /// serialized, in the base contract.
    /// </summary>
    [DataContract]
    ///<summary>PersonDto: </summary>
    public class PersonDto : RelationshipDtoBase
    {
        #region fields

        /// <summary>
        ///  人；人员；组织
        /// </summary>
        [DataMember]
        public string PersonType { get; set; }

        /// <summary>
        ///  性别
        /// </summary>
        [DataMember]
        public int Gender { get; set; }

        /// <summary>
        ///  姓名
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        ///  国籍
        /// </summary>
        [DataMember]
        public string Nationality { get; set; }

        /// <summary>
        ///  照片
        /// </summary>
        [DataMember]
        public string Photo { get; set; }

        /// <summary>
        ///  图标
        /// </summary>
        [DataMember]
        public string Icon { get; set; }

        /// <summary>
        ///  称号
        /// </summary>
        [DataMember]
        public string Nickname { get; set; }

        /// <summary>
        ///  身份证件
        /// </summary>
        [DataMember]
        public string IDCard { get; set; }

        /// <summary>
        ///  护照
        /// </summary>
        [DataMember]
        public string Passport { get; set; }

        /// <summary>
        ///  车牌
        /// </summary>
        [DataMember]
        public string CarNO { get; set; }

        /// <summary>
        ///  职业
        /// </summary>
        [DataMember]
        public string Position { get; set; }

        /// <summary>
        ///  地址
        /// </summary>
        [DataMember]
        public string Address { get; set; }

        /// <summary>
        ///  简介
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        ///  职务
        /// </summary>
        [DataMember]
        public string Duty { get; set; }

        /// <summary>
        ///  来源类型
        /// </summary>
        [DataMember]
        public int Source { get; set; }

        /// <summary>
        ///  目标状态
        /// </summary>
        [DataMember]
        public int State { get; set; }

        /// <summary>
        /// 显示图标
        /// </summary>
        [DataMember]
        public List<AttachDto> DisplayIconList { get; set; }

        /// <summary>
        /// 元素信息
        /// </summary>
        [DataMember]
        public List<ElementDto> ElementList { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [DataMember]
        public List<TagTitleAplyDto> TagList { get; set; }

        /// <summary>
        ///  顺序号
        /// </summary>
        [DataMember]
        public int Sort { get; set; }

        /// <summary>
        ///  是否关注 0 未关注 1已关注
        /// </summary>
        [DataMember]
        public int? IsFollow { get; set; } = 0;

        /// <summary>
        ///  关注排序 按年月日时分秒顺序排序
        /// </summary>
        [DataMember]
        public int? FollowSort { get; set; } = 0;

        /// <summary>
        /// 通话数
        /// </summary>
        [DataMember]
        public int CallsNumber { get; set; }

        /// <summary>
        /// 交易数
        /// </summary>
        [DataMember]
        public int TradesNumber { get; set; }

        /// <summary>
        /// 邮箱数量
        /// </summary>
        [DataMember]
        public int EmailsNumber { get; set; }

        /// <summary>
        /// 标签：选择的单个人实体包含的所有标签用xx，拼接类似标签xx,标签xxx,标签xxxxx格式赋值
        /// </summary>
        [DataMember]
        public string TagString { get; set; }

        /// <summary>
        /// 关系投影：选择的单个人实体包含的关系投影类似张三号码是138471xx拼接
        /// </summary>
        [DataMember]
        public string RelationshipContent { get; set; }

        /// <summary>
        /// 关注时间
        /// </summary>
        [DataMember]
        public DateTime? FollowTime { get; set; }

        /// <summary>
        ///  职业
        /// </summary>
        [DataMember]
        public string Occupation { get; set; }

        #region 扩展字段

        /// <summary>
        ///  扩展字段 1
        /// </summary>
        [DataMember]
        public string Extend1 { get; set; }

        /// <summary>
        ///  扩展字段 2
        /// </summary>
        [DataMember]
        public string Extend2 { get; set; }

        /// <summary>
        ///  扩展字段 3
        /// </summary>
        [DataMember]
        public string Extend3 { get; set; }

        /// <summary>
        ///  扩展字段 4
        /// </summary>
        [DataMember]
        public string Extend4 { get; set; }

        /// <summary>
        ///  扩展字段 5
        /// </summary>
        [DataMember]
        public string Extend5 { get; set; }


        #endregion


        /// <summary>
        /// 批次
        /// </summary>
        [DataMember]
        public string Pkey { get; set; }

        /// <summary>
        ///  是否卷入；1卷入；0未卷入；null未知
        /// </summary>
        [DataMember]
        public int? IsInvolved { get; set; }

        /// <summary>
        ///  创建时间；修改时间
        /// </summary>
        [DataMember]
        public DateTime Createtime { get; set; }

        /// <summary>
        ///  创建时间；修改时间
        /// </summary>
        [DataMember]
        public DateTime Modifytime { get; set; }
        #endregion
    }
}
