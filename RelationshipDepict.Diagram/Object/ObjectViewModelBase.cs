using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 图对象模型基类：属性变化通知与操作类型
    /// </summary>
    public class ObjectViewModelBase : ViewModelBase
    {
        /// <summary>
        /// 操作类型 0：无 1：新增 2：删除 3：修改 4：合并
        /// </summary>
        public int OperationType { get; set; }
    }
}
