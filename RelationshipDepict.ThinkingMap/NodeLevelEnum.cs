namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 节点级别类型
    /// 中心节点 一级节点 二级节点 自由节点(备用)
    /// </summary>
    public enum NodeLevelEnum
    {
        /// <summary>
        /// 顶级节点
        /// </summary>
        Root = 0,

        /// <summary>
        /// 一级节点
        /// </summary>
        First = 1,

        /// <summary>
        /// 普通节点
        /// </summary>
        Normal = 2,

        /// <summary>
        /// 自由节点
        /// </summary>
        Freedom,

        /// <summary>
        /// 一级虚拟节点
        /// </summary>
        Virtual,
        /// <summary>
        /// 概要
        /// </summary>
        Outline
    }
}
