/*
 * Represents a place node whose name, remark, icon, address and picture raise change notifications
 * for bindings, with DisplayName mirroring Name. GetData hands back the model object itself rather
 * than a DTO, so callers going through IModelSerialize receive this instance whatever flag they
 * pass.
 */
using Newtonsoft.Json;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 场所节点
    /// </summary>
    public class PlaceInfoModel : ObjectViewModelBase, IModelSerialize, IContentProperty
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
        /// <summary>
        /// A read-only view of Name with no backing field of its own.
        /// </summary>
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
        private string _Address;
        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return _Address; }
            set
            {
                _Address = value;
                OnPropertyChanged("Address");
            }
        }
        private string _Pic;
        /// <summary>
        /// 图片
        /// </summary>
        public string Pic
        {
            get { return _Pic; }
            set
            {
                _Pic = value;
                OnPropertyChanged("Pic");
            }
        }

        /// <summary>
        /// 新建后的初始化
        /// </summary>
        public void Initial()
        {
        }
        #endregion
        #region 方法实现
        /// <summary>
        /// The ignoreOperationType flag is not used. The returned object is the live model, so
        /// later property changes show through the reference the caller holds.
        /// </summary>
        public object GetData(bool ignoreOperationType)
        {
            return this;
        }
        #endregion
    }
}
