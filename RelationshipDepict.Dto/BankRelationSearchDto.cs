using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Filter for building card-to-card links. Each range pair is open-ended when either bound is
    /// null; null lists and dictionaries mean no restriction from those members.
    /// </summary>
    [DataContract]
    public class BankRelationSearchDto
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }

        /// <summary>
        /// 银行编码
        /// </summary>
        [DataMember]
        public List<string> BankCodeList { get; set; }

        /// <summary>
        /// 交易次数起
        /// </summary>
        [DataMember]
        public int? CountStart { get; set; }

        /// <summary>
        /// 交易次数止
        /// </summary>
        [DataMember]
        public int? CountEnd { get; set; }

        /// <summary>
        /// 账卡交易开始时间
        /// </summary>
        [DataMember]
        public DateTime? StartDateTime { get; set; }

        /// <summary>
        /// 账卡交易结束时间
        /// </summary>
        [DataMember]
        public DateTime? EndDateTime { get; set; }

        /// <summary>
        /// 交易金额起
        /// </summary>
        [DataMember]
        public decimal? MoneyStart { get; set; }

        /// <summary>
        /// 交易金额止
        /// </summary>
        [DataMember]
        public decimal? MoneyEnd { get; set; }

        /// <summary>
        /// 交易金额起(按单笔交易金额筛选；为空时取MoneyStart)
        /// </summary>
        [DataMember]
        public decimal? MoneyTotalStart { get; set; }

        /// <summary>
        /// 交易金额止(按单笔交易金额筛选；为空时取MoneyEnd)
        /// </summary>
        [DataMember]
        public decimal? MoneyTotalEnd { get; set; }

        /// <summary>
        /// 交易方向：-1 不限，0 进，1 出
        /// </summary>
        [DataMember]
        public int Direction { get; set; } = -1;

        /// <summary>
        /// 是否进行人员统筹
        /// </summary>
        [DataMember]
        public bool IsCommmentRelationship { get; set; }

        /// <summary>
        /// 多人员组（组名-人员ID列表）
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> PersionGroupDic { get; set; }
    }
}
