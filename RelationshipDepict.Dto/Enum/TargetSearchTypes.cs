using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 目标查询类型
    /// </summary>
    [DataContract]
    public enum TargetSearchTypes
    {
        /// <summary>
        /// The EnumMember attribute sits before the doc comment. Values run 0 to 2, and an unset
        /// field reads as Person.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// 人
        /// </summary>
        Person = 0,

        [EnumMember]
        /// <summary>
        /// 手机号
        /// </summary>
        Phone = 1,

        [EnumMember]
        /// <summary>
        /// 银行账号
        /// </summary>
        BankCard = 2
    }
}
