/*
 * Data contract for trade trend queries. It names the cards to total, the period kind in Type, and
 * an optional start and end time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 交易趋势统计查询条件
    /// </summary>
    [DataContract]
    public class BillTrendSearchDto
    {
        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public List<string> Cards { get; set; }

        /// <summary>
        /// 统计周期：0按年，1按季度，2按月
        /// </summary>
        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public DateTime? StartDateTime { get; set; }

        [DataMember]
        public DateTime? EndDateTime { get; set; }
    }
}
