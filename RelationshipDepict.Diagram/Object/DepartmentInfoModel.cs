/*
 * Plain department record; CanDelete starts true, and GetData returns the instance itself whatever
 * the flag.
 */
namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 部门模型
    /// </summary>
    public class DepartmentInfoModel : IModelSerialize
    {
        public string Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// 是否可以删除
        /// </summary>
        public bool CanDelete { get; set; } = true;

        public object GetData(bool ignoreOperationType)
        {
            return this;
        }
    }
}
