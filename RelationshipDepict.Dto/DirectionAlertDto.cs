/*
 * Reports an uploaded file's name and its upload time for DataContract serialization.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// UpLoadTime is non-nullable, so it defaults to DateTime.MinValue.
    /// </summary>
    [DataContract]
    public class DirectionAlertDto
    {
        /// <summary>
        /// 上传时间
        /// </summary>
        [DataMember]
        public DateTime UpLoadTime { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        [DataMember]
        public string FileName { get; set; }

    }
}
