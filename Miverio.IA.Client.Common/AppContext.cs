/*
 * Exposes application-wide paths, registry keys, the entry assembly version and a local IPv4
 * address as static members. Most of them forward WinForms Application or Environment values and
 * are recomputed on every read. SystemConfigPath and Version are static fields, so they are set
 * once when the type is first initialized.
 */
using System;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace Miverio.IA.Client.Common
{
    public class AppContext
    {
        public const string AppShortName = "ThinkTool";

        /// <summary>
        /// Cuts the WinForms per-user data path at its last backslash, which drops the final folder
        /// (the version folder in the WinForms layout).
        /// </summary>
        public static string LocalUserAppDataPath => LocalUserAppDataFullPath.Substring(0, LocalUserAppDataFullPath.LastIndexOf('\\'));

        public static string LocalUserAppDataFullPath => Application.LocalUserAppDataPath;

        /// <summary>
        /// Resolves to the machine-wide common application data folder, not a per-user one.
        /// </summary>
        public static string UserAppDataPath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// The trailing backslash in the subfolder name makes the combined path end with a
        /// separator.
        /// </summary>
        public static string UserAppDataFullPath => System.IO.Path.Combine(UserAppDataPath, "ThinkTool\\");

        public static Microsoft.Win32.RegistryKey UserAppDataRegistry => Application.UserAppDataRegistry;

        public static Microsoft.Win32.RegistryKey CommonAppDataRegistry => Application.CommonAppDataRegistry;

        public static string SystemConfigPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Read from the entry assembly once, when the type is initialized.
        /// </summary>
        public static string Version = Assembly.GetEntryAssembly().GetName().Version.ToString();

        public static string IPAddress
        {
            get
            {
                string localIP = "";
                try
                {
                    IPAddress[] adressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                    for (int i = 0; i < adressList.Length; i++)
                    {
                        // "InterNetwork" is the AddressFamily name for IPv4. The loop keeps
                        // overwriting, so the last IPv4 address in the list wins. Any exception
                        // leaves the result as "".
                        if (adressList[i].AddressFamily.ToString() == "InterNetwork")
                        {
                            localIP = adressList[i].ToString();
                        }
                    }
                }
                catch (Exception)
                {

                }
                return localIP;
            }
        }
    }
}
