namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 统计省市数据
    /// </summary>
    public class SjztDto
    {
        /// <summary>
        /// 公司名称
        /// </summary>
        public string Zt { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string Sf { get; set; }

        /// <summary>
        /// 地市
        /// </summary>
        public string Cs { get; set; }

        /// <summary>
        /// 省名
        /// </summary>
        public string Sm { get; set; }
    }
}
