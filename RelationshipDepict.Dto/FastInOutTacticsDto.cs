/*
 * Pairs per-account statistics with their detail rows. The details for an account in StaticList
 * are looked up in Childs under that account number.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 战法快进快出分析结果：交易对手账户，及每个对手账号下参与快进快出的详单
    /// </summary>
    [DataContract]
    public class FastInOutTacticsDto
    {
        [DataMember]
        public List<BankCardStaticDto> StaticList { get; set; }
        /// <summary>
        /// 键为交易对手账号
        /// </summary>
        [DataMember]
        public Dictionary<string, List<BankCardDetailsDto>> Childs { get; set; }
    }
}
