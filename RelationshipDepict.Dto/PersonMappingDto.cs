using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Relationship between two people, given as PersonOne and PersonTwo, plus a numeric Type with
    /// a display TypeName. Quantity is documented as defaulting to 1, but nothing here sets it. A
    /// freshly constructed instance holds 0 until the sender assigns it.
    /// </summary>
    [DataContract]
    ///<summary>PersonMappingDto: </summary>
    public class PersonMappingDto : RelationshipDtoBase
    {
        #region fields

        /// <summary>
        ///  人员字段1
        /// </summary>
        [DataMember]
        public string PersonOne { get; set; }

        /// <summary>
        ///  人员字段2
        /// </summary>
        [DataMember]
        public string PersonTwo { get; set; }

        /// <summary>
        ///  关系类型
        /// </summary>
        [DataMember]
        public int Type { get; set; }
        /// <summary>
        ///  关系类型名称
        /// </summary>
        [DataMember]
        public string TypeName { get; set; }

        /// <summary>
        ///  数量；默认为 1
        /// </summary>
        [DataMember]
        public int Quantity { get; set; }

        /// <summary>
        ///  备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        #endregion
    }
}
