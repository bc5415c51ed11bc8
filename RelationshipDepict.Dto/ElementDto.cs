using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 要素
    /// </summary>
    [DataContract]
    public class ElementDto : RelationshipDtoBase
    {
        /// <summary>
        /// 人员Id
        /// </summary>
        [DataMember]
        public string PersonID { get; set; }

        /// <summary>
        /// 要素类型
        /// </summary>
        [DataMember]
        public string ETypeID { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public string EType { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string EName { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        [DataMember]
        public string EValue { get; set; }

        /// <summary>
        /// 是否是归档数据
        /// </summary>
        [DataMember]
        public int IsArchives { get; set; }

        /// <summary>
        /// 要素Id
        /// </summary>
        [DataMember]
        public string EId { get; set; }
        /// <summary>
        /// 是否布控
        /// </summary>
        [DataMember]
        public int Isfollow { get; set; }
    }
}
