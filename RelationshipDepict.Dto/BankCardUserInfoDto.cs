namespace RelationshipDepict.Dto
{
    using System;

    /// <summary>
    /// This type is the account owner record from a bank. BankCardType is a string code: 0
    /// personal, 1 corporate, 3 citizen card, 4 social security card. Code 2 is not listed.
    /// </summary>
    public class BankCardUserInfoDto
    {
        /// <summary>
        /// 客户号
        /// </summary>
        public string ClientNo { get; set; }

        /// <summary>
        /// 银行名称
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// 卡类型0个人账户卡、1对公账户、3市民卡、4社保卡
        /// </summary>
        public string BankCardType { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        public string CardType { get; set; }

        /// <summary>
        /// 证件号码
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 户名
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 银行卡号
        /// </summary>
        public string BankCardNumber { get; set; }

        /// <summary>
        /// 账户性质
        /// </summary>
        public string AccountType { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public string currency { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        public double Balance { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        public string AccountStatus { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductType { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Phonenumber { get; set; }

        /// <summary>
        /// 开户方式
        /// </summary>
        public string OpenaccountType { get; set; }

        /// <summary>
        /// 归属地
        /// </summary>
        public string Attribution { get; set; }

        /// <summary>
        /// 开户时间
        /// </summary>
        public DateTime OpenaccountDate { get; set; }

        /// <summary>
        /// 销户时间
        /// </summary>
        public DateTime CloseAccountDate { get; set; }

        /// <summary>
        /// 代理人姓名
        /// </summary>
        public string AgentName { get; set; }

        /// <summary>
        /// 代理人手机号
        /// </summary>
        public string AgentPhone { get; set; }

        /// <summary>
        /// 代理人证件号码
        /// </summary>
        public string AgencyCardNo { get; set; }

        /// <summary>
        /// 代理人证件类型
        /// </summary>
        public string AgentIdentificationType { get; set; }

        public int? Source { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        ///创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// Each new instance gets a fresh GUID string. Deserialization or assignment replaces it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
    }
}
