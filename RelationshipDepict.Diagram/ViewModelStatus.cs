/*
 * Five diagram object states with fixed values 0 to 4, and an OperationType class that exposes the
 * same values as int constants for code that stores the state as a number.
 */
namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 图对象的状态，数值与 RelationshipDepict.Dto.Enum.OperationType 相同
    /// </summary>
    public enum ViewModelStatus
    {
        None = 0,
        New = 1,
        Delete = 2,
        Update = 3,
        Merge = 4,
    }

    /// <summary>
    /// 图对象 OperationType 的取值
    /// </summary>
    public static class OperationType
    {
        public const int None = (int)ViewModelStatus.None;
        public const int New = (int)ViewModelStatus.New;
        public const int Delete = (int)ViewModelStatus.Delete;
        public const int Update = (int)ViewModelStatus.Update;
        public const int Merge = (int)ViewModelStatus.Merge;
    }
}
