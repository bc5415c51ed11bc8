/*
 * Numbers the kinds of diagram version from zero upward; ThinkingChartDto carries it as
 * DiagramType.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum DiagramTypes
    {
        /// <summary>
        /// 当前版本(服务器端数据)也是Release表数据---只能为云版本
        /// </summary>
        最新主版本 = 0,
        更新主版本 = 1,
        协作版本 = 2,
        草稿 = 3
    }
}
