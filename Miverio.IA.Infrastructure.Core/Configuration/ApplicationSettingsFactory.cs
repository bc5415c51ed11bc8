/*
 * Builds an ApplicationSettings from the configuration file's appSettings section.
 */
using System.Configuration;

namespace Miverio.IA.Infrastructure.Core.Configuration
{
    /// <summary>
    /// 程序设置（配置文件 appSettings）。
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>主站地址（appSettings 的 MainWebSite）</summary>
        public string MainWebSite { get; set; }
    }

    public static class ApplicationSettingsFactory
    {
        public static ApplicationSettings GetApplicationSettings()
        {
            // The configuration is read on every call; a missing MainWebSite key leaves the
            // property null.
            return new ApplicationSettings
            {
                MainWebSite = ConfigurationManager.AppSettings["MainWebSite"]
            };
        }
    }
}
