namespace RelationshipDepict
{
    /// <summary>
    /// 账单模式
    /// </summary>
    public enum BillModes
    {
        /// <summary>
        /// Two modes only; anything other than deposit/withdrawal falls to the second.
        /// </summary>
        存入支出,
        其他模式
    }

    /// <summary>
    /// 账单tab类型
    /// </summary>
    public enum BillTabTypes
    {
        银行流水,
        微信流水,
        支付宝流水,
        关联流水,
        汇总分析
    }
}
