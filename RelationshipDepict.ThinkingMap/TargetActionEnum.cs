/*
 * Enumerates the target operations for dynamic diagram elements; 无, the first member, is the zero
 * default.
 */
namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 动态图元目标操作类型枚举
    /// </summary>
    public enum TargetActionEnum
    {
        无,
        图元批量加载,
        图元不处理,
        图元强制进入视图,

        画布第一次加载,
        画布载入,
        图元卸载,
        图元变形,

        图表切换,
        图表退出,
        重新刷新,
    }
}
