namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The members an attachment of a thinking map carries besides the stored file: its id, the
    /// schedule or diagram node it hangs on, its SHA1, and where it was uploaded.
    /// </summary>
    public partial class FileInfoDTO
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public DateTime CreateTime { get; set; }

        [DataMember]
        public string CreateUserId { get; set; }

        [DataMember]
        public string ScheduleId { get; set; }

        [DataMember]
        public string MasterDiagramId { get; set; }

        [DataMember]
        public string DiagramId { get; set; }

        [DataMember]
        public string NodeId { get; set; }

        [DataMember]
        public string SHA1 { get; set; }

        [DataMember]
        public string CloudFileId { get; set; }

        [DataMember]
        public string UploadUserId { get; set; }
    }
}
