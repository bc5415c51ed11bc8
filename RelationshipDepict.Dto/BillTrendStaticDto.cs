/*
 * Data contract for one row of a trade trend. It carries the period's year, quarter or month, the
 * trade count, and money in and out.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 交易趋势统计：一个统计周期(年、季度或月)内所选账号的进出账合计
    /// </summary>
    [DataContract]
    public class BillTrendStaticDto
    {
        /// <summary>
        /// Quarter and Month are plain ints, so when they are not set they read 0.
        /// </summary>
        [DataMember]
        public int Year { get; set; }
        /// <summary>
        /// 季度(1-4)，按季度统计时有值
        /// </summary>
        [DataMember]
        public int Quarter { get; set; }
        /// <summary>
        /// 月(1-12)，按月统计时有值
        /// </summary>
        [DataMember]
        public int Month { get; set; }
        /// <summary>
        /// Number of trades in the period.
        /// </summary>
        [DataMember]
        public int TradeCount { get; set; }
        [DataMember]
        public decimal TradeInMoney { get; set; }
        [DataMember]
        public decimal TradeOutMoney { get; set; }
        /// <summary>
        /// 进出账合计
        /// </summary>
        [DataMember]
        public decimal TradeMoneySum { get; set; }
    }
}
