using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 手工拉线集合
    /// </summary>
    [DataContract]
    public class ManualRelationshipDto : RelationshipDtoBase
    {
        /// <summary>
        /// 线类型
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 目标对象1
        /// </summary>
        [DataMember]
        public string ObjecTOne { get; set; }

        /// <summary>
        /// 目标对象2
        /// </summary>
        [DataMember]
        public string ObjectTwo { get; set; }

        /// <summary>
        /// 拉线说明
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        public string Creator { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [DataMember]
        public string Modifier { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [DataMember]
        public int IsEnabled { get; set; }
    }
}
