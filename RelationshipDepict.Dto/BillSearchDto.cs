/*
 * Carries the filters for a bill search within a task: account, date and money ranges, direction,
 * remark and full-text terms, the account names being queried, and two filter switches.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class BillSearchDto
    {
        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string AccountNumber { get; set; }

        /// <summary>
        /// Nullable bounds keep an unset value distinct from DateTime.MinValue or zero.
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// MinMoney and MaxMoney are double, matching TradeMoney and MoneyCNY in BankBillDataDto.
        /// </summary>
        [DataMember]
        public double? MinMoney { get; set; }

        [DataMember]
        public double? MaxMoney { get; set; }

        /// <summary>
        /// An int code rather than the bool used by BankBillDataDto.TradeDirection; the mapping
        /// between them is not defined here.
        /// </summary>
        [DataMember]
        public int? Direction { get; set; }

        [DataMember]
        public string Remark { get; set; }

        [DataMember]
        public string FullText { get; set; }

        /// <summary>
        /// 执行过滤时间
        /// </summary>
        [DataMember]
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// 询查账号：银行,支付宝账号，财付通账号
        /// </summary>
        [DataMember]
        public List<string> ObjectNames { get; set; }

        /// <summary>
        /// 过滤银行卡账号
        /// </summary>
        [DataMember]
        public bool IsFilterCard { get; set; }

        /// <summary>
        /// 过滤特殊账号
        /// </summary>
        [DataMember]
        public bool IsRejectSpecial { get; set; }
    }
}
