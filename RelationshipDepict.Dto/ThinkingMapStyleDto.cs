using System;
using System.Runtime.Serialization;
using RelationshipDepict.Dto.Enum;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 样式对象
    /// </summary>
    [DataContract]
    public class ThinkingMapStyleDto
    {

        /// <summary>
        /// 自定义风格ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 风格名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 风格类型，0为全局整体风格，1为格式刷风格
        /// </summary>
        [DataMember]
        public byte StyleType { get; set; }
        /// <summary>
        /// 风格内容
        /// </summary>
        [DataMember]
        public string StyleContent { get; set; }
        /// <summary>
        /// 是否为系统预装风格
        /// </summary>
        [DataMember]
        public bool IsSystemPreinstall { get; set; }
        /// <summary>
        /// 最近启用时间，true样式取此时间最大的一条，当全部为1900/1/1时取所有false样式中UseCount使用此数最大的一条，都相同则任意取
        /// </summary>
        [DataMember]
        public DateTime ApplyTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        [DataMember]
        public int Sort { get; set; }
        /// <summary>
        /// 是否隐藏系统风格
        /// </summary>
        [DataMember]
        public bool IsHide { get; set; }

        /// <summary>
        /// 系统风格缩略图
        /// </summary>
        [DataMember]
        public byte[] Ico { get; set; }
    }
}
