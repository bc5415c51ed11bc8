namespace RelationshipDepict.Import
{
    /// <summary>
    /// 收支模式枚举
    /// </summary>
    public enum BillModes
    {
        /// <summary>
        /// 存入支出模式
        /// </summary>
        存入支出 = 0,
        /// <summary>
        /// 其他模式
        /// </summary>
        其他模式 = 1,
    }
}
