/*
 * Tree node used by HDropdownSearch. Only Name raises property-change notification through
 * ViewModelBase; the other properties are plain auto-properties. A new node starts with an empty
 * Children list, so it counts as a leaf.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class SimpleTreeNode : Telerik.Windows.Controls.ViewModelBase
    {
        private string _name;

        public SimpleTreeNode()
        {
            Children = new List<SimpleTreeNode>();
        }

        public string Id { get; set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => this.Name);
                }
            }
        }

        public bool IsSelected { get; set; }

        public List<SimpleTreeNode> Children { get; set; }

        public SimpleTreeNode Parent { get; set; }

        public string Description { get; set; }
    }
}
