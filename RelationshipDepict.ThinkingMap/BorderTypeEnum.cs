namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 边框类型
    /// </summary>
    public enum BorderTypeEnum
    {
        /// <summary>
        /// 圆角矩形边框
        /// </summary>
        RoundedRec = 0,

        /// <summary>
        /// 长方形边框
        /// </summary>
        Rectangle = 1,

        /// <summary>
        /// 圆形边框
        /// </summary>
        Circular = 2,

        /// <summary>
        /// 平行四边形边框
        /// </summary>
        Parallelogram = 3,

        /// <summary>
        /// 椭圆形边框
        /// </summary>
        Ellipse = 4,

        /// <summary>
        /// 菱形边框
        /// </summary>
        Diamond = 5,

        /// <summary>
        /// 六边形边框
        /// </summary>
        Hexagon = 6,
    }
}
