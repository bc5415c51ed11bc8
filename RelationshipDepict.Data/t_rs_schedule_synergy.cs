/*
 * Dapper.Contrib row type for table t_rs_schedule_synergy that records a user linked to a
 * schedule, with a role number, creator and creation time.
 */
using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_schedule_synergy 表的实体类
    /// </summary>
    [Table("t_rs_schedule_synergy")]
    public class t_rs_schedule_synergy : BaseInfo
    {
        public t_rs_schedule_synergy()
        {

        }
        /// <summary>
        /// 日程Id
        /// </summary>
        public string ScheduleId { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// A plain int role code; no values are defined here.
        /// </summary>
        public int UserRoleType { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
