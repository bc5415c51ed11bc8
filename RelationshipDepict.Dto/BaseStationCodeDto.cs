namespace RelationshipDepict.Dto
{
    using System;

    /// <summary>
    /// This type is a cell tower record. Longitude, latitude, power, height and direction are kept
    /// as raw strings, so parse them before doing any arithmetic.
    /// </summary>
    public class BaseStationCodeDto
    {
        /// <summary>
        /// 主键-UUID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 基站编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 基站名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 基站类型
        /// </summary>
        public string BaseType { get; set; }

        /// <summary>
        /// 行政归属
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// 入网时间
        /// </summary>
        public DateTime? EffectTime { get; set; }

        /// <summary>
        /// 基站类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// 发射功率
        /// </summary>
        public string Power { get; set; }

        /// <summary>
        /// 挂高
        /// </summary>
        public string AntennaHeight { get; set; }

        /// <summary>
        /// 方向角
        /// </summary>
        public string AntennaDirection { get; set; }

        /// <summary>
        /// 基站详细地址
        /// </summary>
        public string Site { get; set; }

        /// <summary>
        /// 所属区域编码
        /// </summary>
        public string AreaCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
