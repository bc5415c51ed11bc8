/*
 * Links one bank card number to the names of its holders and a likely user, for transfer through
 * DataContract serialization.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class BankCardUserDto
    {
        /// <summary>
        /// Lacks DataMember, so it is not serialized.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 银行卡账号
        /// </summary>
        [DataMember]
        public string BankCardNO { get; set; }

        /// <summary>
        /// 持卡人集合
        /// </summary>
        [DataMember]
        public string PersonNameList { get; set; }

        /// <summary>
        /// 可能持卡人
        /// </summary>
        [DataMember]
        public string MaybeUser { get; set; }
    }
}
