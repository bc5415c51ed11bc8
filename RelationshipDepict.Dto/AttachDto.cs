/*
 * Describes an attached file and the record that owns it. It can be serialized both by
 * DataContractSerializer and by protobuf-net under the fixed contract name AttachDto.
 */
namespace RelationshipDepict.Dto
{
    using System.Runtime;
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Protobuf matches fields by tag rather than by name, so tags 1 to 7 must stay fixed once data
    /// has been stored.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "AttachDto")]
    public class AttachDto
    {
        [DataMember]
        [ProtoMember(1)]
        public string Id { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string FileID { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public string FileName { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public string Extension { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public long FileSize { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public string Owner { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public string OwnerType { get; set; }
    }
}
