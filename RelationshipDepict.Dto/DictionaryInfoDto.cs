using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 词典信息传输类
    /// </summary>
    [DataContract]
    public class DictionaryInfoDto
    {
        /// <summary>
        /// 编码
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        [DataMember]
        public decimal? Sort { get; set; }

        /// <summary>
        /// 词典类别编码
        /// </summary>
        [DataMember]
        public string TypeID { get; set; }

        /// <summary>
        /// 词典类别名称
        /// </summary>
        [DataMember]
        public string TypeName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 是否可用词典信息(已失效的词典信息不能在查询界面显示)
        /// </summary>
        [DataMember]
        public bool? IsEnabled { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        [DataMember]
        public bool? IsUse { get; set; }
    }
}
