/*
 * Assigns a collaborator a role on a master diagram, storing Role as a plain int beside an enum of
 * four roles numbered 10 to 40 in steps of ten.
 */
using RelationshipDepict.Dto.Enum;
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class SynergyRoleDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string MasterDiagramId { get; set; }

        /// <summary>
        /// Role is an int, so any value can be stored, not only the enum's four.
        /// </summary>
        [DataMember]
        public int Role { get; set; }

        [DataMember]
        public string SynergyUserId { get; set; }

        [DataMember]
        public string CreatorId { get; set; }

        [DataMember]
        public DateTime CreateTime { get; set; }
    }

    [DataContract]
    public enum SynergyRoleType
    {
        [DataMember]
        创建者 = 10,
        [DataMember]
        组织者 = 20,
        [DataMember]
        协作者 = 30,
        [DataMember]
        围观者 = 40

    }
}
