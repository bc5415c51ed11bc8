/*
 * Sets the application's look and culture at startup. It applies Telerik's Windows8 theme and a
 * localization manager, merges three XAML resource dictionaries into the application resources,
 * and then copies font, size and accent-color resources from them into the Windows8 palette.
 * Finally it gives the calling thread a zh-CN culture with a yyyy-MM-dd short date pattern. The
 * palette step must run after the merges, because its FindResource keys come from those
 * dictionaries.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Themes.Localization;

namespace Miverio.IA.Client.Themes
{
    /// <summary>
    /// 主题管理类
    /// </summary>
    public class ThemeController
    {
        /// <summary>
        /// 加载皮肤
        /// </summary>
        /// <param name="app">Application对象</param>
        /// <param name="themeName">主题皮肤类型</param>
        public static void LoadTheme(System.Windows.Application app, ThemeTypes themeName = ThemeTypes.DefaultTheme)
        {
            StyleManager.ApplicationTheme = new Windows8Theme();

            //本地化
            LocalizationManager.Manager = new ThemeLocalizationManager();

            //加载皮肤资源
            var rd = new ResourceDictionary { Source = new Uri(string.Format("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/{0}/Styles/Generic.xaml", themeName), UriKind.Absolute) };
            // The enum name becomes the folder name in the URI, so DefaultTheme loads
            // .../DefaultTheme/Styles/Generic.xaml. Each call appends again, and a later merged
            // dictionary wins on duplicate keys.
            app.Resources.MergedDictionaries.Add(rd);

            //加载telerik控件皮肤
            var rdTelerik = new ResourceDictionary { Source = new Uri("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Controls/Themes/TelerikRadGridView.xaml", UriKind.Absolute) };
            app.Resources.MergedDictionaries.Add(rdTelerik);

            // Unlike the two absolute pack URIs above, this one is relative.
            var rd4 = new ResourceDictionary { Source = new Uri("/RelationshipDepict;component/RelationshipDepict/Themes/Generic.xaml", UriKind.Relative) };
            app.Resources.MergedDictionaries.Add(rd4);

            // FindResource throws if the key is in none of the merged dictionaries.
            Windows8Palette.Palette.FontFamily = new System.Windows.Media.FontFamily(app.FindResource("Tortavio_FontFamily_Default").ToString());
            // double.Parse uses the thread's culture before the zh-CN switch below.
            Windows8Palette.Palette.FontSize = double.Parse(app.FindResource("Tortavio_FontSize_Default").ToString());
            Windows8Palette.Palette.AccentColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(app.FindResource("Tortavio_Color_Primary").ToString());

            // 设置系统更新时间格式
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            // The clone is a writable copy, so its DateTimeFormat can be changed on the next line.
            System.Threading.Thread.CurrentThread.CurrentCulture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            // This only affects the current thread.
            System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
            System.Threading.Thread.CurrentThread.CurrentUICulture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentUICulture.Clone();
            // Same pattern as the culture above, applied to the UI culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
        }
    }
}
