using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_schedule_log 表的实体类
    /// </summary>
    [Table("t_rs_schedule_log")]
    public class t_rs_schedule_log : BaseInfo
    {
        /// <summary>
        /// One log entry for the schedule named by ScheduleId. LogType is a plain int with no
        /// values defined here. CreateTime falls back to DateTime.MinValue when unset.
        /// </summary>
        public t_rs_schedule_log()
        {

        }
        /// <summary>
        /// 日程Id
        /// </summary>
        public string ScheduleId { get; set; }
        /// <summary>
        /// 日志类型
        /// </summary>
        public int LogType { get; set; }
        /// <summary>
        /// 日志内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
