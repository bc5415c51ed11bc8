namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 属性映射类型
    /// </summary>
    public enum PropertyMapType
    {
        /// <summary>
        /// Zero is the default for an unassigned field, so an unset mapping reads as NotSet rather
        /// than as a real mapping type.
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// 单列映射
        /// </summary>
        SingleColumn = 1,

        /// <summary>
        /// 多类映射
        /// </summary>
        MultiColumn = 2,

        /// <summary>
        /// 固定值映射
        /// </summary>
        Fixed = 3,

        /// <summary>
        /// 动态值映射
        /// </summary>
        Dynamic = 4,

        /// <summary>
        /// 连线说明 
        /// </summary>
        LinkRemark = 5,

        /// <summary>
        /// 连线方向
        /// </summary>
        LinkDirection = 6,

        /// <summary>
        /// These reserve the numbers 7 to 10. New members should take these slots or come after
        /// them, so stored numbers keep their meaning.
        /// </summary>
        Reserved2 = 7,
        Reserved3 = 8,
        Reserved4 = 9,
        Reserved5 = 10,
    }
}
