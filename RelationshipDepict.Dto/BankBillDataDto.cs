/*
 * Holds one imported bank transaction row: the banks, accounts, cards and holders of both parties,
 * amounts in several forms, agent details, channel data and account-opening facts. It extends
 * ImportBase and is serialized by DataContractSerializer and by protobuf-net under the contract
 * name BankBillDataDto. Tags here run 2 through 52 without gaps. Protobuf matches fields by tag
 * rather than by name, so existing numbers must not change and a new member needs an unused one.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// DataContractSerializer writes only members marked DataMember, and protobuf-net writes only
    /// members marked ProtoMember, so a property that lacks either attribute is dropped by that
    /// serializer.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "BankBillDataDto")]
    public class BankBillDataDto : ImportBase
    {

        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue rather than null, unlike CreateTime
        /// and ModifyTime below.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public DateTime TradeDate { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public string TradeBankName { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public string TradeBankNo { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public string ClientNo { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public string CardType { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public string CardNo { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public string AccountNumber { get; set; }

        [DataMember]
        [ProtoMember(9)]
        public string AccountName { get; set; }

        [DataMember]
        [ProtoMember(10)]
        public string OtherBankName { get; set; }

        [DataMember]
        [ProtoMember(11)]
        public string OtherBankNo { get; set; }

        [DataMember]
        [ProtoMember(12)]
        public string OtherAccountNumber { get; set; }

        [DataMember]
        [ProtoMember(13)]
        public string OtherAccountName { get; set; }

        [DataMember]
        [ProtoMember(14)]
        public string OtherCardNo { get; set; }

        [DataMember]
        [ProtoMember(15)]
        public string OtherCardType { get; set; }

        /// <summary>
        /// The several Identifying members are typed as string, so this class enforces no set of
        /// allowed values.
        /// </summary>
        [DataMember]
        [ProtoMember(16)]
        public string InIdentifying { get; set; }

        [DataMember]
        [ProtoMember(17)]
        public string CashIdentifying { get; set; }

        [DataMember]
        [ProtoMember(18)]
        public string Currency { get; set; }

        /// <summary>
        /// Amounts and balances are double here, while BankBillDto carries MoneyCNY as text and
        /// Balance as decimal, so converting between the two types changes the representation.
        /// </summary>
        [DataMember]
        [ProtoMember(19)]
        public double TradeMoney { get; set; }

        /// <summary>
        /// MoneyUSA and MoneyCNY are separate fields; nothing in this class converts one into the
        /// other or into TradeMoney.
        /// </summary>
        [DataMember]
        [ProtoMember(20)]
        public double MoneyUSA { get; set; }

        [DataMember]
        [ProtoMember(21)]
        public double MoneyCNY { get; set; }

        [DataMember]
        [ProtoMember(22)]
        public double Balance { get; set; }

        [DataMember]
        [ProtoMember(23)]
        public string AgencyIdentifying { get; set; }

        [DataMember]
        [ProtoMember(24)]
        public string AgencyName { get; set; }

        [DataMember]
        [ProtoMember(25)]
        public string AgencyPhone { get; set; }

        [DataMember]
        [ProtoMember(26)]
        public string AgencyCardType { get; set; }

        [DataMember]
        [ProtoMember(27)]
        public string AgencyCardNo { get; set; }

        [DataMember]
        [ProtoMember(28)]
        public string TradeNo { get; set; }

        [DataMember]
        [ProtoMember(29)]
        public string BusName { get; set; }

        [DataMember]
        [ProtoMember(30)]
        public string CrossIdentifying { get; set; }

        [DataMember]
        [ProtoMember(31)]
        public string TradeAddress { get; set; }

        [DataMember]
        [ProtoMember(32)]
        public string TradeDescribe { get; set; }

        /// <summary>
        /// Kept as a string, so no IP format is checked here.
        /// </summary>
        [DataMember]
        [ProtoMember(33)]
        public string TradeIp { get; set; }

        [DataMember]
        [ProtoMember(34)]
        public string ATMNo { get; set; }

        [DataMember]
        [ProtoMember(35)]
        public string ATMBank { get; set; }

        [DataMember]
        [ProtoMember(36)]
        public string TradeMac { get; set; }

        [DataMember]
        [ProtoMember(37)]
        public string TradeWay { get; set; }

        /// <summary>
        /// EqualHash and NoTimeEqualHash are plain int values stored with the row; nothing in this
        /// class computes them.
        /// </summary>
        [DataMember]
        [ProtoMember(38)]
        public int EqualHash { get; set; }

        /// <summary>
        /// A bool here, whereas BankBillDto holds the direction as a string.
        /// </summary>
        [DataMember]
        [ProtoMember(39)]
        public bool TradeDirection { get; set; }


        [DataMember]
        [ProtoMember(40)]
        public string OpenAccountBank { get; set; }

        [DataMember]
        [ProtoMember(41)]
        public string AccountUserName { get; set; }

        /// <summary>
        /// Like TradeDate, this defaults to DateTime.MinValue when it is not filled.
        /// </summary>
        [DataMember]
        [ProtoMember(42)]
        public DateTime OpenAccountDate { get; set; }

        [DataMember]
        [ProtoMember(43)]
        public double OtherBalance { get; set; }


        [DataMember]
        [ProtoMember(44)]
        public string OpenAccountStatus { get; set; }

        [DataMember]
        [ProtoMember(45)]
        public string ReverseIdentifying { get; set; }

        [DataMember]
        [ProtoMember(46)]
        public string UnitIdentifying { get; set; }

        [DataMember]
        [ProtoMember(47)]
        public int NoTimeEqualHash { get; set; }

        /// <summary>
        /// BankBillDto exposes a member of the same name, which is documented there as the bank
        /// name.
        /// </summary>
        [DataMember]
        [ProtoMember(48)]
        public string MasterAccount { get; set; }

        /// <summary>
        /// 银行卡号
        /// </summary>
        [DataMember]
        [ProtoMember(49)]
        public string BankCardNumber { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        [ProtoMember(50)]
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        [ProtoMember(51)]
        public DateTime? ModifyTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [ProtoMember(52)]
        public string Remark { get; set; }

    }
}
