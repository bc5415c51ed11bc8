/*
 * Models a free-form diagram node with a name, a remark and an icon, and derives IconType from the
 * icon text. GetData hands out the instance itself rather than a DTO.
 */
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Diagram.DiagramObject.CustomImport;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 自定义节点
    /// </summary>
    public class CustomInfoModel : ObjectViewModelBase, IModelSerialize,  IContentProperty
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
        /// Mirrors Name but raises no notification when Name changes.
        /// </summary>
        public string DisplayName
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
            // Also raises IconType, because IconType is computed from Icon.
            set
            {
                _Icon = value;
                OnPropertyChanged("Icon");
                OnPropertyChanged("IconType");
            }
        }
        /// <summary>
        /// Uses an ordinal, case-sensitive match: "custom" gives 1, while null, "Custom" or any
        /// other text gives -1.
        /// </summary>
        public int IconType
        {
            get
            {
                return Icon == "custom" ? 1 : -1;
            }
        }

        private string _Icon;
        #endregion
        /// <summary>
        /// Ignores the flag and returns the live model, not a copy, so later edits show through the
        /// returned reference.
        /// </summary>
        public object GetData(bool ignoreOperationType)
        {
            return this;
        }
    }
}
