/*
 * Shapes the input-tips reply as a list of suggestions. Fields that can arrive as an empty array
 * are typed object, so check a tip's id, location or address for text before use.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// 输入提示应答；公交线路等提示没有 id、位置和地址，此时为 []
    /// </summary>
    public class AMapInputTipsResponse : AMapResponseBase
    {
        public string count { get; set; }

        public List<AMapTip> tips { get; set; }
    }

    public class AMapTip
    {
        public object id { get; set; }

        public string name { get; set; }

        public string district { get; set; }

        public string adcode { get; set; }

        public object location { get; set; }

        public object address { get; set; }

        public object typecode { get; set; }
    }
}
