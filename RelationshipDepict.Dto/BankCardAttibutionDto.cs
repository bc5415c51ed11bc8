/*
 * Describes where a bank card belongs, with its bank name, card type, province, region and
 * attribution text. It is serialized by DataContractSerializer and by protobuf-net under the name
 * BankCardAttibutionDto.
 */
namespace RelationshipDepict.Dto
{
    using ProtoBuf;
    using System.Runtime.Serialization;
    /// <summary>
    /// The fields match BankAttributionDto except that this type has no Id; tags 1 to 5 must stay
    /// fixed for stored data.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "BankCardAttibutionDto")]
    public class BankCardAttibutionDto
    {
        /// <summary>
        /// 银行名
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string BankName { get; set; }

        /// <summary>
        /// 卡类型
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string BankCardType { get; set; }

        /// <summary>
        /// 省份（市）
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string Province { get; set; }

        /// <summary>
        ///区 
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public string Region { get; set; }

        /// <summary>
        /// 归属
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public string Attribution { get; set; }
    }
}
