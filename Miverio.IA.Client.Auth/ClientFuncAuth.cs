/*
 * Looks up and caches the current user's collaboration role on a master diagram. GetRole asks the
 * relationship service for the diagram's role entries and keeps the user's entry in the shared
 * singleton, and GetCurrentRole returns that stored value without querying again.
 */
using System.Linq;
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace Miverio.IA.Client.Auth
{
    /// <summary>
    /// 当前用户在协同导图中的角色；取值与 SynergyRoleType 相同（10 创建者 … 40 围观者）。
    /// </summary>
    public enum CurrentRole
    {
        None = 0,
        Creator = 10,
        Organizer = 20,
        Cooperator = 30,
        Onlooker = 40
    }

    /// <summary>
    /// 协同导图的功能权限：当前用户在某导图上的角色。
    /// </summary>
    public class ClientFuncAuth
    {
        public static ClientFuncAuth Instance { get; } = new ClientFuncAuth();

        /// <summary>
        /// Stays None until GetRole runs, and every later call overwrites it, including with None
        /// when no entry matches.
        /// </summary>
        private CurrentRole currentRole = CurrentRole.None;

        /// <summary>
        /// 最近一次 GetRole 查到的角色。
        /// </summary>
        public CurrentRole GetCurrentRole()
        {
            return currentRole;
        }

        /// <summary>
        /// 查询当前用户在该主导图上的协同角色；没有记录时为 None。
        /// </summary>
        public CurrentRole GetRole(string masterId)
        {
            var service = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();
            var userId = SystemContext.User?.UserID;
            // If the factory, service or role list is missing, the chain yields null and the role
            // becomes None instead of throwing; if the user has several entries, the first one
            // wins.
            var role = service?.GetSynergyRole(masterId)?.FirstOrDefault(r => r.SynergyUserId == userId);
            // The stored number is cast without a check, so a value that is not a member passes
            // through as an unnamed CurrentRole.
            currentRole = role == null ? CurrentRole.None : (CurrentRole)role.Role;
            return currentRole;
        }
    }
}
