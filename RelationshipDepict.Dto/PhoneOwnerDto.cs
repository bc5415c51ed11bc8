using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Owner information for a phone number, listed inside PhoneDto.PhoneOwnerList. It is also a
    /// known type of RelationshipDtoBase, so it can be sent on its own in
    /// UpdateDiagramDto.UpdateObject. Source here is a string, unlike the int Source on PersonDto.
    /// </summary>
    [DataContract]
    ///<summary>PhoneOwnerDto: </summary>
    public class PhoneOwnerDto : RelationshipDtoBase
    {
        #region fields

        /// <summary>
        ///  号码
        /// </summary>
        [DataMember]
        public string Phone { get; set; }

        /// <summary>
        ///  姓名
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        [DataMember]
        public string Source { get; set; }

        /// <summary>
        ///  身份证
        /// </summary>
        [DataMember]
        public string IDCard { get; set; }

        /// <summary>
        ///  地址
        /// </summary>
        [DataMember]
        public string Address { get; set; }

        #endregion
    }
}
