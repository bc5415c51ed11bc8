/*
 * Recognition outcomes for a file, with the mismatch case set to -1.
 */
namespace RelationshipDepict.Import
{
    /// <summary>
    /// 文件匹配状态
    /// </summary>
    public enum FileMatchState
    {
        不匹配 = -1,
        未识别 = 0,
        识别成功 = 1,
    }
}
