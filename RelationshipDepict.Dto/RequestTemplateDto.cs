using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 下载模板请求参数Dto
    /// </summary>
    [DataContract]
    public class RequestTemplateDto:WepApiBaseDto
    {
        /// <summary>
        /// 模板id
        /// </summary>
        [DataMember]
        public List<string> Ids { get; set; }

        /// <summary>
        /// 最大的云端时间
        /// </summary>
        [DataMember]
        public string MaxCloudTime { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public string TemplateType { get; set; }

    }
}
