using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Only members marked DataMember are serialized by the data contract serializer, including
    /// those inherited from WepApiBaseDto if it is a data contract.
    /// </summary>
    [DataContract]
    public class TemplateUploadDto : WepApiBaseDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        [DataMember]
        public string FileName { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        [DataMember]
        public int FileSize { get; set; }
        /// <summary>
        /// 文件MD5
        /// </summary>
        [DataMember]
        public string MD5 { get; set; }
        /// <summary>
        /// 上传时间
        /// </summary>
        [DataMember]
        public DateTime? UpLoadTime { get; set; }
        /// <summary>
        /// 上传人
        /// </summary>
        [DataMember]
        public string UpLoader { get; set; }
    }
}
