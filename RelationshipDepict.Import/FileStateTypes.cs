/*
 * Reuses the values -1 to 1 from FileMatchState and adds import stages 2 to 4.
 */
namespace RelationshipDepict.Import
{
    /// <summary>
    /// 文件状态
    /// </summary>
    public enum FileStateTypes
    {
        不匹配 = -1,
        未识别 = 0,
        识别成功 = 1,
        正在导入 = 2,
        导入出错 = 3,
        导入完成 = 4
    }
}
