namespace Miverio.IA.Client.Controls
{

    /// <summary> 
    /// 对话结果类型
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// 操作成功
        /// </summary>
        Success = 0 ,

        /// <summary>
        /// 操作失败
        /// </summary>
        Failed = 1 ,

        /// <summary>
        /// 关闭操作框
        /// </summary>
        None = 2
    }
}
