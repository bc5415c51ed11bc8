/*
 * Person reduced to its id and name.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Serialized through DataContract, which writes only the two DataMember properties.
    /// </summary>
    [DataContract]
    public class PersonSimpleDto
    {
        /// <summary>
        /// 人员Id
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        /// 人员姓名
        /// </summary>
        [DataMember, ProtoMember(2)]
        public string Name { get; set; }

    }
}
