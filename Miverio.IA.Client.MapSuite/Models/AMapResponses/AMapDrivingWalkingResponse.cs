/*
 * Shapes the driving, walking and cycling route reply for deserialization. A route holds candidate
 * paths, and each path is split into steps with an instruction, orientation, road name and
 * distance. Counts and distances arrive as text, so parse them before doing any arithmetic.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// 驾车、步行、骑行路径规划V5应答
    /// </summary>
    public class AMapDrivingWalkingResponse : AMapResponseBase
    {
        public string count { get; set; }

        public AMapRoute route { get; set; }
    }

    public class AMapRoute
    {
        public string origin { get; set; }

        public string destination { get; set; }

        public List<AMapPath> paths { get; set; }
    }

    public class AMapPath
    {
        /// <summary>
        /// 方案距离，单位：米
        /// </summary>
        public string distance { get; set; }

        public List<AMapStep> steps { get; set; }
    }

    public class AMapStep
    {
        public string instruction { get; set; }

        public string orientation { get; set; }

        public string road_name { get; set; }

        public string step_distance { get; set; }

        /// <summary>
        /// show_fields=polyline 时返回："经度,纬度;经度,纬度..."
        /// </summary>
        public string polyline { get; set; }
    }
}
