/*
 * Declares synergy role operations: adding one, synchronizing a list, deleting by id, and listing
 * roles for a master diagram or for a user.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    public interface ISynergyManager
    {
        void AddSynergyRole(SynergyRoleDto dto);
        void SynchSynergyRole(List<SynergyRoleDto> synergies);
        void DeleteSynergyRole(string id);
        List<SynergyRoleDto> GetSynergyRole(string masterDiagramId);
        List<SynergyRoleDto> GetSynergyRoleByUserId(string userId);
    }
}
