/*
 * Launches a bundled screenshot executable from the Resources folder, either directly or when
 * StartListener finds left Ctrl, left Shift and A held down at the moment it is called.
 * StartListener samples the key state only once per call, so it acts as a hotkey only when invoked
 * from a key event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict
{
   public class SnapShotHelper
    {
        private const string SHORTCUTKEY = "";
        public static void StartListener()
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.A))
            {
                LanuchSnapShotTool();
            }
        }

        /// <summary>
        /// 运行截图工具
        /// </summary>
        public static void LanuchSnapShotTool()
        {
            var file = "QQSnapShot.exe";
            // Any running process with the same name is killed first, so only the freshly started
            // instance remains.
            var process = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(file));
            foreach (var p in process)
            {
                p.Kill();
            }

            try
            {
                var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\" + file);
                if (File.Exists(fileName))
                {
                    Process p = new Process { StartInfo = { FileName = fileName } };
                    p.Start();
                }
                else
                {
                    // A missing executable is reported as a local error rather than thrown.
                    LoggerHelper.ShowLocalError(new Exception("未找到截图工具！"));
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, message: "打开截图工具失败！");
            }
        }
    }
}
