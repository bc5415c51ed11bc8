using ProtoBuf;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Bank account-opening row, carried under ProtoInclude 300. Tag 23 is skipped: do not reuse
    /// it, because old payloads could still contain it. OpenAccountDate and CloseAccountDate are
    /// non-nullable, so an account with no close date arrives as DateTime.MinValue, not null.
    /// Source here uses 1 for local and 2 for cloud, which differs from the Source codes in
    /// PersonDataDto and PhoneUserInfoDataDto. EqualHash is an int, so two different rows can share
    /// a value. Balance and UsableBalance are decimal and default to 0 when absent. Newtonsoft.Json
    /// is imported, but no member here uses its attributes.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "OpenAccountDataDto")]
    public class OpenAccountDataDto: ImportBase
    {
        /// <summary>
        /// 客户号
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string ClientNo { get; set; }

        /// <summary>
        /// 开户行
        /// </summary>
        [DataMember, ProtoMember(2)]
        public string BankName { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember, ProtoMember(3)]
        public string CardType { get; set; }

        /// <summary>
        /// 证件号码
        /// </summary>
        [DataMember, ProtoMember(4)]
        public string CardNo { get; set; }

        /// <summary>
        /// 户名
        /// </summary>
        [DataMember, ProtoMember(5)]
        public string AccountName { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        [DataMember, ProtoMember(6)]
        public string Account { get; set; }

        /// <summary>
        /// 帐户类型
        /// </summary>
        [DataMember, ProtoMember(7)]
        public string AccountType { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        [DataMember, ProtoMember(8)]
        public string Currency { get; set; }
        /// <summary>
        /// 账户余额
        /// </summary>
        [DataMember, ProtoMember(9)]
        public decimal Balance { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        [DataMember, ProtoMember(10)]
        public string AccountStatus { get;set; }
        /// <summary>
        /// 产品类型
        /// </summary>
        [DataMember, ProtoMember(11)]
        public string ProductType { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [DataMember, ProtoMember(12)]
        public string Phonenumber { get; set; }

        /// <summary>
        /// 开户方式
        /// </summary>
        [DataMember, ProtoMember(13)]
        public string OpenAccountType { get; set; }

        /// <summary>
        /// 开户时间
        /// </summary>
        [DataMember, ProtoMember(14)]
        public DateTime OpenAccountDate { get; set; }
        /// <summary>
        /// 销户时间
        /// </summary>
        [DataMember, ProtoMember(15)]
        public DateTime CloseAccountDate { get; set; }

        /// <summary>
        /// 代理人姓名
        /// </summary>
        [DataMember, ProtoMember(16)]
        public string AgentName { get; set; }

        /// <summary>
        /// 代理人电话
        /// </summary>
        [DataMember, ProtoMember(17)]
        public string AgentPhone { get; set; }

        /// <summary>
        /// 代理人证件号码
        /// </summary>
        [DataMember, ProtoMember(18)]
        public string AgencyCardNo { get; set; }   
        
        /// <summary>
        /// 代理人证件类型
        /// </summary>
        [DataMember, ProtoMember(19)]
        public string Agentidentificationtype { get; set; }

        /// <summary>
        /// 来源 1 本地导入 2云端
        /// </summary>
        [DataMember, ProtoMember(20)]
        public int Source { get; set; }

        /// <summary>
        /// 录入人
        /// </summary>
        [DataMember, ProtoMember(21)]
        public string Creator { get; set; }
        /// <summary>
        /// 录入时间
        /// </summary>
        [DataMember, ProtoMember(22)]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 是否重复的hash
        /// </summary>
        [DataMember, ProtoMember(24)]
        public int EqualHash { get; set; }

        /// <summary>
        /// 可用余额
        /// </summary>
        [DataMember, ProtoMember(25)]
        public decimal UsableBalance { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember, ProtoMember(26)]
        public string Remark { get; set; }


        /// <summary>
        /// 银行卡号
        /// </summary>
        [DataMember, ProtoMember(27)]
        public string BankCardNumber { get; set; }

        /// <summary>
        /// 归属地
        /// </summary>
        [DataMember, ProtoMember(28)]
        public string Attribution { get; set; }

        /// <summary>
        /// 卡种
        /// </summary>
        [DataMember, ProtoMember(29)]
        public string BankCardType { get; set; }
    }
}
