/*
 * A WeChat account in a case: its number and name, the linked person id, the actual user and a
 * remark. Its DataContract members are written under their own names.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 案件下的微信账户(由导入的微信账单生成)
    /// </summary>
    [DataContract]
    public class WXAccountDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public string AccountNumber { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string PersonID { get; set; }

        /// <summary>
        /// 实际使用人
        /// </summary>
        [DataMember]
        public string ActualUser { get; set; }

        [DataMember]
        public string Remark { get; set; }
    }
}
