namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 连线类型
    /// </summary>
    public enum LinkTypeEnum
    {
        /// <summary>
        /// 人工连线
        /// </summary>
        手工 = 0,

        /// <summary>
        /// 通话关系
        /// </summary>
        通联 = 1,

        /// <summary>
        /// 资金往来
        /// </summary>
        资金 = 2,

        /// <summary>
        /// 自定义导入
        /// </summary>
        自定义 = 3,
    }
}
