/*
 * Shapes the reverse-geocoding reply: a formatted address plus an address component with
 * administrative levels, street number and building. Nearly every leaf is object because the
 * service may send an empty array in place of text, so check each value's type before use.
 * formatted_address is the one leaf typed as string.
 */
namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// 逆地理编码应答；为空的字段高德返回 []，故这些字段为 object
    /// </summary>
    public class AMapLocationResponse : AMapResponseBase
    {
        public AMapRegeocode regeocode { get; set; }
    }

    public class AMapRegeocode
    {
        public string formatted_address { get; set; }

        public AMapAddressComponent addressComponent { get; set; }
    }

    public class AMapAddressComponent
    {
        public object country { get; set; }

        public object province { get; set; }

        public object city { get; set; }

        public object citycode { get; set; }

        public object district { get; set; }

        public object adcode { get; set; }

        public object township { get; set; }

        public object towncode { get; set; }

        /// <summary>
        /// Nested parts are declared as classes rather than object, so their own fields can be read
        /// after deserialization.
        /// </summary>
        public AMapStreetNumber streetNumber { get; set; }

        public AMapBuilding building { get; set; }
    }

    public class AMapStreetNumber
    {
        public object street { get; set; }

        public object number { get; set; }

        public object location { get; set; }

        public object direction { get; set; }

        public object distance { get; set; }
    }

    public class AMapBuilding
    {
        public object name { get; set; }

        public object type { get; set; }
    }
}
