namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// Starts at 1, so 0 is an unnamed default.
    /// </summary>
    public enum EnExtractionSourceTypes
    {
        /// <summary>
        /// 话单数据
        /// </summary>
        PhoneData = 1,
        /// <summary>
        /// 银行数据
        /// </summary>
        BankData = 2,
        /// <summary>
        /// 电子邮件数据
        /// </summary>
        MailData = 3,
    }
}
