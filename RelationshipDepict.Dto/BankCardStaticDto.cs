using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// A card row of BankCardDto with the figures the analysis screens add to it.
    /// </summary>
    [DataContract]
    public class BankCardStaticDto : BankCardDto
    {
        /// <summary>
        /// 明细(该行统计所依的交易)
        /// </summary>
        [DataMember]
        public List<BankCardDetailsDto> Children { get; set; }

        /// <summary>
        /// 外币交易明细
        /// </summary>
        [DataMember]
        public List<BankCardDetailsDto> TrandUSAChildren { get; set; }

        /// <summary>
        /// 最大单笔交易额
        /// </summary>
        [DataMember]
        public decimal MaxTrandMoney { get; set; }

        /// <summary>
        /// 是否调单(对手账户有导入的流水文件记录："是"/"否")
        /// </summary>
        [DataMember]
        public string IsHaveImportFileRecord { get; set; }

        /// <summary>
        /// 存款金额
        /// </summary>
        [DataMember]
        public decimal? TotalCashInlMoney { get; set; }

        /// <summary>
        /// 取现金额
        /// </summary>
        [DataMember]
        public decimal? TotalCashOutlMoney { get; set; }

        /// <summary>
        /// 当前余额
        /// </summary>
        [DataMember]
        public decimal? Balance { get; set; }
    }


}
