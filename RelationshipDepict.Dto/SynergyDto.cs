/*
 * Links one user to a diagram as a collaborator, recording who created the link, who it came from,
 * when it was made, and the user's details as a nested UserDto.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class SynergyDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string DiagramId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string CreatorId { get; set; }

        [DataMember]
        public DateTime CreateTime { get; set; }

        [DataMember]
        public UserDto UserInfo { get; set; }

        [DataMember]
        public string FromUserId { get; set; }
    }
}
