/*
 * Runs at startup: it stores this machine's code in SystemContext and then creates and initialises
 * the local activation record exposed as ActivateCode.
 */
using System.Windows;
using AltaRa.Admin.Security;
using Miverio.IA.Client.Common;

namespace RelationshipDepict
{
    /// <summary>
    /// 启动时的授权校验：读取本机授权记录（ActivateManage），授权状态经 SystemContext 通知各界面。
    /// </summary>
    public static class VerificationHelper
    {
        /// <summary>
        /// 本机授权管理；登录后以服务返回的激活码更新。
        /// </summary>
        public static ActivateManage ActivateCode { get; private set; }

        public static void Start(StartupEventArgs e)
        {
            SystemContext.MachineCode = SecurityHelper.GetMachineCode();
            ActivateCode = new ActivateManage();
            ActivateCode.Init();
        }
    }
}
