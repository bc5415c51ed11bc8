/*
 * Models a note node on the diagram with a name, a remark and an icon, each raising its own change
 * notification. GetData returns the instance itself, so callers serialize the live object.
 */
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Diagram.DiagramObject.CustomImport;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;


namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 备注节点
    /// </summary>
    public class DescribeInfoModel : ObjectViewModelBase,   IModelSerialize
    {
        #region 属性定义
        /// <summary>
        /// 标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 任务标识
        /// </summary>
        public string TaskId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        private string _Name;
        public  string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Returns Name and raises no notification of its own when Name changes.
        /// </summary>
        public  string DisplayName
        {
            get
            {
                return Name;
            }
        }
        /// <summary>
        /// 描述
        /// </summary>
        private string _Remark;
        public string Remark
        {
            get { return _Remark; }
            set
            {
                _Remark = value;
                OnPropertyChanged("Remark");
            }
        }
        /// <summary>
        /// 图标
        /// </summary>
        
        public string Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                OnPropertyChanged("Icon");
            }
        }
        private string _Icon;
        #endregion
        /// <summary>
        /// Ignores ignoreOperationType. The caller gets this same object, so later edits show in
        /// whatever it holds.
        /// </summary>
        public  object GetData(bool ignoreOperationType)
        {
            return this;
        }
    }
}
