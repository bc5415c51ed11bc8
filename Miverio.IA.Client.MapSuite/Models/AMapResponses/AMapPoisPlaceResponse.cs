/*
 * Shapes the place-search reply as a list of points of interest, each with a name, location, type,
 * address, and names and codes for the regions that contain it. Unlike most other replies here,
 * these fields are typed as string, and object is left only for a photo's title. Photos are filled
 * only when they are requested.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// 地点搜索V5应答
    /// </summary>
    public class AMapPoisPlaceResponse : AMapResponseBase
    {
        /// <summary>
        /// The count is text; parse it before comparing it or using it as a number.
        /// </summary>
        public string count { get; set; }

        public List<AMapPoi> pois { get; set; }
    }

    /// <summary>
    /// 一个地点（POI）
    /// </summary>
    public class AMapPoi
    {
        public string id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// "经度,纬度"
        /// </summary>
        public string location { get; set; }

        public string type { get; set; }

        public string typecode { get; set; }

        public string pname { get; set; }

        public string pcode { get; set; }

        public string cityname { get; set; }

        public string citycode { get; set; }

        public string adname { get; set; }

        public string adcode { get; set; }

        public string address { get; set; }

        /// <summary>
        /// show_fields=photos 时返回
        /// </summary>
        public List<AMapPoiPhoto> photos { get; set; }
    }

    public class AMapPoiPhoto
    {
        /// <summary>
        /// 没有介绍时为 []
        /// </summary>
        public object title { get; set; }

        public string url { get; set; }
    }
}
