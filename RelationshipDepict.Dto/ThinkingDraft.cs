/*
 * Ties a draft diagram to the diagram it came from, the release made when it is published, its
 * master diagram and its bound user, all as string Ids.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{

    [DataContract]
    public class ThinkingDraft
    {
        // 原始版本Diagram的Id（也是草稿的父版本Id）
        [DataMember]
        public string SourceDiagramId { get; set; }
        // 草稿的Id
        [DataMember]
        public string DraftDiagramId { get; set; }
        // 草稿发布后产生的Release的Id
        [DataMember]
        public string ReleaseDiagramId { get; set; }
        // 更新的画布英版Master
        [DataMember]
        public string MasterDiagramId { get; set; }
        // 草稿绑定用户
        [DataMember]
        public string UserId { get; set; }

    }
}
