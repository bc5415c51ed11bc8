/*
 * Links a source record and a target record by their Ids within one task, with an update time and
 * a floating-point time offset.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Every member is a DataMember, and no protobuf tags are declared.
    /// </summary>
    [DataContract]
    public class BankBillRepeatTimediffDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Taskid { get; set; }

        [DataMember]
        public string SourceId { get; set; }

        [DataMember]
        public string TargetId { get; set; }

        [DataMember]
        public DateTime UpdateDate { get; set; }

        [DataMember]
        public double TimeSecondOffset { get; set; }
    }
}
