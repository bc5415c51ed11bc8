/*
 * Represents a transport node with name, remark and icon properties that raise change
 * notifications, with DisplayName mirroring Name. GetData ignores its flag and returns this same
 * model instance.
 */
using Newtonsoft.Json;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 交通工具节点
    /// </summary>
    public class TransportInfoModel : ObjectViewModelBase, IModelSerialize, IContentProperty
    {
        #region 属性定义
        public string Id { get; set; }
        public string TaskId { get; set; }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }
        public string DisplayName
        {
            get
            {
                return Name;
            }
        }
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
        private string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                OnPropertyChanged("Icon");
            }
        }
        #endregion
        #region 方法实现
        /// <summary>
        /// Unlike PhoneInfoModel, no DTO is built. The caller gets the live object, so later edits
        /// are visible through the returned reference.
        /// </summary>
        public object GetData(bool ignoreOperationType)
        {
            return this;
        }
        #endregion
    }
}
