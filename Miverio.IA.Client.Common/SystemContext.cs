/*
 * Holds static state for the whole application: the main window and view-model, the proxy factory,
 * the current user, product license data, icon resources and the currently opened task. It also
 * exposes hooks that other modules fill in: AppClosingEvent, GoBackHomeEvent and
 * AppDataChangedEvent. Nothing enforces an order of initialization. User, MainWindow and
 * ProxyFactory stay null until they are assigned.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using System;
using System.Windows;

namespace Miverio.IA.Client.Common
{
    public class SystemContext
    {
        /// <summary>
        /// 如果对方返回null或true，则退出，如果返回false则不退出
        /// </summary>
        public static Func<object, bool?> AppClosingEvent;
        /// <summary>
        /// With no handler the answer is true, which allows the exit. If several handlers are
        /// combined, only the last one's return value counts.
        /// </summary>
        public static bool? AppClosing(object arg)
        {
            if (AppClosingEvent == null)
            {
                return true;
            }
            return AppClosingEvent(arg);
        }
        public static Window MainWindow { get; set; }
        public static HViewModelBase MainViewModel { get; set; }

        public static IProxyFactory ProxyFactory { get; set; }

        /// <summary>
        /// This is a public field, not an event, so any code can replace the handler or invoke it
        /// directly. GoBackHome tolerates a null handler.
        /// </summary>
        public static Action GoBackHomeEvent;
        public static void GoBackHome()
        {
            GoBackHomeEvent?.Invoke();
        }

        public static event Action<UserStatueExecuteEnum> AppDataChangedEvent;
        /// <summary>
        /// User对象的某个属性发生变化
        /// </summary>
        public static void AppDataChanged(UserStatueExecuteEnum @enum)
        {
            // With no subscribers the notification is simply dropped.
            if (AppDataChangedEvent == null)
            {
                return;
            }
            AppDataChangedEvent(@enum);
        }
        /// <summary>
        /// 键值对资源
        /// </summary>
        public static ResourceDictionary IconResource { get; set; } = new ResourceDictionary();
        /// <summary>
        /// 授权许可信息
        /// </summary>
        public static ProductInfo Product { get; set; } = new ProductInfo();

        /// <summary>
        /// 用户信息
        /// </summary>
        public static AppUserInfo User { get; set; }

        /// <summary>
        /// 机器码
        /// </summary>
        public static string MachineCode { get; set; }

        /// <summary>
        /// 授权版本
        /// </summary>
        public static int GrantVersion { get; set; }

        /// <summary>
        /// 检查授权信息的时间间隔，单位秒
        /// </summary>
        public static int CheckGrantInterval = 60;

        /// <summary>
        /// 超级密码，用于无网络连接时的授权
        /// </summary>
        public static string SuperPassword { get; set; }

        /// <summary>
        /// A new Guid is generated for each process run, so the token differs between sessions.
        /// </summary>
        public static MessageToken MessageKey = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 当前打开的案件Id
        /// </summary>
        public static string CurrentOpenedTaskId { get; set; }
        public static string CurrentOpenedTaskName { get; set; }

        /// <summary>
        /// 当前协同（共享）的导图文件Id，随同步消息一起发送
        /// </summary>
        public static string CurrentShareFile { get; set; }

        /// <summary>
        /// Starts at 99999. HasAdjustedChartCount starts as false.
        /// </summary>
        public static int MaxChartCount { get; set; } = 99999;
        public static bool HasAdjustedChartCount { get; set; }
    }
}
