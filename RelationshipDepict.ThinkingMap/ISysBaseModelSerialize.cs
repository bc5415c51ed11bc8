namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 操作信号序列化接口
    /// </summary>
    public interface ISysBaseModelSerialize
    {
        /// <summary>
        /// 唯一ID
        /// </summary>
        string Id { get; set; }
        /// <summary>
        /// 获取序列化数据
        /// </summary>
        /// <param name="ignoreOperationType">是否进行操作</param>
        /// <returns></returns>
        object GetData(bool ignoreOperationType = false);
        /// <summary>
        /// 创建一个新的模型
        /// </summary>
        /// <returns></returns>
        ISysBaseModelSerialize CreateModel();
    }
}
