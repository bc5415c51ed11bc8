/*
 * Conditions for counter-party statistics: a case, the accounts to examine, and a date range and
 * an amount range. Each bound is nullable, so it can be left unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 按账号统计交易对手的查询条件
    /// </summary>
    [DataContract]
    public class OtherStaticsByAccountSearchDto
    {
        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public List<string> AccountList { get; set; }

        [DataMember]
        public DateTime? FirstCallDate { get; set; }

        [DataMember]
        public DateTime? LastCallDate { get; set; }

        [DataMember]
        public decimal? MoneyStart { get; set; }

        [DataMember]
        public decimal? MoneyEnd { get; set; }
    }
}
