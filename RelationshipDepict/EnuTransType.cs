/*
 * Enumerations for trade kinds, filter comparison operators, certificate types, account owner
 * types and account statuses. The last three carry DataContract, with EnumMember on each value, so
 * DataContractSerializer writes them by member name. Members without explicit values number upward
 * from 0.
 */
namespace RelationshipDepict
{
    /// <summary>
    /// 收支类型
    /// </summary>
    public enum EnuTradeType
    {
        正常收入,
        消费,
        存现,
        取现,
        转入,
        转出,

    }


    public enum OperatorTypes
    {
        包含,
        等于,
        大于,
        小于,
        不等于,
        不包含,
        等于空,
        不等于空
    }
    /// <summary>
    /// 证件类型
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum CertificateTypes
    {
        [System.Runtime.Serialization.EnumMember]
        身份证,
        [System.Runtime.Serialization.EnumMember]
        护照,
        [System.Runtime.Serialization.EnumMember]
        营业执照,
        /// <summary>
        /// 其他 is fixed at 9, so the values are 0, 1, 2 and 9, and 3 through 8 have no name.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        其他 = 9
    }

    /// <summary>
    /// 账号类型，主要是个人还是单位
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum OpenAccountTypes
    {
        [System.Runtime.Serialization.EnumMember]
        个人,
        [System.Runtime.Serialization.EnumMember]
        单位,
        [System.Runtime.Serialization.EnumMember]
        其他 = 9
    }

    /// <summary>
    /// 账户状态
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum AccountStatuss
    {
        /// <summary>
        /// Every value here is explicit, so reordering members keeps their numbers.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        正常 = 0,
        [System.Runtime.Serialization.EnumMember]
        销户 = 1,
        [System.Runtime.Serialization.EnumMember]
        冻结 = 2,
        [System.Runtime.Serialization.EnumMember]
        其他 = 9
    }
}
