/*
 * Describes one published release of a diagram: the diagram and master it belongs to, who
 * published it and when, and whether it is the master version. Its parent diagram and parent
 * release Ids can point back to an earlier version. It also carries display data: master and
 * version names, a remark, a version count kept as a string, an unread count and an opened flag.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Only DataMember properties are serialized, and every property here carries one.
    /// </summary>
    [DataContract]
    public class ThinkingMapRelease
    {
        // 发布实例ID
        [DataMember]
        public string Id { get; set; }
        // 画布实例ID
        [DataMember]
        public string DiagramId { get; set; }
        // 画布模板Id
        [DataMember]
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 发布人手机号
        /// </summary>
        [DataMember]
        public string ReleasePhone { get; set; }
        /// <summary>
        /// 发布人ID
        /// </summary>
        [DataMember]
        public string ReleaseUserId { get; set; }
        /// <summary>
        /// 发布时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 是否Master版本
        /// </summary>
        [DataMember]
        public bool IsMaster { get; set; }
        // 备注
        [DataMember]
        public string Remark { get; set; }
        // 版本个数
        [DataMember]
        public string Versions { get; set; }
        // 未读数量
        [DataMember]
        public int Unread { get; set; }
        // 父画布Id
        [DataMember]
        public string ParentDiagramId { get; set; }
        // 父版本Id
        [DataMember]
        public string ParentReleaseId { get; set; }
        /// <summary>
        /// IsOpened defaults to false and Unread to zero, so an unset record reads as unopened with
        /// nothing unread.
        /// </summary>
        [DataMember]
        public bool IsOpened { get; set; }
        /// <summary>
        /// master版本名称
        /// </summary>
        [DataMember]
        public string MasterName { get; set; }
        /// <summary>
        /// 版本名称
        /// </summary>
        [DataMember]
        public string VersionName { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime Modifytime { get; set; }
        /// <summary>
        /// 人员Id
        /// </summary>
        [DataMember]
        public string UserId { get; set; }
    }
}
