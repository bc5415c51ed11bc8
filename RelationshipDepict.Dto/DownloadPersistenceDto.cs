/*
 * Describes one pending download as a serializable record: the requesting user, the stored
 * object's key, the URL to fetch, when it was created and by when it should finish, with
 * ObjectType held as a raw signed byte rather than the enum type.
 */
using System;
using System.Runtime.Serialization;
namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Opt-in contract: only properties marked DataMember are serialized, and every property here
    /// has one.
    /// </summary>
    [DataContract]
    public class DownloadPersistenceDto
    {
        [DataMember]
        public string Id { get; set; }


        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// 对应文件Guid
        /// </summary>
        [DataMember]
        public string ObjectKey { get; set; }

        /// <summary>
        /// 下载路径
        /// </summary>
        [DataMember]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 应下载完成时间
        /// </summary>
        [DataMember]
        public DateTime Deadline { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 对应Enum.DownloadPersistenceEnum
        /// </summary>
        [DataMember]
        public sbyte ObjectType { get; set; }

    }
}
