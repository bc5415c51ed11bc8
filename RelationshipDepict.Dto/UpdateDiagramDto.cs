using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Diagram save request. UpdateObject is typed as the base class, so only subtypes named in
    /// RelationshipDtoBase's KnownType list can be deserialized. Any other subtype fails when
    /// serialized. The Thumbnail size limit in its comment is not enforced here.
    /// </summary>
    [DataContract]
    public class UpdateDiagramDto
    {
        /// <summary>
        ///  任务Id
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }
        /// <summary>
        /// 图谱Id
        /// </summary>
        [DataMember]
        public string DiagramId { get; set; }
        /// <summary>
        /// 图谱数据（json格式字符串）
        /// </summary>
        [DataMember]
        public string DiagramData { get; set; }
        /// <summary>
        /// 图谱缩略图（切记不要超过200KB）
        /// </summary>
        [DataMember]
        public byte[] Thumbnail { get; set; }

        /// <summary>
        /// 图谱需要新增、修改、删除的目标集合
        /// </summary>
        [DataMember]
        public List<RelationshipDtoBase> UpdateObject { get; set; }

        /// <summary>
        /// 保存图片对象Ids
        /// </summary>
        [DataMember]
        public List<string> ObjectIds { get; set; }

        /// <summary>
        /// 删除图谱对象Id
        /// </summary>
        [DataMember]
        public List<string> DeleteObjectIds { get; set; }
    }
}
