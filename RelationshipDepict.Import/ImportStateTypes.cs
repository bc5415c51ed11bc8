namespace RelationshipDepict.Import
{
    /// <summary>
    /// 导入状态枚举
    /// </summary>
    public enum ImportStateTypes
    {
        /// <summary>
        /// 未开始导入
        /// </summary>
        未开始导入 = 0,

        /// <summary>
        /// 开始导入
        /// </summary>
        开始导入 = 1,

        /// <summary>
        /// 取消导入
        /// </summary>
        取消导入 = 2,

        /// <summary>
        /// 完成导入
        /// </summary>
        完成导入 = 3,

        /// <summary>
        /// 继续导入
        /// </summary>
        继续导入 = 4,

        /// <summary>
        /// 单一开始导入
        /// </summary>
        单一开始导入 = 5
    }
}
