/*
 * Wraps one page of results of any type, together with its page number, page size and total count,
 * for DataContract and protobuf serialization.
 */
namespace RelationshipDepict.Dto
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ProtoBuf;
    /// <summary>
    /// Every closed generic type shares the protobuf name DataPaging. Count is the total, so 45
    /// items at a PageSize of 20 span 3 pages.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "DataPaging")]
    public class DataPaging<T>
    {
        /// <summary>
        /// 当前页数
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public int Page { get; set; }

        /// <summary>
        /// Page size.
        /// </summary>
        [ProtoMember(2)]
        [DataMember]
        public int PageSize { get; set; }

        /// <summary>
        /// Count的总数
        /// </summary>
        [ProtoMember(3)]
        [DataMember]
        public int Count { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        [ProtoMember(4)]
        [DataMember]
        public List<T> Data { get; set; }

    }
}
