using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 特服号编辑
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "TeFuHaoDataDto")]
    public class TeFuHaoDataDto : ImportBase
    {
        /// <summary>
        /// 号码
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string Number { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        [DataMember, ProtoMember(2)]
        public string CompanyName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember, ProtoMember(3)]
        public string Remark { get; set; }
        /// <summary>
        /// 来源号码
        /// </summary>
        [DataMember, ProtoMember(4)]
        public string SourceNumber { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [DataMember, ProtoMember(5)]
        public string Type { get; set; }
    }
}
