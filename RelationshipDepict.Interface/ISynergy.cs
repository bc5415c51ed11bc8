using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the synergy roles; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface ISynergy
    {
        void AddSynergyRole(Dto.SynergyRoleDto dto);
        List<Dto.SynergyRoleDto> GetSynergyRole(string masterDiagramId);
    }
}
