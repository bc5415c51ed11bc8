/*
 * Queues one schedule change per record, storing the whole schedule as a single JSON string
 * together with the user and the modification time.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class ScheduleOperationQueueDto
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string ScheduleJson { get; set; }
        [DataMember]
        public DateTime ModifyTime { get; set; }

    }
}
