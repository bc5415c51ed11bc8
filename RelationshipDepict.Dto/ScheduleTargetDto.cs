/*
 * Records a named schedule target tied to a master Id, with flags for pinning, completion and sync
 * state, plus a modification time.
 */
using System;
 
using System.Runtime.Serialization;


namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 设置某个月日程目标表
    /// </summary>
    [DataContract]
    public class ScheduleTargetDto
    {
        /// <summary>
        /// 节点ID
        /// </summary>
        [DataMember]
        public string MasterId { get; set; }
        /// <summary>
        /// 目标
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 是否置顶
        /// </summary>
        [DataMember]
        public bool IsTop { get; set; }
        /// <summary>
        ///  是否已完成
        /// </summary>
        [DataMember]
        public bool IsEnd { get; set; }
        /// <summary>
        /// IsSync defaults to false, so a new target reads as unsynced until it is set.
        /// </summary>
        [DataMember]
        public bool IsSync { get; set; }
        /// <summary>
        /// ModifyTime is DateTime.MinValue until it is assigned.
        /// </summary>
        [DataMember]
        public DateTime ModifyTime { get; set; }
    }
}
