/*
 * Statistics for one WeChat account. It has the account fields of WXAccountDto plus a trade count
 * and the total, in, out and balance sums. It also has a separate count and sum in the
 * USA-suffixed members, withdrawal and transfer totals, and the first and last trade dates.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 微信账户统计
    /// </summary>
    [DataContract]
    public class WXAccountStaticDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public string PersonID { get; set; }

        [DataMember]
        public string AccountNumber { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// 实际使用人
        /// </summary>
        [DataMember]
        public string ActualUser { get; set; }

        [DataMember]
        public string Remark { get; set; }

        [DataMember]
        public int TradeNumber { get; set; }

        /// <summary>
        /// The money members are non-nullable decimals, so they read 0 until set, unlike the
        /// nullable trade dates.
        /// </summary>
        [DataMember]
        public decimal TrandMoney { get; set; }

        [DataMember]
        public decimal TrandInMoney { get; set; }

        [DataMember]
        public decimal TrandOutMoney { get; set; }

        [DataMember]
        public decimal TrandBalance { get; set; }

        [DataMember]
        public int TradeNumberUSA { get; set; }

        [DataMember]
        public decimal TrandMoneyUSA { get; set; }

        /// <summary>
        /// 提现金额合计
        /// </summary>
        [DataMember]
        public decimal TotalWithDrawMoney { get; set; }

        /// <summary>
        /// 转账金额合计
        /// </summary>
        [DataMember]
        public decimal TotalTransferMoney { get; set; }

        /// <summary>
        /// Nullable, so an account without dated trades can leave these unset.
        /// </summary>
        [DataMember]
        public DateTime? FirstTradeDate { get; set; }

        [DataMember]
        public DateTime? LastTradeDate { get; set; }
    }
}
