using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 使用人名下的一个银行卡/电话号码
    /// </summary>
    [DataContract]
    public class AnalyCardDto
    {
        /// <summary>
        /// 号码
        /// </summary>
        [DataMember]
        public string Number { get; set; }

        /// <summary>
        /// 是否实际使用人(号码关联到该人员档案)；否则为可能使用人
        /// </summary>
        [DataMember]
        public bool IsActualUser { get; set; }
    }
}
