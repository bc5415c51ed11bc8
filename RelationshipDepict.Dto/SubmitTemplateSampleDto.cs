namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 提交样例请求参数Dto
    /// </summary>
    public class SubmitTemplateSampleDto: WepApiBaseDto
    {

        /// <summary>
        /// 账户ID
        /// </summary>
        public string AccountId { get; set; }

        /// <summary>
        /// 模板文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize { get; set; }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string FileExtention { get; set; }

        /// <summary>
        /// Oss的Etag
        /// </summary>
        public string OSSEtag { get; set; }

        /// <summary>
        /// Bucket上的Path
        /// </summary>
        public string OSSPath { get; set; }

        /// <summary>
        /// 模板类型，0 清单模板样例，1数据模板样例
        /// </summary>
        public string TemplateType { get; set; }

        /// <summary>
        /// 客户端关联样例汇总Id
        /// </summary>
        public string ClientSampleId { get; set; }


    }
}
