namespace RelationshipDepict.Import
{
    /// <summary>
    /// Paired values such as 存现/取现 and 转入/转出 separate cash movement from transfers; the stored
    /// numbers must stay fixed.
    /// </summary>
    public enum EnuTradeType
    {
        /// <summary>
        /// 正常收入
        /// </summary>
        正常收入 = 0,

        /// <summary>
        /// 消费
        /// </summary>
        消费 = 1,

        /// <summary>
        /// 存现
        /// </summary>
        存现 = 2,

        /// <summary>
        /// 取现
        /// </summary>
        取现 = 3,

        /// <summary>
        /// 转入
        /// </summary>
        转入 = 4,

        /// <summary>
        /// 转出
        /// </summary>
        转出 = 5
    }
}
