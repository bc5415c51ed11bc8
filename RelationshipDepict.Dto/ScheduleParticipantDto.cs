using System;
 
using System.Runtime.Serialization;


namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 成员表
    /// </summary>
    [DataContract]
    public class ScheduleParticipantDto
    {
        /// <summary>
        /// ScheduleId refers to the local schedule Id, not CloudScheduleId; UserRoleType is an int
        /// role code.
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 日程本地ID
        /// </summary>
        [DataMember]
        public string ScheduleId { get; set; }
        /// <summary>
        /// 参与人ID
        /// </summary>
        [DataMember]
        public string UserId { get; set; }
        /// <summary>
        /// 参与身份
        /// </summary>
        [DataMember]
        public int UserRoleType { get; set; }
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
    }
}
