using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 号码使用人：一个人员(或可能使用人，或无名)与其名下的银行卡/电话号码
    /// </summary>
    [DataContract]
    public class AnalyCardUserDto
    {
        /// <summary>
        /// 人员ID(可能使用人与无名项为空)
        /// </summary>
        [DataMember]
        public string PersonId { get; set; }

        /// <summary>
        /// 人员名称(无关联人员也无可能使用人时为空)
        /// </summary>
        [DataMember]
        public string PersonName { get; set; }

        /// <summary>
        /// 人员图标
        /// </summary>
        [DataMember]
        public string PersonIcon { get; set; }

        /// <summary>
        /// 人员照片
        /// </summary>
        [DataMember]
        public string PersonPhoto { get; set; }

        /// <summary>
        /// 名下号码
        /// </summary>
        [DataMember]
        public List<AnalyCardDto> CardList { get; set; }
    }
}
