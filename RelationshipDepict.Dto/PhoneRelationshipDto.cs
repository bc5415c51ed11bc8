using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// One edge between two numbers. Source and Target are the own and the other party's numbers,
    /// and Number is the call count. Data holds the underlying call records. Nothing here keeps
    /// Number equal to Data.Count.
    /// </summary>
    [DataContract]
    ///<summary>PhoneRelationshipDto: </summary>
    public class PhoneRelationshipDto
    {
        /// <summary>
        /// 本方号码
        /// </summary>
        [DataMember]
        public string Source { get; set; }
        /// <summary>
        /// 对方号码
        /// </summary>
        [DataMember]
        public string Target { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        [DataMember]
        public String Content { get; set; }

        /// <summary>
        /// 通话数
        /// </summary>
        [DataMember]
        public int Number { get; set; }

        /// <summary>
        ///详细数据集合
        /// </summary>
        [DataMember]
        public List<PhoneDetailsDto> Data { get; set; }
    }
}
