/*
 * Conditions for a fast-in-fast-out funds query: the case, the card numbers, the inOutblance,
 * inOutTimeSpan and lowFilterMoney settings, and a date range. Each numeric and date condition is
 * nullable, so it can be left unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 资金快进快出分析查询条件
    /// </summary>
    [DataContract]
    public class FastInOutSearcherDto
    {
        [DataMember]
        public string taskId { get; set; }

        [DataMember]
        public List<string> cardNos { get; set; }

        [DataMember]
        public decimal? inOutblance { get; set; }

        [DataMember]
        public int? inOutTimeSpan { get; set; }

        [DataMember]
        public decimal? lowFilterMoney { get; set; }

        [DataMember]
        public DateTime? FirstCallDate { get; set; }

        [DataMember]
        public DateTime? LastCallDate { get; set; }
    }
}
