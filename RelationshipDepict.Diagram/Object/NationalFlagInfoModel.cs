/*
 * Flag entry with id, task id, name, remark and icon. Name, Remark and Icon notify on every set,
 * while Id and TaskId are plain properties; GetData hands back the instance itself.
 */
using RelationshipDepict.Dto;
using Newtonsoft.Json;
using System;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 国旗
    /// </summary>
    public class NationalFlagInfoModel : ObjectViewModelBase, IModelSerialize, IContentProperty
    {
        /// <summary>
        /// 主键标识
        /// </summary>
        public string Id { get; set; }
        public string TaskId { get; set; }

        private string _Name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// Read from Name on each access; it has no setter and raises no notification of its own.
        /// </summary>
        public string DisplayName
        {
            get { return Name; }
        }

        private string _Remark;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return _Remark; }
            set { _Remark = value; OnPropertyChanged("Remark"); }
        }

        private string _Icon;
        /// <summary>
        /// 图标
        /// </summary>
        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; OnPropertyChanged("Icon"); }
        }
        /// <summary>
        /// Ignores the flag and returns this same object, not a separate copy.
        /// </summary>
        public object GetData(bool ignoreOperationType)
        {
            return this;
        }
    }
}
