using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 企业 - 企业 关联表
    /// </summary>
    [DataContract]
    public class CompanyMappingDto : RelationshipDtoBase
    {
        /// <summary>
        /// 企业ID
        /// </summary>
        [DataMember]
        public string CompanyID1 { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>
        [DataMember]
        public string CompanyID2 { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        [DataMember]
        public string Content { get; set; }
    }
}
