namespace RelationshipDepict
{
    /// <summary>
    /// 节点类型
    /// </summary>
    public enum WXRelationNodeType
    {
        好友,
        群
    }

    /// <summary>
    /// 查询方式
    /// </summary>
    public enum WXRelationSearchMode
    {
        /// <summary>
        /// Listed in order of increasing search depth.
        /// </summary>
        直接关联关系,
        间接关联关系,
        深度关联关系,
    }
}
