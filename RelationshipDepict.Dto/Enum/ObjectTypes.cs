/*
 * Numbers object kinds 0 to 8: three kinds of transaction flow, three kinds of account, then
 * person, organisation and archive. 银行流水 is 0, which is also what an unset value reads as.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    /// <summary>
    ///     画布元素类型
    /// </summary>
    public enum ObjectTypes
    {
        /// <summary>
        ///     银行流水
        /// </summary>
        [EnumMember]
        银行流水 = 0,

        [EnumMember]
        微信流水 = 1,

        [EnumMember]
        支付宝流水 = 2,

        [EnumMember]
        银行账号 = 3,

        [EnumMember]
        微信账号 = 4,

        [EnumMember]
        支付宝账号 = 5,

        [EnumMember]
        人员 = 6,

        [EnumMember]
        组织 = 7,

        [EnumMember]
        档案 = 8,
    }
}
