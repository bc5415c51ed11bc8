namespace RelationshipDepict.Import
{
    /// <summary>
    /// Values are explicit, so tab order in code may change without changing stored numbers.
    /// </summary>
    public enum BillTabTypes
    {
        /// <summary>
        /// 银行流水
        /// </summary>
        银行流水 = 0,
        /// <summary>
        /// 微信流水
        /// </summary>
        微信流水 = 1,
        /// <summary>
        /// 支付宝流水
        /// </summary>
        支付宝流水 = 2,
        /// <summary>
        /// 关联流水
        /// </summary>
        关联流水 = 3,
        /// <summary>
        /// 汇总分析
        /// </summary>
        汇总分析 = 4,
    }
}
