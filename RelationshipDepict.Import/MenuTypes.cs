/*
 * Four menu format kinds with explicit values from 0 to 3.
 */
namespace RelationshipDepict.Import
{
    /// <summary>
    /// 菜单格式的类型
    /// </summary>
    public enum MenuTypes
    {
        设置颜色 = 0,
        粗细 = 1,
        大小 = 2,
        一般 = 3
    }
}
