using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 词典类别传输对象
    /// </summary>
    [DataContract]
    public class DictionaryTypeDto
    {

        /// <summary>
        /// 词典类别编码
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 父词典类别
        /// </summary>
        [DataMember]
        public string ParentID { get; set; }

        /// <summary>
        /// 词典类别名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 其它系统是否显示（默认为true）
        /// </summary>
        [DataMember]
        public bool? CanShow { get; set; }

        /// <summary>
        /// 词典类别是否可新增子类型（默认为true）
        /// </summary>
        [DataMember]
        public bool? CanChildrenType { get; set; }

        /// <summary>
        /// 词典类别是否可新增子词典（默认为true）
        /// </summary>
        [DataMember]
        public bool? CanChildren { get; set; }

        /// <summary>
        /// 是否显示标识
        /// </summary>
        [DataMember]
        public bool? IsUse { get; set; }

        /// <summary>
        /// 是否启用标识
        /// </summary>
        [DataMember]
        public bool? IsEnabled { get; set; }

        /// <summary>
        /// 类型深度
        /// </summary>
        [DataMember]
        public int Deep { get; set; }

        /// <summary>
        /// 树路径
        /// </summary>
        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime? CreateTime { get; set; }
    }
}
