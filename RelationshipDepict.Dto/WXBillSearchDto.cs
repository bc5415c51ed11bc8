/*
 * Conditions for listing WeChat bills in a case: the own accounts, the counter-party accounts, a
 * date range, an amount range, and whether to look up the person behind each account name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 微信账单查询条件：本方账号、对方账号、交易时间与金额范围
    /// </summary>
    [DataContract]
    public class WXBillSearchDto
    {
        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public List<string> AccountList { get; set; }

        /// <summary>
        /// 对方账号，空为不限
        /// </summary>
        [DataMember]
        public List<string> OtherNumberList { get; set; }

        [DataMember]
        public DateTime? BeginDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// StartMoney and EndMoney are nullable decimals, so either bound can be set on its own.
        /// </summary>
        [DataMember]
        public decimal? StartMoney { get; set; }

        [DataMember]
        public decimal? EndMoney { get; set; }

        /// <summary>
        /// 是否查出户名对应的人员来源
        /// </summary>
        [DataMember]
        public bool ShowPersonSource { get; set; }
    }
}
