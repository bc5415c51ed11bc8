using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_schedules 表的实体类
    /// </summary>
    [Table("t_rs_schedules")]
    public class t_rs_schedules : BaseInfo
    {
        /// <summary>
        /// A schedule row. IsDeleted, IsSynced, IsDelay, IsOfflineOperation and IsRevertFromDeleted
        /// are Byte columns, unlike the Boolean flags in t_rs_remindtime, so compare them as
        /// numbers. StartDate and EndDate hold dates, while StartTime and EndTime are separate
        /// strings, so a full start or end needs both parts. Percentage is a plain int, and nothing
        /// here keeps it within 0 to 100.
        /// </summary>
        public t_rs_schedules()
        {

        }
        /// <summary>
        /// 日程云Id
        /// </summary>
        public string CloudScheduleId { get; set; }
        /// <summary>
        /// 日程名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 日程状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 上次的状态
        /// </summary>
        public int LastState { get; set; }
        /// <summary>
        /// 日程进度百分比
        /// </summary>
        public int Percentage { get; set; }
        /// <summary>
        /// 日程内容
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 地点
        /// </summary>
        public string Position { get; set; }
        /// <summary>
        /// OneDate has no description. It is nullable like StartDate and EndDate, so it may be
        /// NULL.
        /// </summary>
        public DateTime? OneDate { get; set; }
        /// <summary>
        /// 日程开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 日程开始时间
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 日程结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 日程结束时间
        /// </summary>
        public string EndTime { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 修改者
        /// </summary>
        public string Modifier { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 是否已删除
        /// </summary>
        public Byte IsDeleted { get; set; }
        /// <summary>
        /// 是否已同步
        /// </summary>
        public Byte IsSynced { get; set; }
        /// <summary>
        /// 是否已推迟
        /// </summary>
        public Byte IsDelay { get; set; }
        /// <summary>
        /// 控制点所绑定的talk bubbles图标数据
        /// </summary>
        public string IconsData { get; set; }
        /// <summary>
        /// 文本句子
        /// </summary>
        public string TargetQuote { get; set; }
        /// <summary>
        /// 日程是否为离线操作
        /// </summary>
        public Byte IsOfflineOperation { get; set; }
        /// <summary>
        /// 记录本地修改时间
        /// </summary>
        public DateTime LocalModifyTime { get; set; }
        /// <summary>
        /// 是否从删除恢复
        /// </summary>
        public Byte IsRevertFromDeleted { get; set; }
        /// <summary>
        /// 状态改变时间
        /// </summary>
        public DateTime StateChangeTime { get; set; }
    }
}
