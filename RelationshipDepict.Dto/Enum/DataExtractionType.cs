namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 数据提取类型
    /// </summary>
    public enum DataExtractionType
    {
        /// <summary>
        /// 手机提取
        /// </summary>
        Phone = 1,

        /// <summary>
        /// 银行提取
        /// </summary>
        BANKBILL = 2,

        /// <summary>
        /// 电子邮件流水
        /// </summary>
        EMAIL = 3,

        /// <summary>
        /// 手工数据提取
        /// </summary>
        MANUAL = 4
    }
}
