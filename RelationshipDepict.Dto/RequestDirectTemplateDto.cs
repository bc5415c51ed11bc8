using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 下载模板请求参数Dto
    /// </summary>
    [DataContract]
    public class RequestDirectTemplateDto:WepApiBaseDto
    {
        /// <summary>
        /// 账户ID
        /// </summary>
        [DataMember]
        public string AccountId { get; set; }
        
    }
}
