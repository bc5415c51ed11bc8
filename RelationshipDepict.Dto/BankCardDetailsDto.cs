/*
 * Carries one bank card transaction row, with both sides of the trade (the account and its
 * counterparty), amounts, balances, IP, MAC and ATM fields, and flag fields. The class is marked
 * for both DataContractSerializer and protobuf-net, so each serialized property has a DataMember
 * attribute and a unique ProtoMember tag. Properties with neither attribute, TradeDirectionShow
 * and IsLast, exist only in memory. TradeDirectionShow builds a display label from TradeDirection.
 * Clone makes a shallow copy, so a row can be changed without touching the original.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    [ProtoBuf.ProtoContract(Name = "BankCardDetailsDto")]
    public class BankCardDetailsDto : ImportBase, ICloneable
    {
        /// <summary>
        /// Nullable, so a row can exist without a trade date; code that sorts or filters by date
        /// has to handle null.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public DateTime? TradeDate { get; set; }

        /// <summary>
        /// Protobuf matches fields by these tag numbers, not by property name, so renaming a
        /// property is harmless, but changing or reusing a tag breaks reading data already written.
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        [DataMember]
        public string AccountNumber { get; set; }

        /// <summary>
        /// Amounts here are double, while the totals in BankCardDto are decimal?, so moving a value
        /// between them needs an explicit cast.
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        [DataMember]
        public double TradeMoney { get; set; }

        [ProtoBuf.ProtoMember(6)]
        [DataMember]
        public int TradeDirection { get; set; }

        
        /// <summary>
        /// Computed label with no serialization attributes, so it is worked out from TradeDirection
        /// on every read. Only the value 1 gives 出账; every other value, including 0 and any
        /// unexpected code, gives 入账. Example: TradeDirection = 1 gives 出账, and TradeDirection = 0
        /// gives 入账.
        /// </summary>
        public string TradeDirectionShow
        {
            get
            {
                return TradeDirection != 1 ? "入账" : "出账";
            }
        }

        [ProtoBuf.ProtoMember(7)]
        [DataMember]
        public string OtherAccountNumber { get; set; }

        [ProtoBuf.ProtoMember(8)]
        [DataMember]
        public string AccountName { get; set; }

        [ProtoBuf.ProtoMember(9)]
        [DataMember]
        public string CardNo { get; set; }

        [ProtoBuf.ProtoMember(10)]
        [DataMember]
        public double Balance { get; set; }

        [ProtoBuf.ProtoMember(11)]
        [DataMember]
        public string OtherAccountName { get; set; }

        [ProtoBuf.ProtoMember(12)]
        [DataMember]
        public string OtherCardNo { get; set; }

        [ProtoBuf.ProtoMember(13)]
        [DataMember]
        public string OtherBankName { get; set; }

        [ProtoBuf.ProtoMember(14)]
        [DataMember]
        public double OtherBalance { get; set; }

        [ProtoBuf.ProtoMember(15)]
        [DataMember]
        public string Currency { get; set; }

        [ProtoBuf.ProtoMember(16)]
        [DataMember]
        public string TradeNo { get; set; }

        [ProtoBuf.ProtoMember(17)]
        [DataMember]
        public string Remark { get; set; }

        [ProtoBuf.ProtoMember(18)]
        [DataMember]
        public double MoneyUSA { get; set; }

        [ProtoBuf.ProtoMember(19)]
        [DataMember]
        public double MoneyCNY { get; set; }

        [ProtoBuf.ProtoMember(20)]
        [DataMember]
        public string TradeBankNo { get; set; }

        [ProtoBuf.ProtoMember(21)]
        [DataMember]
        public string OtherBankNo { get; set; }

        [ProtoBuf.ProtoMember(22)]
        [DataMember]
        public string TradeBankName { get; set; }

        [ProtoBuf.ProtoMember(23)]
        [DataMember]
        public string CrossIdentifying { get; set; }

        [ProtoBuf.ProtoMember(24)]
        [DataMember]
        public string AgencyCardNo { get; set; }

        [ProtoBuf.ProtoMember(25)]
        [DataMember]
        public string TradeIP { get; set; }

        [ProtoBuf.ProtoMember(26)]
        [DataMember]
        public string ATMNo { get; set; }    
        
        [ProtoBuf.ProtoMember(27)]
        [DataMember]
        public string ATMBank { get; set; }

        [ProtoBuf.ProtoMember(28)]
        [DataMember]
        public string TradeMAC { get; set; }

        /// <summary>
        /// The follow flags are int rather than bool, and they read as 0 when never set.
        /// </summary>
        [ProtoBuf.ProtoMember(29)]
        [DataMember]
        public int IsFollow { get; set; }

        [ProtoBuf.ProtoMember(30)]
        [DataMember]
        public int OtherIsFollow { get; set; }

        [ProtoBuf.ProtoMember(31)]
        [DataMember]
        public string Flag { get; set; }

        [ProtoBuf.ProtoMember(32)]
        [DataMember]
        public string Inidentifying { get; set; }

        [ProtoBuf.ProtoMember(33)]
        [DataMember]
        public string CashIdentifying { get; set; }

        [ProtoBuf.ProtoMember(34)]
        [DataMember]
        public string BankCardNumber { get; set; }  //这个字段只在查询条件中使用,将TradeAccountNumber\OtherAccountNumber都转换为这个

        /// <summary>
        /// 主账号标识
        /// </summary>
        [ProtoBuf.ProtoMember(35)]
        [DataMember]
        public string MasterAccount { get; set; }

        /// <summary>
        /// 非同一时间hash--1 否；2 是
        /// 前端不需要显示 
        /// </summary>
        [ProtoBuf.ProtoMember(36)]
        [DataMember]
        public int NotimeEqualHash { get; set; }

        /// <summary>
        /// 是否重收重付--1 否；2 是
        /// 前端不需要显示 
        /// </summary>
        [ProtoBuf.ProtoMember(37)]
        [DataMember]
        public int IsRepeat { get; set; }

        /// <summary>
        /// 查询结果段落哈希值(因缓存形式修改，该值意义发生变化，短点为每页哈希，详细的哈希存储在另外一个缓存中)
        /// </summary>
        [ProtoBuf.ProtoMember(38)]
        [DataMember]
        public string BankCardDetailsHASH { get; set; }

        [ProtoBuf.ProtoMember(39)]
        [DataMember]
        public string BankCardUser { get; set; }  

        [ProtoBuf.ProtoMember(40)]
        [DataMember]
        public string OtherBankCardUser { get; set; }

        [ProtoBuf.ProtoMember(41)]
        [DataMember]
        public string CardType { get; set; }  

        [ProtoBuf.ProtoMember(42)]
        [DataMember]
        public string OtherCardType { get; set; }

        [ProtoBuf.ProtoMember(43)]
        [DataMember]
        public string AgentName { get; set; }  

        [ProtoBuf.ProtoMember(44)]
        [DataMember]
        public string AgentPhone { get; set; }
        /// <summary>
        /// Has neither DataMember nor ProtoMember, so both serializers drop it and it reads false
        /// on any deserialized row; it only means something inside one process.
        /// </summary>
        public bool IsLast { get; set; }

        /// <summary>
        /// 交易发起人账卡是否存在身份
        /// </summary>
        [ProtoBuf.ProtoMember(45)]
        [DataMember]
        public bool IsSourceInPerson { get; set; }

        /// <summary>
        ///  交易对方账卡是否存在身份
        /// </summary>
        [ProtoBuf.ProtoMember(46)]
        [DataMember]
        public bool IsOtherInPerson { get; set; }

        /// <summary>
        /// 交易发起人账卡是否存在开户记录
        /// </summary>
        [ProtoBuf.ProtoMember(47)]
        [DataMember]
        public bool IsSourceInOpenAccount { get; set; }

        /// <summary>
        /// 交易对方账卡是否存在开户记录
        /// </summary>
        [ProtoBuf.ProtoMember(48)]
        [DataMember]
        public bool IsOtherInOpenAccount { get; set; }
        /// <summary>
        /// 交易描述
        /// </summary>

        [ProtoBuf.ProtoMember(49)]
        [DataMember]
        public string TradeDescribe { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, including those inherited from ImportBase. The
        /// fields declared here are value types or strings, so setting a property on the copy
        /// leaves the original unchanged. Any reference-typed field in ImportBase would still be
        /// shared by both objects.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    }

}
