/*
 * Defines routed commands for the whole application. Each is created once as a static read-only
 * property owned by GlobalCommands, so any view can bind to it and handle it through
 * CommandBindings anywhere in the WPF element tree.
 */
using System.Windows.Input;

namespace Miverio.IA.Client.Common
{
    public static class GlobalCommands
    {
        /// <summary>
        /// RoutedUICommand takes the display text first, then the command name, then the owner
        /// type.
        /// </summary>
        public static RoutedUICommand OpenPurchaseInfoCommand { get; } = new RoutedUICommand("试用模式按钮", "OpenPurchaseInfoCommand", typeof(GlobalCommands));
        public static RoutedUICommand FreeToUpdateVIPCommand { get; } = new RoutedUICommand("免费使用模式按钮", "FreeToUpdateVIPCommand", typeof(GlobalCommands));
        public static RoutedUICommand GetNewestVersionCommand { get; } = new RoutedUICommand("获取最新版本按钮", "GetNewestVersionCommand", typeof(GlobalCommands));
        /// <summary>
        /// Clear and Close are plain RoutedCommands with no display text.
        /// </summary>
        public static RoutedCommand Clear { get; } = new RoutedCommand("Clear", typeof(GlobalCommands));
        public static RoutedCommand Close { get; } = new RoutedCommand("Close", typeof(GlobalCommands));
        public static RoutedUICommand ShowPersonInfoCommand { get; } = new RoutedUICommand("显示人员详情按钮", "ShowPersonInfoCommand", typeof(GlobalCommands));
        public static RoutedUICommand ShowOpenAccountCommand { get; } = new RoutedUICommand("显示开户详情按钮", "ShowOpenAccountCommand", typeof(GlobalCommands));
        public static RoutedUICommand ShowOpenPhoneNumberCommand { get; } = new RoutedUICommand("显示手机信息按钮", "ShowOpenPhoneNumberCommand", typeof(GlobalCommands));
    }
}
