using System;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Carries a time-limited download link; UrlTime and UrlTimeOut bound when OssUrl may be used,
    /// so compare against UrlTimeOut before reuse.
    /// </summary>
    public class TemplateDownloadUrlDto
    {
        /// <summary>
        /// 服务器端范本数据ID
        /// </summary>
        public string ServerTemplateDataId { get; set; }
        /// <summary>
        /// oss数据下载URL
        /// </summary>
        public string OssUrl { get; set; }
        /// <summary>
        /// 范本类型
        /// </summary>
        public string TemplateType { get; set; }
        /// <summary>
        /// 当前范本数据云端更新时间
        /// </summary>
        public string CloudVersionTime { get; set; }
        /// <summary>
        /// 下载url 当前获取时间
        /// </summary>
        public DateTime UrlTime { get; set; }
        /// <summary>
        /// 下载url 失效时间
        /// </summary>
        public DateTime UrlTimeOut { get; set; }
    }
}
