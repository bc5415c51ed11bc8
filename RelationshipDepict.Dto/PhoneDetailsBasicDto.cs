using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// How many call records a phone has in a case and their total talk time (seconds).
    /// </summary>
    [DataContract]
    public class PhoneDetailsBasicDto
    {
        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public int CallsTime { get; set; }
    }
}
