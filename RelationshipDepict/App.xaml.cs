/*
 * Boots the WPF client. The constructor records the typed instance, switches to explicit shutdown
 * and initializes logging. OnStartup then hands ExitApplication to DealException, loads the gray
 * theme, and calls VerificationHelper.Start and the multi-start check. After that it initializes
 * the container from this assembly, sets the proxy factory, registers pages and opens the root
 * window by navigation URI. When that window is ready, OpenCallback publishes it and its view
 * model through SystemContext, ties its Closed event to process exit and installs class-wide key
 * handlers.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Themes;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using System;
using System.Windows;

namespace RelationshipDepict
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Hides Application.Current with the typed App; it is assigned once, in the constructor.
        /// </summary>
        public static new App Current
        {
            get;
            private set;
        }

        public App()
        {
            Current = this;
            // With explicit shutdown WPF keeps running after the last window closes, so exit
            // relies on the Closed handler added in OpenCallback.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            LoggerSettingHelper.InitLoggerSetting();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            this.DealException(() =>
            {
                ExitApplication();
            });

            //加载默认样式主题
            ThemeController.LoadTheme(this, ThemeTypes.DefaultGray);
            VerificationHelper.Start(e);
            ApplicationHelper.CheckAppIsMultiStart(SystemContext.Product.ProductName);
            // 服务（容器注册本程序集的组件并启动后台组件）与界面注册
            Container.Init(typeof(App).Assembly);
            SystemContext.ProxyFactory = new ProxyFactory();
            RegisterNavigation.RegisterPage(typeof(App).Assembly);
            NavigationService.OpenRootWindow<NoResizeWindow>(new Uri($"tortavio://analysis/home?name=探踪"), OpenCallback);
        }

        private void OpenCallback(HViewModelBase obj)
        {
            App.Current.MainWindow = obj.Windowbase.Current;
            obj.Windowbase.Current.Closed += (a, c) => { ExitApplication(); };
            SystemContext.MainWindow = Current.MainWindow;
            SystemContext.MainViewModel = obj;
            //注册快捷键时触发
            EventManager.RegisterClassHandler(typeof(Window), Window.KeyDownEvent, new RoutedEventHandler(KeyDown));
            EventManager.RegisterClassHandler(typeof(System.Windows.Controls.ContextMenu), UIElement.KeyDownEvent, new RoutedEventHandler(KeyDown));
            EventManager.RegisterClassHandler(typeof(Telerik.Windows.Controls.RadContextMenu), UIElement.KeyDownEvent, new RoutedEventHandler(KeyDown));

            WindowHelper.SetWindowToForeground(Application.Current.MainWindow);
        }

        private void KeyDown(object sender, RoutedEventArgs e)
        {
            SnapShotHelper.StartListener();
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        public void ExitApplication()
        {
            // Shuts the dispatcher down if an application exists, then ends the process with exit
            // code 0.
            Application.Current?.Dispatcher?.InvokeShutdown();
            Environment.Exit(0);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
