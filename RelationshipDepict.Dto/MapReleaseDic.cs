using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// A thinking chart's id with the master diagram id it was released from (its own diagram id
    /// when it was never released).
    /// </summary>
    [DataContract]
    public class MapReleaseDic
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string MasterId { get; set; }
    }
}
