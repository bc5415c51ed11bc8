/*
 * A tree node view model with id, name, parent and child links that raises change notifications
 * for its check state, history flag and child list.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Windows
{
    public class TreeNodeInfo : ViewModelBase
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public bool IsUser { get; set; }
        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        private bool _isHistory;
        public bool IsHistory
        {
            get
            {
                return _isHistory;
            }
            set
            {
                _isHistory = value;
                this.OnPropertyChanged("IsHistory");
            }
        }
       

        public TreeNodeInfo ParentNode { get; set; }
        private List<TreeNodeInfo> _childNodes = new List<TreeNodeInfo>();
        public List<TreeNodeInfo> ChildNodes
        {
            get
            {
                return this._childNodes;
            }
            set
            {
                // Replacing the list raises ChildNodes, but adding to or removing from the
                // existing List raises no notification.
                this._childNodes = value;
                this.OnPropertyChanged("ChildNodes");
            }
        }

        /// <summary>
        /// Equality and hashing use Id alone, so two nodes with the same Id count as one in sets,
        /// dictionaries and Contains, whatever their other values; a null Id throws in both
        /// methods.
        /// </summary>
        public override bool Equals(object obj)
        {
            TreeNodeInfo t1 = obj as TreeNodeInfo;
            if (t1 == null)
                return false;

            return t1.Id.Equals(this.Id);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }

}
