using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 人员 - 企业表
    /// </summary>
    [DataContract]
    public class CompanyOrganizeDto : RelationshipDtoBase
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
        /// 职位
        /// </summary>
        [DataMember]
        public string Duty { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [DataMember]
        public int Sort { get; set; }
    }
}
