using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_schedule_operationqueue 表的实体类
    /// </summary>
    [Table("t_rs_schedule_operationqueue")]
    public class t_rs_schedule_operationqueue : BaseInfo
    {
        /// <summary>
        /// ScheduleJson holds one schedule serialised as JSON. ModifyTime is the only time column,
        /// so any ordering of these rows has to use it.
        /// </summary>
        public t_rs_schedule_operationqueue()
        {

        }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 日程JSON
        /// </summary>
        public string ScheduleJson { get; set; }
        /// <summary>
        /// 更次时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
    }
}
