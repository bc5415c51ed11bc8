using System.Collections.Generic;

namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// 行政区域查询应答
    /// </summary>
    public class AMapDistrictResponse : AMapResponseBase
    {
        public string count { get; set; }

        public List<AMapDistrict> districts { get; set; }
    }

    public class AMapDistrict
    {
        /// <summary>
        /// 省级行政区没有城市编码，此时为 []
        /// </summary>
        public object citycode { get; set; }

        public string adcode { get; set; }

        public string name { get; set; }

        /// <summary>
        /// 中心点 "经度,纬度"
        /// </summary>
        public string center { get; set; }

        /// <summary>
        /// country / province / city / district / street
        /// </summary>
        public string level { get; set; }

        public List<AMapDistrict> districts { get; set; }
    }
}
