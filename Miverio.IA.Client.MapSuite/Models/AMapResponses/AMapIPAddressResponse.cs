/*
 * Shapes the IP location reply. Every field is typed object because it may hold text or an empty
 * array, so check the type before reading it.
 */
namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// IP定位应答；定位不到（如局域网IP）时各字段为 []
    /// </summary>
    public class AMapIPAddressResponse : AMapResponseBase
    {
        public object province { get; set; }

        public object city { get; set; }

        public object adcode { get; set; }

        /// <summary>
        /// 所在城市范围 "左下经度,左下纬度;右上经度,右上纬度"
        /// </summary>
        public object rectangle { get; set; }
    }
}
