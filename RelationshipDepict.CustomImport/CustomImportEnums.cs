namespace RelationshipDepict.CustomImport
{
    /// <summary>
    /// 自定义导入的映射模型
    /// </summary>
    public enum CustomModelType
    {
        /// <summary>
        /// 实体：每行一个对象
        /// </summary>
        Entity = 0,

        /// <summary>
        /// 一对一关系：每行一个源对象、一个目标对象和它们之间的连线
        /// </summary>
        OneToOne = 1,

        /// <summary>
        /// 一对多关系
        /// </summary>
        OneToMany = 2,
    }

    /// <summary>
    /// 连线描述的来源
    /// </summary>
    public enum LinkRemarkType
    {
        /// <summary>
        /// 空白
        /// </summary>
        Empty = 0,

        /// <summary>
        /// 固定文字
        /// </summary>
        Text = 1,

        /// <summary>
        /// 取自列
        /// </summary>
        MultiColumn = 2,

        /// <summary>
        /// 发生次数
        /// </summary>
        Count = 3,
    }
}
