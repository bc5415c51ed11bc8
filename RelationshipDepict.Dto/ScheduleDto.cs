using System;
using System.Collections.Generic;
 
using System.Runtime.Serialization;


namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 日程
    /// </summary>
    [DataContract]
    public class ScheduleDto
    {
        /// <summary>
        /// 本地日程ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 云端日程ID
        /// </summary>
        [DataMember]
        public string CloudScheduleId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        public TimeSpan? StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public TimeSpan? EndTime { get; set; }
        /// <summary>
        /// 当天有效，只有日期
        /// </summary>
        [DataMember]
        public DateTime? OneDate { get; set; }
        /// <summary>
        /// 状态  对应Enum.ScheduleStateEnum
        /// </summary>
        [DataMember]
        public int State { get; set; }
        /// <summary>
        /// 百分比  0-100
        /// </summary>
        [DataMember]
        public int Percentage { get; set; }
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
        /// 修改人
        /// </summary>
        [DataMember]
        public string Modifier { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime? ModifyTime { get; set; }
        /// <summary>
        /// 画布模板ID
        /// </summary>
        [DataMember]
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 画布逻辑ID
        /// </summary>
        public string DiagramId { get; set; }
        /// <summary>
        /// 节点ID
        /// </summary>
        [DataMember]
        public string NodeId { get; set; }
        /// <summary>
        /// 参龙队列
        /// </summary>
        [DataMember]
        public List<ScheduleParticipantDto> Participants { get; set; }
        /// <summary>
        /// 是否删除了节点
        /// </summary>
        [DataMember]
        public bool IsDeleted { get; set; }
        /// <summary>
        /// 是否已同步到云端，0未，1已
        /// </summary>
        [DataMember]
        public byte IsSynced { get; set; }
        /// <summary>
        /// 日程是否随环境改变而临时创建，为true则立即上传
        /// </summary>
        [DataMember]
        public bool IsOfflineOperation { get; set; }
        /// <summary>
        /// 节点上保存日程图标信息
        /// </summary>
        [DataMember]
        public string IconsData { get; set; }
        /// <summary>
        /// 目标1
        /// </summary>
        [DataMember]
        public string TargetQuote { get; set; }
        /// <summary>
        /// 是否为延期状态
        /// </summary>
        [DataMember]
        public bool IsDelay { get; set; }
        /// <summary>
        /// 本地修改时间
        /// </summary>
        [DataMember]
        public DateTime LocalModifyTime { get; set; }
        /// <summary>
        ///  是否恢复删除的任务
        /// </summary>
        [DataMember]
        public bool IsRevertFromDeleted { get; set; }

        /// <summary>
        /// 提醒时间集合
        /// </summary>
        [DataMember]
        public List<RemindTimeDto> RemindTimeDtos { get; set; }

        /// <summary>
        /// DiagramId above and IsChangedByOther below lack DataMember, so they are not serialized
        /// and arrive as null and false on the other side. IsSynced is a byte, 0 or 1, unlike the
        /// bool flags elsewhere.
        /// </summary>
        [DataMember]
     
        public List<FileInfoDTO> ScheduleFiles { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// LastState defaults to 1 only for objects built with new; it holds a State value as int,
        /// Percentage is meant to be 0 to 100.
        /// </summary>
        [DataMember]
        public int LastState { get; set; } = 1;
        /// <summary>
        /// RemindTimeDtos starts as an empty list so callers can add without a null check;
        /// Participants and ScheduleFiles have no such default and may be null. When deserialized,
        /// DataContractSerializer skips constructors, so RemindTimeDtos can still arrive null.
        /// </summary>
        public ScheduleDto()
        {
            this.RemindTimeDtos = new List<RemindTimeDto>();
        }
        [DataMember]
        public string Position { get; set; }

        public bool IsChangedByOther { get; set; }
        /// <summary>
        /// 状态变更时间
        /// </summary>
        [DataMember]
        public DateTime StateChangeTime { get; set; }
    }
}
