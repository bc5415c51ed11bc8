using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Themes.Localization
{
    /// <summary>
    /// Telerik控件本地化：未列出的键取控件自带的文字
    /// </summary>
    public class ThemeLocalizationManager : LocalizationManager
    {
    }
}
