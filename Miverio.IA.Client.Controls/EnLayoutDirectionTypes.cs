namespace Miverio.IA.Client.Controls
{
    /// <summary> 布局方向类型
    /// </summary>
    public enum EnLayoutDirectionTypes : byte
    {
        /// <summary> 从左往右
        /// </summary>
        LeftToRight = 1,

        /// <summary> 从上往下
        /// </summary>
        TopToBottom = 2
    }
}
