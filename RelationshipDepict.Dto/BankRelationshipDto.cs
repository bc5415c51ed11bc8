/*
 * Describes one edge between two cards, Source and Target, with its direction, trade count, total
 * money, a text label and the detail rows behind it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class BankRelationshipDto
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string as its Id. DataContractSerializer does not
        /// run this constructor when deserializing, so a received object keeps the Id it was sent
        /// with.
        /// </summary>
        public BankRelationshipDto()
        {
            Id = Guid.NewGuid().ToString();
        }

        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 卡号1
        /// </summary>
        [DataMember]
        public string Source { get; set; }

        /// <summary>
        /// 卡号2
        /// </summary>
        [DataMember]
        public string Target { get; set; }

        /// <summary>
        /// 交易金额
        /// </summary>
        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// 交易方向
        /// </summary>
        [DataMember]
        public int TradeDirection { get; set; }

        /// <summary>
        /// 交易次数
        /// </summary>
        [DataMember]
        public int Number { get; set; }

        /// <summary>
        /// 交易金额
        /// </summary>
        [DataMember]
        public decimal Money { get; set; }

        /// <summary>
        /// 有关交易明细
        /// </summary>
        [DataMember]
        public List<BankCardDetailsDto> Data { get; set; }
    }
}
