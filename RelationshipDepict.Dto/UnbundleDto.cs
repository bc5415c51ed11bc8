namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 解除绑定状态
    /// </summary>
    public class UnbundleDto
    {
        /// <summary>
        /// 机器码
        /// </summary>
        public string MachineCode { get; set; }
        /// <summary>
        /// 帐号Id
        /// </summary>
        public string accountId { get; set; }
    }
}
