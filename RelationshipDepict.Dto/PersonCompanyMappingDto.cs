using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 人员 - 企业 关联表
    /// </summary>
    [DataContract]
    public class PersonCompanyMappingDto : RelationshipDtoBase
    {
        /// <summary>
        /// 人员ID
        /// </summary>
        [DataMember]
        public string PersonID { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>
        [DataMember]
        public string CompanyID { get; set; }

        /// <summary>
        /// 内容 
        /// </summary>
        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// 职务
        /// </summary>
        [DataMember]
        public string Duty { get; set; }
    }
}
