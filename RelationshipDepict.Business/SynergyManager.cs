/*
 * Manages collaborator roles in t_rs_synergy_role, where each row links a master diagram id to a
 * collaborating user id and a role value. It can replace all rows for a set of diagrams in bulk,
 * add or replace one user's role, delete a row by id, and list roles by diagram or by user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RelationshipDepict.Dto;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(ISynergyManager), ComponentType = IocComponentType.Single)]
    public class SynergyManager : ISynergyManager
    {
        private IMysqlDb DBContext;

        public SynergyManager(
            IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        public void SynchSynergyRole(List<SynergyRoleDto> synergies)
        {
            // An empty list does nothing. Otherwise every existing row for each MasterDiagramId in
            // the list is deleted, then the list is inserted as one bulk statement, so those
            // diagrams end up holding only the rows given.
            if (synergies.Count > 0)
            {
                var sql = "delete from t_rs_synergy_role where MasterDiagramId in @MasterDiagramId";
                var ids = synergies.Select(T => T.MasterDiagramId);
                DBContext.SqlDapper.ExecuteCommand(sql, new { MasterDiagramId = ids });
                var data = synergies.MapToList<t_rs_synergy_role>();
                sql = DBContext.BulkInsertSql(data, "t_rs_synergy_role");
                DBContext.SqlDapper.ExecuteCommand(sql);
            }
        }

        public void AddSynergyRole(SynergyRoleDto dto)
        {
            var oldRole = DBContext.SqlDapper.GetValue<string>("SELECT Role from t_rs_synergy_role WHERE MasterDiagramId=@DiagramId and SynergyUserId=@UserId ", new { DiagramId = dto.MasterDiagramId, UserId = dto.SynergyUserId });
            // A stored role of 10 is never overwritten. With no row, or any other value, the old
            // row is deleted and the dto is inserted. For example, an existing "5" is replaced by
            // the dto's role, while an existing "10" stays.
            if (oldRole == null || int.Parse(oldRole) != 10)
            {
                DBContext.SqlDapper.ExecuteCommand("DELETE from t_rs_synergy_role WHERE MasterDiagramId=@DiagramId and SynergyUserId=@UserId ", new { DiagramId = dto.MasterDiagramId, UserId = dto.SynergyUserId });
                DBContext.Add(dto.MapTo<t_rs_synergy_role>());
            }
        }

        public void DeleteSynergyRole(string id)
        {
            DBContext.Delete<t_rs_synergy_role>(id);
        }

        /// <summary>
        /// 获得master图的协作用户列表
        /// </summary>
        /// <param name="masterDiagramId"></param>
        /// <returns></returns>
        public List<SynergyRoleDto> GetSynergyRole(string masterDiagramId)
        {
            var sql = "select * from t_rs_synergy_role where MasterDiagramId = @masterDiagramId";
            return DBContext.SqlDapper.GetModelList<SynergyRoleDto>(sql, new { masterDiagramId = masterDiagramId });
        }

        /// <summary>
        /// 获得用户的协作图列表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<SynergyRoleDto> GetSynergyRoleByUserId(string userId)
        {
            // The left join reports the release table's DiagramId as MasterDiagramId; where no
            // release row matches, that column comes back null. Rows whose role is 0 are excluded.
            var sql = @"select a.Id,a.SynergyUserId, b.DiagramId as MasterDiagramId,a.Role,a.Creatorid,a.CreateTime
                        from t_rs_synergy_role a 
                        left join t_rs_thinkingmaprelease b on a.MasterDiagramId = b.MasterDiagramId
                        where Role<>0 and a.SynergyUserId=@synergyUserId
                         ";
            return DBContext.SqlDapper.GetModelList<SynergyRoleDto>(sql, new { synergyUserId = userId });
        }

        
    }
}
