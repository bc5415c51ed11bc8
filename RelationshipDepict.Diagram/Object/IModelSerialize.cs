namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 可序列化的图对象：给出保存图表时写入的数据
    /// </summary>
    public interface IModelSerialize
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 转换依赖实体
        /// </summary>
        /// <param name="ignoreOperationType">为真时返回的数据不带操作类型</param>
        object GetData(bool ignoreOperationType);
    }
}
