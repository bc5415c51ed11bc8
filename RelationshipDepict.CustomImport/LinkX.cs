/*
 * Bindable diagram link for the import mapping view, carrying its own list of mapping rows next to
 * its drawing state. Setting Text copies the text into the first required row, and setting
 * Direction turns the direction into arrow caps on both ends.
 */
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.DiagramObject;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using System.ComponentModel;

namespace RelationshipDepict.CustomImport
{
    public class LinkX : LinkViewModelBase<NodeX>
    {
        private string _text;
        private CapDirection _direction;
        /// <summary>
        /// Defaults are a 1.0 thick dark gray line; these are the link's own values, separate from
        /// the 线宽 and 颜色 rows in PropertyList.
        /// </summary>
        private double _strokeThickness = 1.0;
        private Color _strokeColor = Colors.DarkGray;
        private bool _isMapped;

        public string Text
        {
            get { return _text; }
            set { 
                _text = value;
                OnPropertyChanged("Text");

                // Copies the text into the first required row, which is Content when PropertyList
                // came from BuildLinkPropertyList. With no list or no required row nothing is
                // copied, and assigning a list later does not pick up text set earlier.
                var rp = PropertyList?.FirstOrDefault(t => t.IsRequired);
                if (rp != null)
                {
                    rp.Value = this._text;
                }

            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public CapDirection Direction
        {
            get { return _direction; }
            set
            {
                _direction = value;
                OnPropertyChanged("Direction");
                // SourceToTarget puts a filled arrow on the target end only, TargetToSource on the
                // source end only, Both on each end, None on neither; any other value leaves the
                // caps as they were.
                switch (value)
                {
                    case CapDirection.None:
                        SourceCapType = CapType.None;
                        TargetCapType = CapType.None;
                        break;
                    case CapDirection.SourceToTarget:
                        SourceCapType = CapType.None;
                        TargetCapType = CapType.Arrow1Filled;
                        break;
                    case CapDirection.TargetToSource:
                        SourceCapType = CapType.Arrow1Filled;
                        TargetCapType = CapType.None;
                        break;
                    case CapDirection.Both:
                        SourceCapType = CapType.Arrow1Filled;
                        TargetCapType = CapType.Arrow1Filled;
                        break;
                }
            }
        }

        /// <summary>
        /// 线条宽度
        /// </summary>
        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set
            {
                _strokeThickness = value;
                OnPropertyChanged("StrokeThickness");
            }
        }

        /// <summary>
        /// 线条颜色
        /// </summary>
        public Color StrokeColor
        {
            get { return _strokeColor; }
            set
            {
                _strokeColor = value;
                OnPropertyChanged("StrokeColor");
            }
        }

        public CustomImportProperty GetRequiredProperty()
        {
            // Same lookup the Text setter writes to; returns null when PropertyList is unset or
            // has no required row.
            return PropertyList?.FirstOrDefault(t => t.IsRequired);
        }

        public ObservableCollection<CustomImportProperty> PropertyList { get; set; }


    
        public bool IsMapped
        {
            get { return _isMapped; }
            set { _isMapped = value; OnPropertyChanged("IsMapped"); }
        }


        [Browsable(false)]
        public string RuleKey { get; set; }

        public DelegateCommand DropCompletedCommand { get; set; }
    }
}
