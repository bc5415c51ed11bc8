using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// What opening a thinking chart needs: its row in t_rs_thinkingchart, the master diagram it
    /// belongs to, its release and the synergy roles on that master.
    /// </summary>
    [DataContract]
    public class OpenChartDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string DiagramId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool HasSynergy { get; set; }

        [DataMember]
        public string BindUser { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string MasterId { get; set; }

        [DataMember]
        public ThinkingMapRelease MapRelease { get; set; }

        [DataMember]
        public List<SynergyRoleDto> Roles { get; set; }
    }
}
