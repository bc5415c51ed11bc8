/*
 * Shapes the public-transit route reply. A route lists transit plans, and each plan is a sequence
 * of segments that pair a walking part with a bus part. Walking parts reuse the step type of the
 * driving reply, and bus lines name their departure and arrival stops. All counts and distances
 * are text.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// 公交路径规划V5应答
    /// </summary>
    public class AMapIntegratedResponse : AMapResponseBase
    {
        public string count { get; set; }

        public AMapTransitRoute route { get; set; }
    }

    public class AMapTransitRoute
    {
        public string origin { get; set; }

        public string destination { get; set; }

        /// <summary>
        /// 起点和终点的步行距离，单位：米
        /// </summary>
        public string distance { get; set; }

        public List<AMapTransit> transits { get; set; }
    }

    public class AMapTransit
    {
        public string distance { get; set; }

        public string walking_distance { get; set; }

        /// <summary>
        /// Kept as text like the other fields; its values are not interpreted here.
        /// </summary>
        public string nightflag { get; set; }

        public List<AMapSegment> segments { get; set; }
    }

    public class AMapSegment
    {
        public AMapWalking walking { get; set; }

        public AMapBus bus { get; set; }
    }

    public class AMapWalking
    {
        public string distance { get; set; }

        public List<AMapStep> steps { get; set; }
    }

    public class AMapBus
    {
        public List<AMapBusline> buslines { get; set; }
    }

    public class AMapBusline
    {
        public string name { get; set; }

        public string type { get; set; }

        public AMapStop departure_stop { get; set; }

        public AMapStop arrival_stop { get; set; }

        public string distance { get; set; }

        /// <summary>
        /// show_fields=polyline 时返回
        /// </summary>
        public AMapPolyline polyline { get; set; }
    }

    public class AMapStop
    {
        public string name { get; set; }

        public string id { get; set; }

        public string location { get; set; }
    }

    /// <summary>
    /// A bus line's coordinates sit one level deeper than a step's, inside an object with its own
    /// polyline field, which is why this wrapper type exists.
    /// </summary>
    public class AMapPolyline
    {
        public string polyline { get; set; }
    }
}
