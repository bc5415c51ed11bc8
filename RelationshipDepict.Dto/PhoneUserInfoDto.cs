namespace RelationshipDepict.Dto
{
    using System;

    /// <summary>
    /// This type is the owner record for a phone number. PhoneType, ZJRQ and Sj are nullable.
    /// Source, CreateTime and ModifyTime are not nullable, so a missing value reads as 0 or
    /// DateTime.MinValue.
    /// </summary>
    public class PhoneUserInfoDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 号码类型
        /// </summary>
        public int? PhoneType { get; set; }

        /// <summary>
        /// 号码
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 机主姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 归属地
        /// </summary>
        public string Attribution { get; set; }

        /// <summary>
        /// 证件号码
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 联系人电话
        /// </summary>
        public string ContactsPhone { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Contacts { get; set; }

        /// <summary>
        /// 联系人地址
        /// </summary>
        public string ContactsAddress { get; set; }

        /// <summary>
        /// 开通情况
        /// </summary>
        public string KTQX { get; set; }

        /// <summary>
        /// 装机日期
        /// </summary>
        public DateTime? ZJRQ { get; set; }

        /// <summary>
        /// 运营商类型
        /// </summary>
        public string OperatorsType { get; set; }

        /// <summary>
        /// imei号
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// imsi号
        /// </summary>
        public string IMSI { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime? Sj { get; set; }
        /// <summary>
        /// 数据来源
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 证件类型
        /// </summary>
        public string CardType { get; set; }


        /// <summary>
        /// CreateTime and ModifyTime have no default, unlike the sample-data types that use
        /// DateTime.Now. They remain DateTime.MinValue unless they are set.
        /// </summary>
        public DateTime CreateTime { get; set; }

        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 归属省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 归属市
        /// </summary>
        public string City { get; set; }
    }
}
