using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 架构图
    /// </summary>
    [DataContract]
    public class OrganizationChartDto
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 任务id
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }

        /// <summary>
        /// 绘画数据
        /// </summary>
        [DataMember]
        public string DiagramData { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [DataMember]
        public string Sort { get; set; }

        /// <summary>
        /// 创建人Id
        /// </summary>
        [DataMember]
        public string CreatorId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 最后修改人Id
        /// </summary>
        [DataMember]
        public string ModifyerId { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [DataMember]
        public DateTime? ModifyTime { get; set; }
    }
}
