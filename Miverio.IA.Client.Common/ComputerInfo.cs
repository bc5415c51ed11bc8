/*
 * Reads facts about the local machine and caches them in private fields: the baseboard product and
 * manufacturer from WMI, the machine name, the first IPv4 address and the Windows product name
 * from the registry. Each getter queries only when its cache is null or empty. A result that comes
 * back empty is therefore fetched again on the next read. Computer holds one shared instance, but
 * nothing stops callers from creating others, and each instance has its own caches.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Management;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 设备信息
    /// </summary>
    public class ComputerInfo
    {
        public static ComputerInfo Computer = new ComputerInfo();
        private string deviceName;      //设备名称
        private string computerName;    //电脑名称
        private string deviceType;      //设备类型
        private string windowVersion;

        public string DeviceName
        {
            get
            {
                // Only the first Win32_BaseBoard instance is used, because the loop breaks at
                // once. With no instances the field stays null and the query runs again on the
                // next read.
                if (string.IsNullOrEmpty(deviceName))
                {
                    ManagementClass mc_BaseBoard = new ManagementClass("Win32_BaseBoard");
                    ManagementObjectCollection moc_BaseBoard = mc_BaseBoard.GetInstances();
                    foreach (ManagementObject mo in moc_BaseBoard)
                    {
                        // The null-conditional turns a missing Product value into null instead of
                        // throwing.
                        deviceName = mo.GetPropertyValue("Product")?.ToString();
                        break;
                    }
                }
                return deviceName;
            }
        }

        public string ComputerName
        {
            get
            {
                if (string.IsNullOrEmpty(computerName))
                {
                    computerName = Environment.MachineName;
                }
                return computerName;
            }
        }

        public string DeviceType
        {
            get
            {
                if (string.IsNullOrEmpty(deviceType))
                {
                    // This is the same WMI query as DeviceName but reads Manufacturer. Neither
                    // getter shares its result with the other, so each one issues its own query.
                    ManagementClass mc_BaseBoard = new ManagementClass("Win32_BaseBoard");
                    ManagementObjectCollection moc_BaseBoard = mc_BaseBoard.GetInstances();
                    foreach (ManagementObject mo in moc_BaseBoard)
                    {
                        deviceType = mo.GetPropertyValue("Manufacturer")?.ToString();
                        break;
                    }
                }
                return deviceType;
            }
        }

        /// <summary>
        /// Cache for GetInternalIP. It is private, so callers only see it through that method.
        /// </summary>
        private IPAddress InternalIP { get; set; }

        /// <summary>
        /// The result is the first IPv4 address of the first adapter that has one, loopback
        /// included. It is cached once non-null.
        /// </summary>
        public IPAddress GetInternalIP()
        {
            if (InternalIP != null)
            {
                return InternalIP;
            }
            var interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (var adapter in interfaces)
            {
                var properties = adapter.GetIPProperties();
                foreach (var addr in properties.UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        InternalIP = addr.Address;
                        return InternalIP;
                    }
                }
            }
            // Reached only when no adapter has an IPv4 unicast address. It returns null, and the
            // next call scans the adapters again.
            return InternalIP;
        }

        public string GetWindowVersion()
        {
            // An empty ProductName leaves the cache empty, so the registry is read again next
            // time.
            if (!string.IsNullOrEmpty(windowVersion))
            {
                return windowVersion;
            }
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key2 = key.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            windowVersion = (string)key2.GetValue("ProductName");
            return windowVersion;
        }
    }
}
