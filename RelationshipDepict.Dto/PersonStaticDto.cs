/*
 * Funds-analysis statistics for one person. It counts the person's phone and bank accounts, totals
 * trade amounts and counts in, out and overall, records same-bank funds, and lists the statistics
 * of each related card underneath.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 资金分析人员统计：一个人名下账户的交易合计
    /// </summary>
    [DataContract]
    public class PersonStaticDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// CardNo is a single string, not to be confused with the CardNumber count below.
        /// </summary>
        [DataMember]
        public string CardNo { get; set; }

        /// <summary>
        /// 电话账户数
        /// </summary>
        [DataMember]
        public int PhoneNumber { get; set; }

        /// <summary>
        /// 银行账户数
        /// </summary>
        [DataMember]
        public int CardNumber { get; set; }

        /// <summary>
        /// Money totals are nullable decimals while the counts are plain ints, so a total can have
        /// no value while its count reads 0.
        /// </summary>
        [DataMember]
        public decimal? TradeMoneySum { get; set; }

        [DataMember]
        public int TradeAllCount { get; set; }

        [DataMember]
        public decimal? TradeInMoney { get; set; }

        [DataMember]
        public decimal? TradeOutMoney { get; set; }

        [DataMember]
        public int TradeInCount { get; set; }

        [DataMember]
        public int TradeOutCount { get; set; }

        [DataMember]
        public decimal? TradeInOutMoney { get; set; }

        /// <summary>
        /// 同行资金
        /// </summary>
        [DataMember]
        public decimal? CurrencyMoney { get; set; }

        /// <summary>
        /// 同行资金笔数
        /// </summary>
        [DataMember]
        public int CurrencyCount { get; set; }

        /// <summary>
        /// 关联的银行卡统计
        /// </summary>
        [DataMember]
        public List<BankCardStaticDto> Children { get; set; }
    }
}
