/*
 * Dapper.Contrib row type for table t_rs_usersynctime that keeps, per user, nullable times for
 * friend, master, master-auth and schedule syncs.
 */
using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_usersynctime 表的实体类
    /// </summary>
    [Table("t_rs_usersynctime")]
    public class t_rs_usersynctime : BaseInfo
    {
        public t_rs_usersynctime()
        {

        }
        /// <summary>
        /// 帐户（主要是手机号）
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 同步朋友的时间
        /// </summary>
        public DateTime? FriendSnycTime { get; set; }
        /// <summary>
        /// Nullable, so an unset sync time stays distinct from any real time.
        /// </summary>
        public DateTime? MasterSnycTime { get; set; }
        public DateTime? MasterAuthSnycTime { get; set; }
        public DateTime? ScheduleSnycTime { get; set; }
    }
}
