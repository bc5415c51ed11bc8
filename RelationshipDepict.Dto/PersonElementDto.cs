using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Links a person to one element value, such as a document number, through PersonId and
    /// ElementTypeId. CreateTime and ModifyTime are non-nullable DateTime, so an unset value is
    /// sent as DateTime.MinValue, not null. IsArchives and IsEnabled are plain ints with no range
    /// check here. 0 and 1 are only the documented meanings.
    /// </summary>
    [DataContract]
    ///<summary>PersonElementDto: </summary>
    public class PersonElementDto : RelationshipDtoBase
    {
        #region fields

        /// <summary>
        /// 人员ID，人员ID
        /// </summary>
        [DataMember]
        public String PersonId { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember]
        public String ElementType { get; set; }

        /// <summary> 
        /// 是否入档（0 否，1入档）
        /// </summary>
        [DataMember]
        public int IsArchives { get; set; }

        /// <summary>
        /// 元素类型ID，元素类型ID
        /// </summary>
        [DataMember]
        public String ElementTypeId { get; set; }

        /// <summary>
        /// ElementID，ElementID
        /// </summary>
        [DataMember]
        public String ElementId { get; set; }

        /// <summary>
        /// 证件号码
        /// </summary>
        [DataMember]
        public String ElementValue { get; set; }

        /// <summary>
        /// 创建时间 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 创建人 创建人
        /// </summary>
        [DataMember]
        public String Creator { get; set; }

        /// <summary>
        /// 修改时间 修改时间
        /// </summary>
        [DataMember]
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// 修改人 修改人
        /// </summary>
        [DataMember]
        public String Modifier { get; set; }

        /// <summary>
        /// 是否可用，是否可用
        /// </summary>
        [DataMember]
        public int IsEnabled { get; set; }

    #endregion
    }
}
