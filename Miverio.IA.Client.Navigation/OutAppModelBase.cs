/*
 * Base for external-program descriptors. Subclasses set Path and UriKind and may supply a
 * PipeName. They receive launch parameters through InitOutAppInfo and clean up in Dispose, which
 * NavigationService calls after the process exits. GetFullFileName turns Path into the file name
 * given to Process.Start.
 */
using System;
using System.Collections.Generic;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 外部程序管理基类
    /// </summary>
    public class OutAppModelBase
    {
        /// <summary>
        /// 外部程序路径
        /// </summary>
        public string Path { get; protected set; }

        /// <summary>
        /// Left at its default, RelativeOrAbsolute (enum value 0), Path is used as is when that
        /// file exists and is otherwise placed under the current directory.
        /// </summary>
        public UriKind UriKind;

        /// <summary>
        /// 管道名
        /// </summary>
        public virtual string PipeName { get { return null; } }
        /// <summary>
        /// 获取外部程序的完整路径
        /// </summary>
        /// <returns></returns>
        public virtual string GetFullFileName()
        {
            switch (this.UriKind)
            {
                case UriKind.Absolute:
                    return this.Path;
                case UriKind.Relative:
                    // Example: Path "tools\a.exe" with current directory D:\app gives
                    // "D:\app//tools\a.exe".
                    return string.Format("{0}//{1}", Environment.CurrentDirectory, this.Path);
                case UriKind.RelativeOrAbsolute:
                    // File.Exists also resolves a relative Path against the current directory, so
                    // an existing relative path is returned unchanged.
                    if (System.IO.File.Exists(this.Path)) return this.Path;
                    return string.Format("{0}//{1}", Environment.CurrentDirectory, this.Path);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 初始化外部程序
        /// </summary>
        /// <param name="param"></param>
        /// <param name="data"></param>
        public virtual void InitOutAppInfo(Dictionary<string, object> param = null, object data = null)
        {

        }
        public virtual void Dispose()
        {

        }
    }
}
