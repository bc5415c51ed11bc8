namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 内置按钮样式类型
    /// </summary>
    public enum BuiltInButtonStyleTypes : byte
    {
        /// <summary>
        /// 默认样式，蓝色背景 白色文字
        /// </summary>
        ThemeBackground_WhiteForeground = 1,
        /// <summary>
        /// 白色背景，黑色文字
        /// </summary>
        WhiteBackground_BlackForeground = 2,
        /// <summary>
        /// 边框（蓝）文字（蓝）
        /// </summary>
        ThemeStroke_ThemeForeground = 3,
        /// <summary>
        /// 透明背景
        /// </summary>
        TransparentBackground = 4,
        /// <summary>
        /// 白色背景，蓝色文字
        /// </summary>
        WhiteBackground_ThemeForeground = 5,
    }
}
