namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 需要同步的对象：ModelContainer 按 Id 保存，按 OperationType 记录新增、修改、删除
    /// </summary>
    public interface ISynModel
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// 同步标识
        /// </summary>
        string SynID { get; }

        /// <summary>
        /// 操作类型，见 OperationType
        /// </summary>
        int OperationType { get; set; }

        /// <summary>
        /// 校验重名用的名称
        /// </summary>
        string ValidName { get; }

        /// <summary>
        /// 数据合并后通知界面刷新
        /// </summary>
        void UpdatePropertyChanged();
    }
}
