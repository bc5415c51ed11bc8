namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Client registration payload. It inherits Version from WepApiBaseDto, and every other field
    /// is a plain string.
    /// </summary>
    public class ClientUseDto : WepApiBaseDto
    {
        /// <summary>
        /// 云账号主键Id
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// IPV4
        /// </summary>
        public string IpV4 { get; set; }

        /// <summary>
        /// IPV6
        /// </summary>
        public string IpV6 { get; set; }

        /// <summary>
        /// 系统码
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// 客户端版本号
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        /// 系统版本
        /// </summary>
        public string SystemVersion { get; set; }

        /// <summary>
        /// 计算机名
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// 机器码
        /// </summary>
        public string MachineCode { get; set; }

        /// <summary>
        /// 客户端状态
        /// </summary>
        public string ClientState { get; set; }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public string OperaType { get; set; }
        /// <summary>
        /// 版本类型
        /// </summary>
        public string VersionType { get; set; }
    }
}
