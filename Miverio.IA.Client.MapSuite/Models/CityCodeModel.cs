namespace Miverio.IA.Client.MapSuite.Models
{
    /// <summary>
    /// 城市编码（城市编码表的一行）
    /// </summary>
    public class CityCodeModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 区域编码
        /// </summary>
        public string adcode { get; set; }

        /// <summary>
        /// 城市编码（电话区号）
        /// </summary>
        public string citycode { get; set; }
    }
}
