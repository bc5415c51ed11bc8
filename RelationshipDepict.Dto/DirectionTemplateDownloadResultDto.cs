namespace RelationshipDepict.Dto
{
    using System;

    /// <summary>
    /// This type holds a template download result. UrlTime and UrlTimeOut bound how long OssUrl can
    /// be used, and OssUrl may be rejected once UrlTimeOut has passed.
    /// </summary>
    public class DirectionTemplateDownloadResultDto
    {
        /// <summary>
        /// 样本概要id
        /// </summary>
        public string SampleSummaryId{ get; set; }
        /// <summary>
        /// 模板url
        /// </summary>
        public string OssUrl{ get; set; }

        /// <summary>
        /// 模板类型
        /// </summary>
        public string TemplateType { get; set; }
        /// <summary>
        /// 模板生成时间
        /// </summary>
        public DateTime CloudVersionTime{ get; set; }
        /// <summary>
        ///模板下载url生成时间
        /// </summary>
        public DateTime UrlTime { get; set; }

        /// <summary>
        /// 模板下载url超时时间
        /// </summary>
        public DateTime UrlTimeOut { get; set; }

        /// <summary>
        /// 结果来源查询数据id
        /// </summary>
        public string ClientSampleId { get; set; }
    }
}
