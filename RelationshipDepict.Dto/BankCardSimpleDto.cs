/*
 * Pairs a record Id with an account number for lightweight transfer.
 */
namespace RelationshipDepict.Dto
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Declares ProtoMember tags but no ProtoContract on the class.
    /// </summary>
    [DataContract]
    public class BankCardSimpleDto
    {
        /// <summary>
        /// 唯一id
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string AccountNumber { get; set; }
    }
}
