/*
 * Bindable diagram node for the import mapping view that pairs an icon key with a list of mapping
 * rows. Assigning ColumnName copies it into the node's first required row, and Update re-announces
 * IconKey so bindings read it again.
 */
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using System.ComponentModel;
using System.Collections.ObjectModel;
using RelationshipDepict.Diagram.DiagramObject;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;
using System.Linq;

namespace RelationshipDepict.CustomImport
{
    public class NodeX : NodeViewModelBase
    {
        private string _iconKey;
        public string IconKey
        {
            get { return _iconKey; }
            set
            {
                _iconKey = value;
                OnPropertyChanged("IconKey");
            }
        }

        private string _columnName;
        public string ColumnName
        {
            get { return _columnName; }
            set
            {
                _columnName = value;
                OnPropertyChanged("ColumnName");
                // Takes effect only once PropertyList exists, normally after
                // CustomImportPropertyFactory.BuildNodePropertyList; a column set earlier is not
                // copied into a list assigned later.
                var rp = PropertyList?.FirstOrDefault(t=>t.IsRequired);
                if (rp != null)
                {
                    rp.Value = this._columnName;
                }
            }
        }


        public CustomImportProperty GetRequiredProperty()
        {
            return PropertyList?.FirstOrDefault(t => t.IsRequired);
        }

        private bool _isMapped;
        /// <summary>
        /// 是否已经映射
        /// </summary>
        [Browsable(false)]
        public bool IsMapped
        {
            get { return _isMapped; }
            set { _isMapped = value; OnPropertyChanged("IsMapped"); }
        }


        /// <summary>
        /// 匹配的规则键值
        /// </summary>
        [Browsable(false)]
        public string RuleKey { get; set; }

        public ObservableCollection<CustomImportProperty> PropertyList { get; set; }

        public DelegateCommand DropCompletedCommand { get; set; }

        public void Update()
        {
            // Raises a change for IconKey without altering its value, making bound views read the
            // icon again.
            OnPropertyChanged("IconKey");
        }
    }
}
