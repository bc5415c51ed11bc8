namespace Miverio.IA.Client.Themes
{
    /// <summary>
    /// 主题皮肤类型；名称即皮肤资源所在目录名（{名称}/Styles/Generic.xaml）
    /// </summary>
    public enum ThemeTypes
    {
        /// <summary>
        /// 默认皮肤
        /// </summary>
        DefaultTheme,

        /// <summary>
        /// 默认灰色皮肤
        /// </summary>
        DefaultGray
    }
}
