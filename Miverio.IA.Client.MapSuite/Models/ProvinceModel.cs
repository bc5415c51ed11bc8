using System.Collections.Generic;

namespace Miverio.IA.Client.MapSuite.Models
{
    /// <summary>
    /// 省份与其下属城市
    /// </summary>
    public class ProvinceModel
    {
        /// <summary>
        /// 省份名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 省份区域编码
        /// </summary>
        public string adcode { get; set; }

        /// <summary>
        /// 下属城市
        /// </summary>
        public List<CityCodeModel> cities { get; set; } = new List<CityCodeModel>();
    }
}
