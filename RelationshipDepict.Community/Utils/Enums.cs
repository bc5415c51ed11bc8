namespace RelationshipDepict.Community.Utils
{
    /// <summary>
    /// The numeric values are what ExportTask receives as its type argument. 0 may take the
    /// ID-collection export path.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// 图表类型枚举
        /// </summary>
        public enum ChartTypeEnum
        {
            /// <summary>
            /// 关系图表
            /// </summary>
            RelationChart = 0,

            /// <summary>
            /// 思维图表
            /// </summary>
            ThinkingChart = 1,

            /// <summary>
            /// 组织图表
            /// </summary>
            OrganizationChart = 2,
        }
    }
}
