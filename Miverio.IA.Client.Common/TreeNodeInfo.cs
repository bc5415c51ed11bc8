/*
 * A bindable tree node with a parent link and a list of children. IsChecked, IsHistory and
 * ChildNodes raise PropertyChanged, while Id, Name, IsUser and ParentNode do not. Equality and
 * hashing depend only on Id, so two nodes with the same Id are treated as the same item in
 * collections, whatever their names or positions.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Common
{
    public class TreeNodeInfo : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty, non-null list. Adding to it raises no notification; only replacing
        /// the whole list does.
        /// </summary>
        private List<TreeNodeInfo> _childNodes = new List<TreeNodeInfo>();
        /// <summary>
        /// 节点ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 节点名称
        /// </summary>
        public string Name { get; set; }
        private bool _isChecked;
        private bool _isHistory;

        /// <summary>
        /// 节点是否是联系人
        /// </summary>
        public bool IsUser { get; set; }
        /// <summary>
        /// 节点是否选中
        /// </summary>
        public bool IsChecked
        {
            set
            {
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
            get
            {
                return _isChecked;
            }
        }
        /// <summary>
        /// 是否是通讯记录人
        /// </summary>

        public bool IsHistory
        {
            set
            {
                _isHistory = value;
                this.OnPropertyChanged("IsHistory");
            }
            get
            {
                return _isHistory;
            }
        }
        /// <summary>
        /// 节点的父节点
        /// </summary>
        public TreeNodeInfo ParentNode { get; set; }
        /// <summary>
        /// 节点的子节点集合
        /// </summary>
        public List<TreeNodeInfo> ChildNodes { get { return _childNodes; } set { _childNodes = value; OnPropertyChanged("ChildNodes"); } }

        public override bool Equals(object obj)
        {
            if (obj is TreeNodeInfo node)
            {
                // Compares Ids with ordinal string equality and ignores every other field.
                return node.Id.Equals(Id);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Id must be set before the node is put into a hash-based collection and must not
            // change while it is there, or lookups will miss it.
            return Id.GetHashCode();
        }
    }
}
