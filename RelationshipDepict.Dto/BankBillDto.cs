/*
 * A compact view of a bank transaction holding its time, amount, direction, both account numbers,
 * a bank label and the balance. It is serialized through DataContractSerializer and also declares
 * protobuf tags 1 to 8.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The class has DataContract but no ProtoContract, unlike BankBillDataDto. MoneyCNY and
    /// TradeDirection are strings here and Balance is decimal, so mapping from BankBillDataDto's
    /// double and bool members needs formatting and conversion.
    /// </summary>
    [DataContract]
    public class BankBillDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public DateTime TradeDate { get; set; }

        /// <summary>
        /// 收支金额（元）
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public string MoneyCNY { get; set; }

        /// <summary>
        /// 交易方向（收支标志）（收/支）
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(4)]
        public string TradeDirection { get; set; }

        /// <summary>
        /// 本方账号
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(5)]
        public string AccountNumber { get; set; }

        /// <summary>
        /// 对方账号
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(6)]
        public string OtherAccountNumber { get; set; }

        /// <summary>
        /// 银行名称
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(7)]
        public string MasterAccount { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(8)]
        public decimal Balance { get; set; }
    }
}
