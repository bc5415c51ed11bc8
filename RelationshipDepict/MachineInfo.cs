using System;
using System.Net.NetworkInformation;

namespace RelationshipDepict
{
    /// <summary>
    /// Serializable record binding a module code to a machine and an account. State follows the
    /// values listed on that member.
    /// </summary>
    [Serializable]
    public class MachineInfo
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 模块code 绑定机器码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 模块名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 计算机名称
        /// </summary>
        public string ComputerName { get; set; }
        /// <summary>
        /// type 1 计算机
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 0未绑定  1，绑定使用状态   2绑定禁用状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// code绑定用户ID
        /// </summary>
        public string AccountID { get; set; }
        /// <summary>
        /// 最后登录时间
        /// </summary>
        public DateTime LastLoginTime { get; set; }
    }
}
