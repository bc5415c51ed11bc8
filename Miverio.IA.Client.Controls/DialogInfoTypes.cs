namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 对话窗体提示类型
    /// </summary>
    public enum DialogInfoTypes : byte
    {
        /// <summary>
        /// 通知提醒
        /// </summary>
        Notify = 1,
        /// <summary>
        /// 警告提醒
        /// </summary>
        Warning = 2,
        /// <summary>
        /// 错误提醒
        /// </summary>
        Error = 3
    }
}
