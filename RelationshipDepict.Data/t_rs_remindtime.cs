using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_remindtime 表的实体类
    /// </summary>
    [Table("t_rs_remindtime")]
    public class t_rs_remindtime : BaseInfo
    {
        /// <summary>
        /// A reminder kept both locally and in the cloud, with LocalRemindId and CloudRemindId as
        /// the Id on each side. CloudModifyTime is nullable and can stay NULL, while CreateTime,
        /// ModifyTime and RemindTime fall back to DateTime.MinValue when unset. DelayTime is an
        /// Int64 with no unit defined here. The flags in this class are Boolean, unlike the Byte
        /// flags in t_rs_schedules.
        /// </summary>
        public t_rs_remindtime()
        {

        }
        /// <summary>
        /// 云提醒Id
        /// </summary>
        public string CloudRemindId { get; set; }
        /// <summary>
        /// 本地提醒Id
        /// </summary>
        public string LocalRemindId { get; set; }
        /// <summary>
        /// 是否同步
        /// </summary>
        public Boolean IsSynced { get; set; }
        /// <summary>
        /// 思维导图Id
        /// </summary>
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 关联的思维导图图表Id
        /// </summary>
        public string DiagramId { get; set; }
        /// <summary>
        /// 关联的节点Id
        /// </summary>
        public string ObjectId { get; set; }
        /// <summary>
        /// 节点类型（图标，超链接，任务）
        /// </summary>
        public SByte ObjectType { get; set; }
        /// <summary>
        /// 任务状态
        /// </summary>
        public SByte ActionStatus { get; set; }
        /// <summary>
        /// 提醒时间
        /// </summary>
        public DateTime RemindTime { get; set; }
        /// <summary>
        /// 稍后提醒时间
        /// </summary>
        public Int64 DelayTime { get; set; }
        /// <summary>
        /// 云端修改时间
        /// </summary>
        public DateTime? CloudModifyTime { get; set; }
        /// <summary>
        /// 已经提醒
        /// </summary>
        public Boolean AlreadyReminded { get; set; }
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
        public Boolean IsDeleted { get; set; }
        /// <summary>
        /// UserId
        /// </summary>
        public string UserId { get; set; }
    }
}
