/*
 * Carries one imported WeChat registration row to the import service as an ImportBase. It holds
 * the account, the bound bank card and phone, bind and account states as text, the opening bank,
 * registration details, user name, remark and update time.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 微信（财付通）注册信息的一行，由 WXRegisterInfoImportHandler 生成。
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "WXRegisterInfoDto")]
    public class WXRegisterInfoDto : ImportBase
    {
        /// <summary>
        /// Protobuf reads these members by the numbers 1 to 12. Each number must stay fixed, and a
        /// new member takes 13 or above.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string Account { get; set; }

        [DataMember, ProtoMember(2)]
        public string BankCard { get; set; }

        [DataMember, ProtoMember(3)]
        public string BindPhone { get; set; }

        [DataMember, ProtoMember(4)]
        public string BindState { get; set; }

        [DataMember, ProtoMember(5)]
        public string Openbank { get; set; }

        [DataMember, ProtoMember(6)]
        public string ReCard { get; set; }

        /// <summary>
        /// Redate and UpdateDate are not nullable, so even a missing time has to be stored as some
        /// value.
        /// </summary>
        [DataMember, ProtoMember(7)]
        public DateTime Redate { get; set; }

        [DataMember, ProtoMember(8)]
        public string State { get; set; }

        [DataMember, ProtoMember(9)]
        public string UserName { get; set; }

        [DataMember, ProtoMember(10)]
        public string Remark { get; set; }

        [DataMember, ProtoMember(11)]
        public DateTime UpdateDate { get; set; }

        [DataMember, ProtoMember(12)]
        public int EqualHash { get; set; }
    }
}
