/*
 * Holds one schedule log entry: an integer log type, its text content, and who created it and
 * when.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 日程日志表
    /// </summary>
    [DataContract]
    public class ScheduleLogDto
    {
        // 编号
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// LogType is a bare int, and no enum limits its values.
        /// </summary>
        [DataMember]
        public int LogType { get; set; }
        [DataMember]
        public string Content { get; set; }
        [DataMember]
        public string Creator { get; set; }
        [DataMember]
        public DateTime CreateTime { get; set; }
    }
}
