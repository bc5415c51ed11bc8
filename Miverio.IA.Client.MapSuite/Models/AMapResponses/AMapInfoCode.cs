/*
 * Holds the map service's infocode status values as string constants, so a parsed response's code
 * can be compared against a name rather than a literal. The codes fall into bands: 100xx for key,
 * permission and traffic-limit problems, 200xx for bad requests, 208xx for route-planning
 * failures, 30000 for engine errors and 400xx for quota and ID authentication.
 */
namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    public static class AMapInfoCode
    {
        /// <summary>
        /// Success is the string "10000", not zero, and string equality is ordinal, so a numeric or
        /// padded code such as "010000" would not match.
        /// </summary>
        public const string OK = "10000";  //	请求正常
        public const string INVALID_USER_KEY = "10001";  //	key不正确或过期
        public const string SERVICE_NOT_AVAILABLE = "10002";  //	没有权限使用相应的服务或者请求接口的路径拼写错误
        public const string DAILY_QUERY_OVER_LIMIT = "10003";  //	访问已超出日访问量
        public const string ACCESS_TOO_FREQUENT = "10004";  //	单位时间内访问次数超过限制
        public const string INVALID_USER_IP = "10005";  //	IP白名单出错，发送请求的服务器IP不在IP白名单上
        public const string INVALID_USER_DOMAIN = "10006";  //	绑定域名无效，即key与Referer不匹配
        public const string INVALID_USER_SIGNATURE = "10007";  //	数字签名未通过验证
        public const string INVALID_USER_SCODE = "10008";  //	MD5安全码未通过验证
        public const string USERKEY_PLAT_NOMATCH = "10009";  //	请求key与绑定平台不符
        public const string IP_QUERY_OVER_LIMIT = "10010";  //	IP访问超限
        public const string NOT_SUPPORT_HTTPS = "10011";  //	服务不支持HTTPS请求
        public const string INSUFFICIENT_PRIVILEGES = "10012";  //	权限不足，服务请求被拒绝
        public const string USER_KEY_RECYCLED = "10013";  //	Key被删除
        /// <summary>
        /// Concurrency overruns are split by scope: 10014 is personal, 10019 enterprise, 10020 per
        /// key and 10021 per device, so logic that reacts to QPS overruns has to list all four.
        /// </summary>
        public const string QPS_HAS_EXCEEDED_THE_LIMIT = "10014";  //	GEO服务并发个人QPS超限
        public const string GATEWAY_TIMEOUT = "10015";  //	Gateway timeout
        public const string SERVER_IS_BUSY = "10016";  //	服务器负载过高
        public const string RESOURCE_UNAVAILABLE = "10017";  //	资源不可用
        public const string CQPS_HAS_EXCEEDED_THE_LIMIT = "10019";  //	GEO服务并发企业QPS超限
        public const string CKQPS_HAS_EXCEEDED_THE_LIMIT = "10020";  //	GEO服务并发Key QPS超限
        public const string CUQPS_HAS_EXCEEDED_THE_LIMIT = "10021";  //	GEO服务并发设备QPS超限
        public const string INVALID_REQUEST = "10026";  //	请求具有恶意嫌疑，被拦截
        public const string ABROAD_DAILY_QUERY_OVER_LIMIT = "10029";  //	该Key海外访问已超出访问量
        public const string NO_EFFECTIVE_INTERFACE = "10041";  //	可用接口列表为空
        public const string USER_DAILY_QUERY_OVER_LIMIT = "10044";  //	账号维度调用量超出
        public const string USER_ABROAD_DAILY_QUERY_OVER_LIMIT = "10045";  //	账户海外服务调用量超出限制
        public const string INVALID_PARAMS = "20000";  //	请求参数非法
        public const string MISSING_REQUIRED_PARAMS = "20001";  //	缺少必填参数
        public const string ILLEGAL_REQUEST = "20002";  //	请求协议非法
        public const string UNKNOWN_ERROR = "20003";  //	其他未知错误
        public const string INSUFFICIENT_ABROAD_PRIVILEGES = "20011";  //	海外服务权限不足
        public const string ILLEGAL_CONTENT = "20012";  //	查询内容违规
        /// <summary>
        /// Codes 20800 to 20803 concern the planned points (start, end and waypoints), the road
        /// connections between them, or their distance apart.
        /// </summary>
        public const string OUT_OF_SERVICE = "20800";  //	规划点（包括起点、终点、途经点）不在中国陆地范围内
        public const string NO_ROADS_NEARBY = "20801";  //	规划点（起点、终点、途经点）附近搜不到路
        public const string ROUTE_FAIL = "20802";  //	路线计算失败，通常是由于道路连通关系导致
        public const string OVER_DIRECTION_RANGE = "20803";  //	起点终点距离过长
        public const string ENGINE_RESPONSE_DATA_ERROR = "30000";  //	引擎返回数据异常
        public const string QUOTA_PLAN_RUN_OUT = "40001";  //	配额耗尽
        /// <summary>
        /// This shares "40001" with QUOTA_PLAN_RUN_OUT, so a received 40001 cannot tell the two
        /// apart, and both constants cannot be case labels in the same switch.
        /// </summary>
        public const string GEOFENCE_MAX_COUNT_REACHED = "40001";  //	个人用户创建的围栏数量达到上限
        public const string SERVICE_EXPIRED = "40002";  //	ID鉴权失败，服务权限过期
        /// <summary>
        /// Both 40002 and 40003 are ID authentication failures, one for expired service rights and
        /// one for used-up overseas volume, unlike the key-level failures in the 100xx band.
        /// </summary>
        public const string ABROAD_QUOTA_PLAN_RUN_OUT = "40003";  //	ID鉴权失败，海外量不足

    }
}
