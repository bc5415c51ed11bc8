/*
 * Phone record reduced to its id and its number, held in Hm.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Serialized through DataContract, which writes Id and Hm only.
    /// </summary>
    [DataContract]
    public class PhoneSimpleDto
    {
        /// <summary>
        /// 主键Id
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        ///  手机号
        /// </summary>
        [DataMember, ProtoMember(2)]
        public string Hm { get; set; }
    }
}
