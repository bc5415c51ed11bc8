using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_synergy_role 表的实体类
    /// 思维导图普通模式
    /// </summary>
    [Table("t_rs_synergy_role")]
    public class t_rs_synergy_role : BaseInfo
    {
        /// <summary>
        /// Grants SynergyUserId a Role on MasterDiagramId. Role is a plain int whose values are not
        /// defined here. Creatorid keeps that spelling because it is also the column name.
        /// </summary>
        public t_rs_synergy_role()
        {

        }
        /// <summary>
        /// 受协同的思维导图Id
        /// </summary>
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 协同的用户Id
        /// </summary>
        public string SynergyUserId { get; set; }
        /// <summary>
        /// 角色
        /// </summary>
        public int Role { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        public string Creatorid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
