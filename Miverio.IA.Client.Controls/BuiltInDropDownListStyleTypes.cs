namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 内置下拉列表样式类型
    /// </summary>
    public enum BuiltInDropDownListStyleTypes : byte
    {
        /// <summary>
        /// White background, black text. Members are numbered from 1, so 0 is not a named value.
        /// </summary>
        WhiteBackground_BlackForeground = 1,

        /// <summary>
        /// 边框（蓝）文字（蓝）
        /// </summary>
        ThemeStroke_ThemeForeground = 2,
    }
}
