/*
 * Extends PhoneDetailsDto with call statistics: values keyed by call type and by time of day, the
 * first and last call times, and a total call count.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The added members carry neither DataMember nor ProtoMember, so both serializers skip them
    /// and send only what the base type marks.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "PhoneDetailStaticDto")]
    public class PhoneDetailStaticDto : PhoneDetailsDto
    {
        /// <summary>
        /// 通话方式统计：主叫，被叫
        /// </summary>
        public Dictionary<string, double> CallTypeStaticData { get; set; }

        /// <summary>
        /// 通话时段统计，上午，下午，晚上，凌晨
        /// </summary>
        public Dictionary<string, double> CallTimeStaticData { get; set; }

        /// <summary>
        /// 最小交易时间
        /// </summary>
        public DateTime? FirstCallDataTime { get; set; }

        /// <summary>
        /// 最大交易时间
        /// </summary>
        public DateTime? LastCallDataTime { get; set; }

        /// <summary>
        /// 通话总次数
        /// </summary>
        public int CallTotalCount { get; set; }
    }
}
