using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 模板下载Dto
    /// </summary>
    [DataContract]
    public class TemplateDownloadDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        
        /// <summary>
        /// 模板类型，1 手机卡 2交易流水 3 行政区基站 4 手机号码 5 银行帐号 6 车辆 7 邮寄地址 8账户
        /// </summary>
        [DataMember]
        public int TemplateType { get; set; }
        
        /// <summary>
        /// 下载地址
        /// </summary>
        [DataMember]
        public string Url { get; set; }
        
        /// <summary>
        /// 下载地址生成时间
        /// </summary>
        [DataMember]
        public DateTime UrlTime { get; set; }

        /// <summary>
        /// 下载地址超时时间
        /// </summary>
        [DataMember]
        public DateTime UrlTimeOut { get; set; }

        /// <summary>
        /// 云端版本时间
        /// </summary>
        [DataMember]
        public DateTime CloudVersionTime { get; set; }

        /// <summary>
        /// 客户端关联的样例Id
        /// </summary>
        [DataMember]
        public string ClientSampleId { get; set; }

        /// <summary>
        /// 下载状态 1 不需要下载 2 新发现需要下载 3 需要更新  4 更新下载成功 5 新增下载成功
        /// </summary>
        [DataMember]
        public int DownloadStatue { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        [DataMember]
        public string TemplateName { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [DataMember]
        public string Remark { get; set; }


        /// <summary>
        /// 样例文件二进制
        /// </summary>
        [DataMember]
        public byte[] Content { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        public string Creator { get; set; }

     
        /// <summary>
        /// 来源文件名
        /// </summary>
        [DataMember]
        public string Origin { get; set; }

        /// <summary>
        /// 用户所属行政区省级编码
        /// </summary>
        [DataMember]
        public string Area { get; set; }
    }

    /// <summary>
    /// 模板样例下载的表
    /// </summary>
    public class TemplateDownloadResultDto
    {
        /// <summary>
        /// 样例Id
        /// </summary>
        public string SampleSummaryId { get; set; }

        /// <summary>
        /// oss访问路径
        /// </summary>
        public string OssUrl { get; set; }

        /// <summary>
        /// 云端版本时间
        /// </summary>
        public DateTime CloudVersionTime { get; set; }
        /// <summary>
        /// 下载地址生成日期
        /// </summary>
        public DateTime UrlTime { get; set; }

        /// <summary>
        /// oss Url 超时时间
        /// </summary>
        public DateTime UrlTimeOut { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName { get; set; }
    }
}
