namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;
    /// <summary>
    /// This type describes an uploaded file. Md5 can be compared to find repeated uploads.
    /// </summary>
    [DataContract]
    public partial class FileInfoDTO
    {     
        /// <summary>
        /// 上传文件路径
        /// </summary>
        [DataMember]
        public string Filepath { get; set; }

        /// <summary>
        /// 文件的MD5值
        /// </summary>
        [DataMember]
        public string Md5 { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [DataMember]
        public long Filesize { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 扩展名
        /// </summary>
        [DataMember]
        public string Extension { get; set; }

        /// <summary>
        /// 文件上传时间
        /// </summary>
        [DataMember]
        public DateTime Uploadtime { get; set; }
    }

    /// <summary>
    /// This type is a file description without a checksum. Content carries the file body as a
    /// string, so the sender and the receiver must agree on its encoding.
    /// </summary>
    [DataContract]
    public class FileInfoWithoutMD5Dto
    {
        /// <summary>
        /// 文件大小
        /// </summary>
        [DataMember]
        public long FileSize { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 扩展名
        /// </summary>
        [DataMember]
        public string Extension { get; set; }

        [DataMember]
        public string Content { get; set; }
    }
}
