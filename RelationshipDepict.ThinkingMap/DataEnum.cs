namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 数据来源枚举
    /// </summary>
    public enum DataEnum
    {
        /// <summary>
        /// 无
        /// </summary>
        无,

        /// <summary>
        /// 主题
        /// </summary>
        主题,

        /// <summary>
        /// 人员
        /// </summary>
        人员,

        /// <summary>
        /// 企业
        /// </summary>
        企业,
    }
}
