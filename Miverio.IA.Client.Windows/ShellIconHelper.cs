using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 获取系统文件的图标和显示名称的代码
    /// </summary>
    public static class ShellIconHelper
    {
        /// <summary>
        /// Cache of shell icons keyed by path alone; every read and write goes through LockImage,
        /// because GetIcon may run on several threads.
        /// </summary>
        private static Dictionary<string, System.Drawing.Icon> IconCache = new Dictionary<string, Icon>();
        private static object LockImage = new object();
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            /// <summary>
            /// ICON
            /// </summary>
            public IntPtr hIcon;

            /// <summary>
            /// FOLDER 或者文件的类别
            /// </summary>
            public IntPtr iIcon;

            /// <summary>
            /// 文件属性
            /// </summary>
            public uint dwAttributes;
            /// <summary>
            /// 文件路径或者文件名称
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            /// <summary>
            /// 文件类型
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// cbFileInfo and uFlags are passed straight to the shell; results come back through the
        /// ref SHFILEINFO.
        /// </summary>
        [DllImport("shell32", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Auto, SetLastError = true)]
        extern static IntPtr SHGetFileInfo(string pszPath, FILE_ATTRIBUTE dwFileAttributes, ref SHFILEINFO sfi, int cbFileInfo, SHGFI uFlags);
        #region 文件属性
        /// <summary>
        /// ICON，FILE_ATTRIBUTE
        /// </summary>
        [Flags]
        public enum FILE_ATTRIBUTE : int
        {
            /// <summary>
            /// 0x00000001
            /// </summary>
            READONLY = 0x00000001,

            /// <summary>
            /// 0x00000002
            /// </summary>
            HIDDEN = 0x00000002,

            /// <summary>
            ///  0x00000004
            /// </summary>
            SYSTEM = 0x00000004,

            /// <summary>
            /// 0x00000010
            /// </summary>
            DIRECTORY = 0x000000010,

            /// <summary>
            /// 0x00000020
            /// </summary>
            ARCHIVE = 0x00000020,

            /// <summary>
            /// 0x00000040
            /// </summary>
            DEVICE = 0x00000040,

            /// <summary>
            /// 0x00000080
            /// </summary>
            NORMAL = 0x00000080,

            /// <summary>
            /// 0x00000100
            /// </summary>
            TEMPORARY = 0x00000100,

            /// <summary>
            /// 0x00000200
            /// </summary>
            SPARSE_FILE = 0x00000200,

            /// <summary>
            /// 0x00000400
            /// </summary>
            REPARSE_POINT = 0x00000400,

            /// <summary>
            /// 0x00000800
            /// </summary>
            COMPRESSED = 0x00000800,

            /// <summary>
            /// 0x00001000
            /// </summary>
            OFFLINE = 0x00001000,

            /// <summary>
            /// 0x00002000
            /// </summary>
            NOT_CONTENT_INDEXED = 0x00002000,

            /// <summary>
            /// 0x00004000
            /// </summary>
            ENCRYPTED = 0x00004000,
        }
        #endregion

        #region SHGFI SHGetFileInfo

        /// <summary>
        /// ICON，SHGetFileInfo
        /// </summary>
        [Flags]
        public enum SHGFI : uint
        {
            /// <summary>
            /// 0x000000100,get icon
            /// </summary>
            ICON = 0x000000100,

            /// <summary>
            /// 0x000000020,Modify SHGFI_ICON,causing the function to add the link overlay to the file's icon
            /// </summary>
            ADDOVERLAYS = 0x000000020,

            /// <summary>
            /// 0x000020000,SHGFI_ATTRIBUTES
            /// </summary>
            ATTR_SPECIFIED = 0x000020000,

            /// <summary>
            /// 0x000000800,get file attribute
            /// </summary>
            ATTRIBUTES = 0x000000800,

            /// <summary>
            /// 0x000000200,SHGFI_DISPLAYNAME
            /// </summary>
            DISPLAYNAME = 0x000000200,

            /// <summary>
            /// 0x000002000,SHGFI_EXETYPE
            /// </summary>
            EXETYPE = 0x000002000,

            /// <summary>
            /// 0x000001000,SHGFI_ICONLOCATION
            /// </summary>
            ICONLOCATION = 0x000001000,

            /// <summary>
            /// 0x000000000,Modify SHGFI_ICON,causing the function to retrieve the file's large icon.  The default is small icon Large icon is 32 × 32 pixels
            /// </summary>
            LARGEICON = 0x000000000,

            /// <summary>
            /// 0x000008000,SHGFI_LINKOVERLAY
            /// </summary>
            LINKOVERLAY = 0x000008000,

            /// <summary>
            /// 0x000000002,Modify SHGFI_ICON,causing the function to retrieve the file's open icon.
            /// </summary>
            OPENICON = 0x000000002,

            /// <summary>
            /// 0x0000000040,SHGFI_OVERLAYINDEX
            /// </summary>
            OVERLAYINDEX = 0x000000040,

            /// <summary>
            /// 0x000000008,Indicate that pszPath pass for the address
            /// </summary>
            PIDL = 0x000000008,

            /// <summary>
            /// 0x000010000,SHGFI_SELECTED
            /// </summary>
            SELECTED = 0x000010000,

            /// <summary>
            /// 0x000000004,Modify SHGFI_ICON,causing the function to retrieve a Shell-sized icon. If this flag is not specified the function sizes the icon according to the system metric values.
            /// </summary>
            SHELLICONSIZE = 0x000000004,

            /// <summary>
            /// 0x000000001,Modify SHGFI_ICON,causing the function to retrieve the file's small icon. Small icon is 16 × 16 pixels.
            /// </summary>
            SMALLICON = 0x000000001,

            /// <summary>
            /// 0x0000004000,SHGFI_SYSICONINDEX
            /// </summary>
            SYSICONINDEX = 0x0000004000,

            /// <summary>
            /// 0x000000400,get strings type
            /// </summary>
            TYPENAME = 0x000000400,

            /// <summary>
            /// 0x000000010,indicate that dwFileAttributes given
            /// </summary>
            USEFILEATTRIBUTES = 0x000000010
        }

        #endregion

        /// <summary>
        /// With USEFILEATTRIBUTES the shell picks the icon from the name's extension and dwAttr
        /// without opening the file, so the path need not exist; pass DIRECTORY to get a folder
        /// icon.
        /// </summary>
        public static System.Windows.Media.ImageSource GetDefaultIcon(string path, FILE_ATTRIBUTE dwAttr = FILE_ATTRIBUTE.NORMAL)
        {
            // SMALLICON asks for the 16 × 16 icon.
            return GetIcon(path, dwAttr, SHGFI.ICON | SHGFI.SMALLICON | SHGFI.USEFILEATTRIBUTES);
        }
        /// <summary>
        /// Returns null when anything in the lookup or conversion throws. The cache key ignores
        /// dwAttr and dwFlag, so once a path is cached, later calls get that first icon whatever
        /// flags they pass.
        /// </summary>
        public static System.Windows.Media.ImageSource GetIcon(string path,FILE_ATTRIBUTE dwAttr,SHGFI dwFlag)
        {
            try
            {
                System.Drawing.Icon icon = null;
                // The lock covers only the dictionary, not the shell call, so two threads can
                // fetch the same path at the same time.
                lock (LockImage)
                {
                    if (IconCache.ContainsKey(path))
                    {
                        icon = IconCache[path];
                    }
                }
                if (icon == null)
                {
                    SHFILEINFO sfi = new SHFILEINFO();
                    IntPtr n = SHGetFileInfo(path, dwAttr, ref sfi, 0, dwFlag);
                    // A zero hIcon makes FromHandle throw, and the caller gets null.
                    icon = System.Drawing.Icon.FromHandle(sfi.hIcon);
                    lock (LockImage)
                    {
                        // Checked again because another thread may have added the path since the
                        // first lock; Add throws on a duplicate key. The losing thread still
                        // returns its own icon, which is not cached.
                        if (!IconCache.ContainsKey(path))
                            IconCache.Add(path, icon);
                    }
                }
                
                // A new BitmapSource is built on every call, cache hit or not; only the
                // Drawing.Icon is reused.
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                 icon.Handle,
                 System.Windows.Int32Rect.Empty,
                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Exception )
            { 
                return null;
            }
        }
    }
    
    /// <summary>
    /// 获取系统文件图标的代码
    /// </summary>
    public static class ShellIconHelper2
    {
        #region SHGFI
        /// <summary>
        /// Only the three flags this helper needs. LARGEICON is 0, so OR-ing it in changes nothing:
        /// without SMALLICON the shell returns the large icon.
        /// </summary>
        public enum SHGFI
        {
            SHGFI_ICON = 0x100,
            SHGFI_LARGEICON = 0x0,    // 'Large icon
            SHGFI_USEFILEATTRIBUTES = 0x00000010
        }
        #endregion

        #region SHFILEINFO
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            /// <summary>
            /// ICON
            /// </summary>
            public IntPtr hIcon;

            /// <summary>
            /// FOLDER 或者文件的类别
            /// </summary>
            public IntPtr iIcon;

            /// <summary>
            /// 文件属性
            /// </summary>
            public uint dwAttributes;
            /// <summary>
            /// 文件路径或者文件名称
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            /// <summary>
            /// 文件类型
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }
        #endregion

        #region Win32 API
        [DllImport("shell32", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Auto,
        SetLastError = true)]
        private static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO sfi,
            uint cbFileInfo,
            uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);
        #endregion

        public static System.Windows.Media.ImageSource GetDefaultIcon(string path)
        {
            return GetIcon(path);
        }
        /// <summary>
        /// No caching here; each call asks the shell again. The attributes are 0 while
        /// USEFILEATTRIBUTES is set, so the icon comes from the extension only.
        /// </summary>
        public static System.Windows.Media.ImageSource GetIcon(string path)
        {
            try
            {
                SHFILEINFO shinfo = new SHFILEINFO();

                // A zero return from SHGetFileInfo means failure and gives null.
                if (SHGetFileInfo(path,
                 0, ref shinfo, (uint)Marshal.SizeOf(shinfo),
                (uint)(SHGFI.SHGFI_ICON | SHGFI.SHGFI_LARGEICON | SHGFI.SHGFI_USEFILEATTRIBUTES))
                 .Equals(IntPtr.Zero))
                    return null;

                System.Drawing.Icon fileIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                try
                {
                    return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                        fileIcon.Handle,
                        System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DestroyIcon(shinfo.hIcon);
                }
                }
            catch (Exception )
            {
                return null;
            }
        }
        }
    }
