using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Target counts plus their lists. The counts are separate fields, so nothing here keeps
    /// PersonCount equal to Persons.Count. A list left null still serializes, while its count can
    /// be non-zero.
    /// </summary>
    [DataContract]
    public class TargetObjectStatisticsDto
    {
        /// <summary>
        /// 人员数量;
        /// </summary>
        [DataMember]
        public int PersonCount { get; set; }

        /// <summary>
        /// 机构数量;
        /// </summary>
        [DataMember]
        public int CompanyCount { get; set; }
        /// <summary>
        /// 电话数量;
        /// </summary>
        [DataMember]
        public int PhoneCount { get; set; }

        /// <summary>
        /// 银行卡数量;
        /// </summary>
        [DataMember]
        public int BankCardCount { get; set; }

        /// <summary>
        /// 人员信息;
        /// </summary>
        [DataMember]
        public List<PersonDto> Persons { get; set; }

        /// <summary>
        /// 机构信息;
        /// </summary>
        [DataMember]
        public List<CompanyDto> Companys { get; set; }
        /// <summary>
        /// 电话信息;
        /// </summary>
        [DataMember]
        public List<PhoneDto> Phones { get; set; }

        /// <summary>
        /// 银行卡信息;
        /// </summary>
        [DataMember]
        public List<BankCardDto> BankCards { get; set; }
    }
}
