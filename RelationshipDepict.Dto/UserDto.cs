using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// User record. Password and Salt travel together in this contract, so any code that sends one
    /// should also handle the other.
    /// </summary>
    [DataContract]
    public class UserDto
    {
        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public String Name { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        [DataMember]
        public String Account { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public String Password { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        [DataMember]
        public String Mobile { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        public Boolean Sex { get; set; }
        /// <summary>
        /// 有效性
        /// </summary>
        [DataMember]
        public Boolean IsEffective { get; set; }
        /// <summary>
        /// 用户备注
        /// </summary>
        [DataMember]
        public String Remark { get; set; }
        /// <summary>
        /// 盐值
        /// </summary>
        [DataMember]
        public String Salt { get; set; }
    }
}
