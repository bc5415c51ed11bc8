namespace RelationshipDepict.Import
{
    /// <summary>
    /// 其他 covers entries that are neither inbound nor outbound.
    /// </summary>
    public enum InOutTransTypes
    {
        /// <summary>
        /// 转入
        /// </summary>
        转入 = 0,
        /// <summary>
        /// 转出
        /// </summary>
        转出 = 1,
        /// <summary>
        /// 其他
        /// </summary>
        其他 = 2
    }
}
