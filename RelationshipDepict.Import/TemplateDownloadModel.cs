using System;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// The download link is valid only between UrlTime and UrlTimeOut. Content holds the bytes once
    /// downloaded. Unlike TemplateModel, this class is not marked Serializable.
    /// </summary>
    public class TemplateDownloadModel
    {
        public string Id { get; set; }

        public string TemplateType { get; set; }

        /// <summary>
        /// 只是给模板用的 模板下载连接
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 连接有效期起始时间
        /// </summary>
        public DateTime UrlTime { get; set; }

        /// <summary>
        /// 连接失效时间
        /// </summary>
        public DateTime UrlTimeOut { get; set; }

        /// <summary>
        /// 云端模板修改日期
        /// </summary>
        public DateTime CloudVersionTime { get; set; }

        /// <summary>
        /// 专案ID
        /// </summary>
        public string ClientSampleId { get; set; }

        /// <summary>
        /// 下载状态
        /// </summary>
        public int DownloadStatue { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// 模板说明
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 二进制正文 此处关联 文件下载后的 正文
        /// </summary>
        public byte[] Content { get; set; }
        public string Creator { get; set; }

        public string FilePath { get; set; }

        public string Origin { get; set; }

        public string Area { get; set; }
    }
}
