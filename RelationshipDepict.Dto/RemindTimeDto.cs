using RelationshipDepict.Dto.Enum;
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// A reminder is tied to both a local Id and a CloudRemindId; LocalRemindId maps back from the
    /// cloud so lighting a reminder need not rewrite the local record.
    /// </summary>
    [DataContract]
    public class RemindTimeDto
    {
        /// <summary>
        /// 本地跟踪时间ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 云端跟踪时间ID
        /// </summary>
        [DataMember]
        public string CloudRemindId { get; set; }
        /// <summary>
        /// 反向云端ID，消除每次点亮都重存本地
        /// </summary>
        [DataMember]
        public string LocalRemindId { get; set; }

        /// <summary>
        /// 是否已同步
        /// </summary>
        [DataMember]
        public bool IsSynced { get; set; }
        /// <summary>
        /// ActionStatus holds a RemindTimeStatusEnum value and RemindTimeOperationEnum a
        /// RemindTimeOperationEnum value, both narrowed to sbyte; DelayTime is in seconds, for
        /// example a reminder one hour before the base time has DelayTime 3600.
        /// </summary>
        [DataMember]
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 画布ID
        /// </summary>
        [DataMember]
        public string DiagramId { get; set; }
        /// <summary>
        /// 逻辑主体对象ID
        /// </summary>
        [DataMember]
        public string ObjectId { get; set; }
        /// <summary>
        /// 对象类型
        /// </summary>
        [DataMember]
        public sbyte ObjectType { get; set; }
        /// <summary>
        /// 跟踪时间所处状态枚举
        /// </summary>
        [DataMember]
        public sbyte ActionStatus { get; set; }
        /// <summary>
        /// 违约时间
        /// </summary>
        [DataMember]
        public DateTime RemindTime { get; set; }
        /// <summary>
        /// 基准时间与违约时间差值(秒)
        /// </summary>
        [DataMember]
        public long DelayTime { get; set; }
        /// <summary>
        /// 可空类型，云端修改时间
        /// </summary>
        [DataMember]
        public DateTime? CloudModifyTime { get; set; }
        /// <summary>
        /// 金光闪闪表示时间已到，提醒过了（用于判断是否要发出提醒）
        /// </summary>
        [DataMember]
        public bool AlreadyReminded { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        [DataMember]
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 修改者
        /// </summary>
        [DataMember]
        public string Modifier { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 是否已删其节点
        /// </summary>
        [DataMember]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// CloudModifyTime is nullable, so null means the reminder has no cloud-side modification
        /// time yet.
        /// </summary>
        [DataMember]
        public string UserId { get; set; }
        /// <summary>
        /// 变更日程的提醒时间变更类型
        /// </summary>
        [DataMember]
        public sbyte RemindTimeOperationEnum { get; set; }

    }

}
