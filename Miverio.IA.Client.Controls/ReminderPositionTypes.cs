namespace Miverio.IA.Client.Controls
{
    /// <summary> 提醒符号位置类型
    /// </summary>
    public enum ReminderPositionTypes : byte
    {
        /// <summary> 折叠
        /// </summary>
        Collapsed = 0,

        /// <summary> 悬浮
        /// </summary>
        Suspension = 1,

        /// <summary> 文本下方
        /// </summary>
        UnderText = 2,

        /// <summary> 文本后面
        /// </summary>
        AfterText = 3
    }
}
