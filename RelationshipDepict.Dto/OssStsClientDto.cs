using System;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Oss sts 授权对象
    /// </summary>
    public class OssStsClientDto
    {
        /// <summary>
        /// 授权id
        /// </summary>
        public string AccessKeyId { get; set; }
         /// <summary>
        /// 授权秘钥
        /// </summary>
        public string AccessKeySecret { get; set; }
        /// <summary>
        /// 授权token
        /// </summary>
        public string SecurityToken { get; set; }
        /// <summary>
        /// 终端节点
        /// </summary>
        public string EndPoint { get; set; }
        /// <summary>
        /// 桶名
        /// </summary>
        public string BucketName { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime DeadlineTime { get; set; }
    }

}
