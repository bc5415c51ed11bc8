/*
 * Models an event node with a name, an optional time, a remark and an icon, each setter raising a
 * change notification. The ImportMappingField attributes tell a custom import which column feeds
 * which property. Icon comes first, then the required Name, then EventTime and Remark, which both
 * use Order 3. GetData returns the instance itself rather than a DTO.
 */
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Diagram.DiagramObject.CustomImport;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using System;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 事件节点
    /// </summary>
    public class EventInfoModel : ObjectViewModelBase, IModelSerialize, IContentProperty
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
        /// <summary>
        /// Name is the only import field this node requires.
        /// </summary>
        [ImportMappingField(MapType = PropertyMapType.Dynamic, Name = "名称", IsRequired = true, Order = 2)]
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
        /// 时间
        /// </summary>
        private DateTime? _eventTime;
        /// <summary>
        /// Nullable, so an event without a known time keeps null, and an import may leave it unset
        /// because the field is not required.
        /// </summary>
        [ImportMappingField(MapType = PropertyMapType.SingleColumn, Name = "时间", IsRequired = false, Order = 3)]
        public DateTime? EventTime
        {
            get { return _eventTime; }
            set
            {
                _eventTime = value;
                OnPropertyChanged("EventTime");
            }
        }
        /// <summary>
        /// 描述
        /// </summary>
        private string _Remark;
        [ImportMappingField(MapType = PropertyMapType.MultiColumn, Name = "描述", IsRequired = false, Order = 3)]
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
        private string _Icon;
        [ImportMappingField(MapType = PropertyMapType.Fixed, Name = "图标", IsRequired = false, Order = 1)]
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
        /// Ignores the flag; callers receive this live object, not a converted copy.
        /// </summary>
        public  object GetData(bool ignoreOperationType)
        {
            return this;
        }
        #endregion
    }
}
