using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 数据样例分析模板DTO
    /// </summary>
    [Serializable,DataContract]
    public class DataTemplateDto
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
        /// 模板名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 是否共享
        /// </summary>
        [DataMember]
        public bool IsShare { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        public string Creator { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        [DataMember]
        public string CreateName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }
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
        /// 模板来源，0 本地 1 云端
        /// </summary>
        [DataMember]
        public string Source { get; set; }
        /// <summary>
        /// 云端版本时间
        /// </summary>
        [DataMember]
        public DateTime? CloudVersionTime { get; set; }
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
}
