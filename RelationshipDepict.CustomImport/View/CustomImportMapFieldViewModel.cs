/*
 * Drives a field-mapping screen for a tabular import: the user drags grid column headers onto
 * diagram nodes, links or property rows, and each drop or dialog result updates the diagram item
 * and writes an import rule into RuleDict under the item's rule key ("Single", "Source", "Target"
 * or "Link"). InitParm takes a DataTable and model type from a view model passed under "data", and
 * rebuilds the default diagram only when the model type changes. _dictCells records which property
 * of which rule key uses each column. A header is drawn green while its column has any user and
 * grey once it has none. Highlighting works only after RadGridViewLoadedCommand has captured the
 * header cells, and CheckImportState signals that import is possible once every node and link is
 * mapped.
 */
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using RelationshipDepict.CustomImport.View.Dialogs;
using RelationshipDepict.Diagram;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Controls.GridView;
using Miverio.IA.Client.Controls.Behavior;
using static Miverio.IA.Client.Controls.HCombobox;

namespace RelationshipDepict.CustomImport.View
{
    [RegisterViewModelUrl(typeof(CustomImportMapFieldView))]
    public class CustomImportMapFieldViewModel : HViewModelBase
    {
        private string _fileName;
        private bool _isLoaded;
        private MapModel _selectedModel;
        private RadGridView _radGridView;
        private ComboxboxDataList _comboxDataProduct;
        private bool _isModelMapped;
        /// <summary>
        /// Grey brush put back on a header once no property maps that column any more; the hex
        /// string is converted once, when the instance is created.
        /// </summary>
        private SolidColorBrush _defaultHeaderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#767676"));
        private SolidColorBrush _highlightHeaderBrush = Brushes.LimeGreen;
        /// <summary>
        /// Snapshot of the header cells taken when the grid loads. It is empty until
        /// RadGridViewLoadedCommand runs, and until then SetHeaderCellForeground finds nothing and
        /// changes no colour.
        /// </summary>
        private List<GridViewHeaderCell> _headerCells = new List<GridViewHeaderCell>();
        /// <summary>
        /// Maps a column name (or any other text that ended up in a property Value) to the
        /// "PropertyName@RuleKey" entries using it. For example, after property P of the "Source"
        /// node takes column "A", the map holds "A" → ["P@Source"], and "A" stays green while that
        /// list is non-empty.
        /// </summary>
        private Dictionary<string, List<string>> _dictCells = new Dictionary<string, List<string>>();
        /// <summary>
        /// One rule list per diagram item, keyed by the item's RuleKey. BuildDefaultDiagram creates
        /// the keys, and every rule builder indexes this dictionary directly, so a key it never
        /// created raises KeyNotFoundException.
        /// </summary>
        public Dictionary<string, List<CustomImportRuleBase>> RuleDict { get; set; } = new Dictionary<string, List<CustomImportRuleBase>>();

        public ComboxboxDataList ComboxDataProduct
        {
            get => _comboxDataProduct;
            set { _comboxDataProduct = value; OnPropertyChanged(() => ComboxDataProduct); }
        }

        public bool IsModelMapped
        {
            get => _isModelMapped;
            set
            {
                _isModelMapped = value;
                this.OnPropertyChanged("IsModelMapped");
            }
        }

        /// <summary>
        /// Registers this instance with the navigation service and binds each command to its
        /// private handler; the product combobox starts empty and cannot be searched.
        /// </summary>
        public CustomImportMapFieldViewModel()
        {
            NavigationService.SetModel(this);
            ConfirmCommand = new DelegateCommand(new Action<object>(ConfirmExecute));
            SelectIconCommand = new DelegateCommand(new Action<object>(SelectIconCommandExecute));
            RadGridViewLoadedCommand = new DelegateCommand(new Action<object>(RadGridViewLoadedCommandExecute));
            SelectStrokeThicknessCommand = new DelegateCommand(new Action<object>(OnSelectStrokeThicknessCommandExecute));
            SelectStrokeColorCommand = new DelegateCommand(new Action<object>(OnSelectStrokeColorCommandExecute));
            ShowRequiredFieldDialogCommand = new DelegateCommand(new Action<object>(OnShowRequiredFieldDialogCommandExecute));
            DialogConnetionCommand = new DelegateCommand(new Action<object>(OnDialogConnetionCommandExecute));
            SelectLineTypeCommand = new DelegateCommand(new Action<object>(OnSelectLineTypeCommandExecute));
            DialogLineTypeCommand = new DelegateCommand(new Action<object>(OnDialogLineTypeCommandExecute));
            SinglePropertyValueChangedCommand = new DelegateCommand(new Action<object>(OnSinglePropertyValueChangedCommandExecute));
            MultiPropertyValueChangedCommand = new DelegateCommand(new Action<object>(OnMultiPropertyValueChangedCommandExecute));
            SelectMultiColumnCommand = new DelegateCommand(new Action<object>(OnSelectMultiColumnCommandExecute));
            SelectOrgTypeCommand = new DelegateCommand(new Action<object>(OnSelectOrgTypeCommandExecute));
            ComboxDataProduct = new ComboxboxDataList()
            {
                CanSearch = false,
                DownListData = new System.Collections.ObjectModel.ObservableCollection<ComboboxDataModel>()
            };
        }

        #region 导入数据集列表
        private System.Collections.ObjectModel.ObservableCollection<string> _columnList = new System.Collections.ObjectModel.ObservableCollection<string>();

        private System.Data.DataTable _dataTable;

        /// <summary>
        /// Replacing the table also rebuilds ColumnList from the new column names. The value must
        /// not be null, because its Columns are read right after the assignment.
        /// </summary>
        public DataTable DataTable
        {
            get => _dataTable;
            set
            {
                _dataTable = value;
                this.OnPropertyChanged("DataTable");
                // ColumnList is cleared and refilled in place, so views bound to the existing
                // collection see the new names without a ColumnList change notification.
                this.ColumnList.Clear();
                foreach (DataColumn d in DataTable.Columns)
                    this.ColumnList.Add(d.ColumnName);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> ColumnList
        {
            get => _columnList;
            set { _columnList = value; OnPropertyChanged("ColumnList"); }
        }
        #endregion

        #region 编辑映射模型
        private DiagramX _diagramSource = new DiagramX();

        public DiagramX DiagramSource
        {
            get => _diagramSource;
            set
            {
                _diagramSource = value;
                this.OnPropertyChanged("DiagramSource");
            }
        }
        #endregion

        #region 编辑节连线属性

        private ItemViewModelBase _selectedDiagramItem;

        /// <summary>
        /// Setting the selection also points PropertyList at the selected item's own property
        /// collection, so edits in the property panel change that item's properties directly.
        /// </summary>
        public ItemViewModelBase SelectedDiagramItem
        {
            get => _selectedDiagramItem;
            set
            {
                _selectedDiagramItem = value;
                this.OnPropertyChanged("SelectedDiagramItem");
                this.DisplaySelectedItemProperty(_selectedDiagramItem);
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<CustomImportProperty> _propertyList = new System.Collections.ObjectModel.ObservableCollection<CustomImportProperty>();

        public System.Collections.ObjectModel.ObservableCollection<CustomImportProperty> PropertyList
        {
            get => _propertyList;
            set
            {
                _propertyList = value;
                this.OnPropertyChanged("PropertyList");
            }
        }

        private CustomImportProperty _selectedProperty;

        public CustomImportProperty SelectedProperty
        {
            get => _selectedProperty;
            set { _selectedProperty = value; OnPropertyChanged("SelectedProperty"); }
        }
        #endregion

        /// <summary>
        /// Callbacks supplied by the owner of this screen: InitParm reports next as false and
        /// previous as true, and CheckImportState reports import as true once everything is mapped.
        /// </summary>
        public Action<bool> CanGoPreviousHandler { get; set; }

        public Action<bool> CanGoNextHandler { get; set; }

        public Action<bool> CanImportHandler { get; set; }

        /// <summary>
        /// Invoked with true by ConfirmExecute just before the window closes.
        /// </summary>
        public Action<bool> ConfirmComplated;

        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand SelectIconCommand { get; set; }

        public DelegateCommand SelectStrokeThicknessCommand { get; set; }

        public DelegateCommand SelectStrokeColorCommand { get; set; }

        public DelegateCommand ShowRequiredFieldDialogCommand { get; set; }

        public DelegateCommand DialogConnetionCommand { get; set; }

        public DelegateCommand SelectLineTypeCommand { get; set; }

        public DelegateCommand DialogLineTypeCommand { get; set; }

        public DelegateCommand SinglePropertyValueChangedCommand { get; set; }

        public DelegateCommand MultiPropertyValueChangedCommand { get; set; }

        public DelegateCommand SelectMultiColumnCommand { get; set; }

        public DelegateCommand SelectOrgTypeCommand { get; set; }

        public DelegateCommand RadGridViewLoadedCommand { get; private set; }

        /// <summary>
        /// Runs each time this screen receives parameters. Only the "data" entry is used, and its
        /// table always replaces DataTable, while the diagram is rebuilt only when the model type
        /// differs from the one stored earlier.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            CanGoNextHandler?.Invoke( false);
            CanGoPreviousHandler?.Invoke(true);
            
			// A null dictionary, or one without "data", leaves the table, diagram and rules
			// untouched.
			if (param?.ContainsKey("data") == true)
            {
				var vm = param["data"] as CustomImportSelectModelViewModel;

                var dt = vm.DataTable;
                this.DataTable = dt;
                // On the first call _selectedModel is null, so the left side is null, which never
                // equals a model type, and the diagram is built. When a later call brings the same
                // type, the current diagram, rules and highlights are kept and only DataTable and
                // ColumnList are refreshed.
                if (_selectedModel?.ModelType != vm.SelectedModel.ModelType)
                {
                    this._selectedModel = vm.SelectedModel;
                    // All captured headers are reset to grey before _dictCells is cleared, because
                    // after clearing nothing records which headers were highlighted.
                    this._headerCells.ForEach(t => this.SetHeaderCellForeground(t.Column.UniqueName, this._defaultHeaderBrush));
                    this._dictCells.Clear();
                    this.BuildDefaultDiagram();
                }
            }
        }

        /// <summary>
        /// Expects the loaded grid as the argument. If the grid has columns, the first one gets the
        /// "FrontHeaderCellStyle" resource when that resource can be found, and the header cells
        /// existing at this moment are stored; cells created later are not in the list.
        /// </summary>
        private void RadGridViewLoadedCommandExecute(object obj)
        {
            this._radGridView = obj as RadGridView;
            if (_radGridView.Columns.Count > 0)
            {
                if (_radGridView.TryFindResource("FrontHeaderCellStyle") is Style style)
                {
                    _radGridView.Columns[0].HeaderCellStyle = style;
                }
                _headerCells = _radGridView.ChildrenOfType<GridViewHeaderCell>().ToList();
            }
        }

        private void ConfirmExecute(object obj)
        {
            ConfirmComplated?.Invoke(true);
            this.Windowbase.Close();
        }

        /// <summary>
        /// Resets the diagram and RuleDict to the starting layout for the selected model type, and
        /// gives each item its rule key and its first rules. Every item's DropCompletedCommand is
        /// bound to the same drop handler and guard.
        /// </summary>
        private void BuildDefaultDiagram()
        {
            if (_selectedModel != null)
            {
                this.DiagramSource.Clear();
                // RuleDict is emptied before the switch because Dictionary.Add throws
                // ArgumentException when a key such as "Single" already exists.
                RuleDict.Clear();
                switch (_selectedModel.ModelType)
                {
                    case CustomModelType.Entity:
                        {
                            // A single node, selected from the start, with rule key "Single". Its
                            // rule list begins with a FixedValueRule that stores the node's
                            // IconKey under "Icon".
                            var node1 = new NodeX()
                            {
                                ColumnName = "(未设置)",
                                Position = new Point(140, 60),
                                IconKey = "goods",
                                RuleKey = "Single",
                                IsSelected = true,
                                DropCompletedCommand = new DelegateCommand(OnDropCompletedCommandExecute, CanDropCompletedCommand)
                            };

                            CustomImportPropertyFactory.BuildNodePropertyList(node1);
                            this.RuleDict.Add("Single", new List<CustomImportRuleBase>());
                            var rule = new FixedValueRule() { PropertyName = "Icon", FixedValue = node1.IconKey };
                            this.RuleDict["Single"].Add(rule);
                            this.DiagramSource.AddNode(node1);
                        }
                        break;
                    case CustomModelType.OneToOne:

                        // The source node sits at x=40 and the target node at x=320, both at y=60.
                        // Each gets its own rule key and its own FixedValueRule for "Icon".
                        var node11 = new NodeX()
                        {
                            ColumnName = "(未设置)",
                            Position = new Point(40, 60),
                            IconKey = "goods",
                            RuleKey = "Source",
                            DropCompletedCommand = new DelegateCommand(OnDropCompletedCommandExecute, CanDropCompletedCommand)
                        };

                        CustomImportPropertyFactory.BuildNodePropertyList(node11);
                        this.RuleDict.Add("Source", new List<CustomImportRuleBase>());
                        var rule11 = new FixedValueRule() { PropertyName = "Icon", FixedValue = node11.IconKey };
                        this.RuleDict["Source"].Add(rule11);

                        var node12 = new NodeX()
                        {
                            ColumnName = "(未设置)",
                            Position = new Point(320, 60),
                            IconKey = "goods",
                            RuleKey = "Target",
                            DropCompletedCommand = new DelegateCommand(OnDropCompletedCommandExecute, CanDropCompletedCommand)
                        };

                        CustomImportPropertyFactory.BuildNodePropertyList(node12);
                        this.RuleDict.Add("Target", new List<CustomImportRuleBase>());
                        var rule12 = new FixedValueRule() { PropertyName = "Icon", FixedValue = node12.IconKey };
                        this.RuleDict["Target"].Add(rule12);

                        // The link starts with IsMapped true and the text "(空白)", so
                        // CheckImportState waits only for the two nodes to be mapped. Its property
                        // list comes from the factory rather than from BuildNodePropertyList.
                        var link1 = new LinkX()
                        {
                            Source = node11,
                            Target = node12,
                            Text = "(空白)",
                            RuleKey = "Link",
                            IsMapped = true,
                            PropertyList = new System.Collections.ObjectModel.ObservableCollection<CustomImportProperty>(
                                CustomImportPropertyFactory.BuildLinkPropertyList()),
                            DropCompletedCommand = new DelegateCommand(OnDropCompletedCommandExecute, CanDropCompletedCommand)
                        };
                        // The "Link" rules start as a LinkRemarkRule of type Empty holding the
                        // link text, a FixedValueRule for "ConnectionMode" set to "单一的", and a
                        // LinkDirectionRule with default settings. Later link builders find and
                        // update these same instances by type or property name.
                        this.RuleDict.Add("Link", new List<CustomImportRuleBase>());
                        var rule1 = new LinkRemarkRule() { PropertyName = "Content", LinkRemarkType = LinkRemarkType.Empty, Value = link1.Text };
                        this.RuleDict["Link"].Add(rule1);
                        var rule2 = new FixedValueRule() { PropertyName = "ConnectionMode", FixedValue = "单一的" };
                        this.RuleDict["Link"].Add(rule2);
                        var rule3 = new LinkDirectionRule();
                        this.RuleDict["Link"].Add(rule3);
                        this.DiagramSource.AddNode(node11);
                        this.DiagramSource.AddNode(node12);
                        this.DiagramSource.AddLink(link1);
                        break;
                    case CustomModelType.OneToMany:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handles a header-cell drop onto one of three targets: a node shape, a link connection,
        /// or a property row in the list. In each case it writes the column name into the target,
        /// updates the header highlight and rebuilds the matching rule.
        /// </summary>
        private void OnDropCompletedCommandExecute(object obj)
        {
            try
            {
                if (obj is DragEventArgs e)
                {
                    // Reads the dragged object out of the drag data; only a GridViewHeaderCell
                    // payload is acted on. The second value read here is not used afterwards.
                    var t = EvroNix.Controls.DropData.GetValue(e.Data);
                    var d = EvroNix.Controls.DropData.GetData(e.Data);
                    var tt = e.Source;
                    if (t is GridViewHeaderCell grvHeaderCell)
                    {
                        if (tt is RadDiagramShape shape)
                        {
                            // Dropping on a node maps its required property.
                            // UpdateSingleHeaderCell and BuildNodeRule read that property's Value,
                            // not node.ColumnName, so they highlight and store whatever Value
                            // holds at that point.
                            if (shape.DataContext is NodeX node)
                            {
                                var ppt = node.GetRequiredProperty();
                                node.ColumnName = grvHeaderCell.Column.UniqueName;
                                node.IsMapped = true;
                                node.IsSelected = true;
                                // HasError becomes true when any row of the dropped column is null
                                // or blank, as CheckColumnDataEmpty tests it.
                                ppt.HasError = CheckColumnDataEmpty(node.ColumnName);
                                UpdateSingleHeaderCell(node.RuleKey, ppt);
                                BuildNodeRule(node.RuleKey, node.GetRequiredProperty());
                            }
                        }
                        else if (tt is RadDiagramConnection diagramConnection)
                        {
                            // Dropping on a link makes the column its description.
                            // BuildLinkRemarkRule, called without a dialog model, switches the
                            // remark rule to MultiColumn type and copies the property's Value into
                            // it.
                            if (diagramConnection.DataContext is LinkX link)
                            {
                                var ppt = link.GetRequiredProperty();
                                link.Text = grvHeaderCell.Column.UniqueName;
                                link.IsMapped = true;
                                link.IsSelected = true;
                                BuildLinkRemarkRule(ppt);
                                UpdateSingleHeaderCell(link.RuleKey, ppt);
                            }
                        }
                        else if (tt is System.Windows.Controls.ListBoxItem listBoxItem)
                        {
                            // A dropped property row is applied to whichever item is currently
                            // selected, not to an item found from the row, because PropertyList
                            // always shows the selected item's properties.
                            if (listBoxItem.DataContext is CustomImportProperty ppt)
                            {
                                if (SelectedDiagramItem is NodeX node)
                                {
                                    // For a multi-column property the dropped column is added to
                                    // the list held in Value. The text is split on ASCII and
                                    // full-width commas and joined again with the full-width
                                    // comma, and Distinct drops repeats. For example, "A，B" plus
                                    // "A" stays "A，B", and plus "C" becomes "A，B，C". A non-string
                                    // Value is replaced by the single column name.
                                    if (ppt.MapType == PropertyMapType.MultiColumn)
                                    {
                                        var tmplist = new List<string>();
                                        if (ppt.Value is string ss)
                                        {
                                            tmplist = ss.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                            tmplist.Add(grvHeaderCell.Column.UniqueName);
                                            ppt.Value = string.Join("，", tmplist.Distinct());
                                        }
                                        else
                                        {
                                            ppt.Value = grvHeaderCell.Column.UniqueName;
                                        }
                                        UpdateMultiHeaderCell(node.RuleKey, ppt);
                                    }
                                    else
                                    {
                                        ppt.Value = grvHeaderCell.Column.UniqueName;
                                        UpdateSingleHeaderCell(node.RuleKey, ppt);
                                    }
                                    // Only a required property also sets the node's ColumnName and
                                    // IsMapped. IsMapped is what CheckImportState counts, so
                                    // dropping on an optional row never completes the node.
                                    if (ppt.IsRequired)
                                    {
                                        node.ColumnName = grvHeaderCell.Column.UniqueName;
                                        node.IsMapped = true;
                                        ppt.HasError = CheckColumnDataEmpty(node.ColumnName);
                                    }

                                    BuildNodeRule(node.RuleKey, ppt);
                                }
                                else if (this._selectedDiagramItem is LinkX link)
                                {
                                    
                                    // On a link, every dropped property takes the column name as
                                    // its Value. Only a required one also becomes the link text
                                    // and marks the link mapped.
                                    ppt.Value = grvHeaderCell.Column.UniqueName;
                                    if (ppt.IsRequired)
                                    {
                                        link.Text = grvHeaderCell.Column.UniqueName;
                                        link.IsMapped = true;
                                    }
                                    // The direction property is not tied to a header highlight, so
                                    // it skips UpdateSingleHeaderCell. BuildLinkRule is still
                                    // called, and with no dialog model it reads the direction from
                                    // the dropped column.
                                    if(ppt.MapType != PropertyMapType.LinkDirection)
                                    {
                                        UpdateSingleHeaderCell(link.RuleKey, ppt);
                                    }
                                    BuildLinkRule(ppt);
                                }
                            }
                        }
                        // Runs after every header-cell drop, including one whose target matched
                        // none of the branches above.
                        CheckImportState();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Accepts a drop only when the payload is a grid header cell; the event source is read but
        /// not used in the decision.
        /// </summary>
        private bool CanDropCompletedCommand(object obj)
        {
            if (obj is DragEventArgs e)
            {
                var t = EvroNix.Controls.DropData.GetValue(e.Data);
                var tt = e.Source;
                if (t is GridViewHeaderCell)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the icon picker for the selected node. On confirmation the node takes the new
        /// icon. When the icon type changes, the node's property list and rules are rebuilt,
        /// keeping its column mapping and any Remark value.
        /// </summary>
        private void SelectIconCommandExecute(object obj)
        {
            if (_selectedDiagramItem is NodeX nodeX)
            {
                // Both the static LastIconKey and SelectIcon receive the current icon key before
                // the picker is used.
                Dialogs.SelectIconViewModel.LastIconKey = nodeX.IconKey;
                base.NavigationService.OpenWindow<Miverio.IA.Client.Windows.RsToolWindow>(new Uri("tortavio://stationarymodel.view/SelectIconViewModel"), delegate (HViewModelBase para)
                {
                    if (para is SelectIconViewModel vm)
                    {
                        vm.SelectIcon(nodeX.IconKey);
                        vm.ConfirmComplated = delegate (bool rst, string key)
                        {
                            if (rst)
                            {
                                // The node is deselected here and selected again after its
                                // property list is rebuilt.
                                nodeX.IsSelected = false;
                                var s = nodeX;
                                var req = false;
                                var col = s.ColumnName;
                                // req is true when the old and new icons share an icon type. In
                                // that case the property list and rules stay as they are, and only
                                // the Icon value and its rule change below.
                                if (CustomImportPropertyFactory.FindIconType(s.IconKey) == CustomImportPropertyFactory.FindIconType(key))
                                {
                                    req=true;
                                }
                                s.IconKey = key;
                                s.Update();
                                if (!req)
                                {
                                    // The first Remark property with a value is kept before
                                    // BuildNodePropertyList replaces the list, and its value is
                                    // copied into the new list's Remark property.
                                    var remarkp = s.PropertyList.FirstOrDefault(t => t.Name == "Remark" && t.Value !=null);
                                    CustomImportPropertyFactory.BuildNodePropertyList(s);
                                    if (remarkp!=null)
                                    {
                                        var pp = s.PropertyList.FirstOrDefault(t => t.Name == "Remark");
                                        if (pp!=null)
                                        {
                                            pp.Value = remarkp.Value;
                                        }
                                    }
                                    if (RuleDict.ContainsKey(s.RuleKey))
                                    {
                                        var list = RuleDict[s.RuleKey];
                                        // The loop runs backwards so that removing an entry does
                                        // not shift items that have not been visited yet. For
                                        // example, with [Icon, A, B], index 2 removes B, index 1
                                        // removes A and index 0 keeps Icon; a forward loop would
                                        // skip the entry that follows each removal. Rules for
                                        // Icon, Name and the kept Remark survive.
                                        for (int i = list.Count - 1; i >= 0; i--)
                                        {
                                            var rl = list[i];
                                            if (remarkp != null)
                                            {
                                                if(rl.PropertyName == remarkp?.Name)
                                                {
                                                    continue;
                                                }
                                            }
                                           
                                            if (rl.PropertyName != "Icon" && rl.PropertyName != "Name")
                                            {
                                                list.Remove(rl);
                                            }
                                        }
                                    }



                                    // The required property in the new list gets the node's old
                                    // ColumnName, or "(未设置)" when that is empty.
                                    var ppt = s.PropertyList.FirstOrDefault(t => t.IsRequired);
                                    if (ppt != null)
                                    {
                                        ppt.Value = string.IsNullOrEmpty(col) ? "(未设置)": col;
                                        // 清除样式
                                        var ks = _dictCells.Where(t => t.Value.All(x => x.Contains(s.RuleKey))).
                                            Where(t => !t.Value.Contains(ppt.Name + "@" + s.RuleKey)).
                                            Where(t => !t.Value.Contains("Remark@" + s.RuleKey)).ToList();
                                        // ks holds the columns whose every entry contains this
                                        // node's rule key as a substring, except the columns used
                                        // by its required property or by its Remark. Those columns
                                        // turn grey and are dropped. For example, "C" →
                                        // ["Org@Source"] is cleared, while "D" →
                                        // ["Org@Source","P@Target"] is kept. A column with an
                                        // empty list also passes All and is cleared.
                                        ks.ForEach(t => this.SetHeaderCellForeground(t.Key, this._defaultHeaderBrush));
                                        foreach (var k in ks)
                                        {
                                            this._dictCells.Remove(k.Key);
                                        }
                                        // The old column is then highlighted again for the new
                                        // required property.
                                        this.UpdateSingleHeaderCell(s.RuleKey, ppt);
                                    }
                                }
                                // The new key is written to the Icon property whether or not the
                                // list was rebuilt; First requires the list to contain a property
                                // named "Icon".
                                s.PropertyList.First(t => t.Name == "Icon").Value = key;
                                this.PropertyList = s.PropertyList;
                                s.IsSelected = true;
                                // The icon rule is built from the property whose DisplayName is
                                // "图标", which BuildNodeRule turns into a rule according to its
                                // MapType.
                                BuildNodeRule(s.RuleKey,s.PropertyList.FirstOrDefault(t=>t.DisplayName == "图标"));
                                // For icons of the "company" type, each Fixed-type property's
                                // current Value is written as a FixedValueRule, even if the user
                                // has not edited it.
                                if(CustomImportPropertyFactory.FindIconType(s.IconKey) == "company")
                                {
                                    var ppts = s.PropertyList.Where(t => t.MapType == PropertyMapType.Fixed);
                                    foreach (var t in ppts)
                                    {
                                        this.BuildNodeRule(s.RuleKey, t);
                                    }
                                }
                                this.CheckImportState();
                            }
                        };
                    }
                }, nodeX.IconKey);
            }
        }

        /// <summary>
        /// Opens a column-picker dialog for a multi-column property. Columns already named in
        /// Value, split on either comma, start out ticked.
        /// </summary>
        private void OnSelectMultiColumnCommandExecute(object obj)
        {
            if (obj is CustomImportProperty ppt)
            {
                base.NavigationService.OpenWindow<Miverio.IA.Client.Windows.RsToolWindow>(new Uri("tortavio://SelectMultiColumnDialogViewModel"), delegate (HViewModelBase para)
                {
                    if (para is RelationshipDepict.CustomImport.View.Dialogs.SelectMultiColumnDialogViewModel vm)
                    {
                        var li = new List<string>();
                        if (ppt.Value is string ss)
                        {
                            li = ss.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        }
                        foreach (DataColumn dd in this.DataTable.Columns)
                        {
                            vm.ColumnList.Add(new ColumnItem() { IsSelected = li.Contains(dd.ColumnName), Name = dd.ColumnName });
                        }
                        // The ticked names are joined with the full-width comma. When none are
                        // ticked, Value becomes "" rather than null, so UpdateMultiHeaderCell
                        // takes its non-null branch with no columns and removes every highlight
                        // this property held. Highlights and rules change only when a node is
                        // selected.
                        vm.ConfirmComplated = delegate(bool rst, string key) {
                            if (rst)
                            {
                                var colList = from t in vm.ColumnList
                                              where t.IsSelected == true
                                              select t.Name;
                                ppt.Value = string.Join("，", colList);
                                var node = this.SelectedDiagramItem as NodeX;
                                if (node != null)
                                {
                                    UpdateMultiHeaderCell(node.RuleKey, ppt);
                                    this.BuildNodeRule(node.RuleKey, ppt);
                                }
                            }
                        };
                    }
                });
            }
        }

        /// <summary>
        /// Any argument whose text parses as a double becomes the link's stroke thickness; other
        /// input is ignored. The rule is then built from the "线宽" property's Value, not from the
        /// parsed number.
        /// </summary>
        private void OnSelectStrokeThicknessCommandExecute(object obj)
        {
            if (this.SelectedDiagramItem is LinkX link)
            {
                if (double.TryParse(obj?.ToString(), out var s))
                {
                    link.StrokeThickness = s;
                    BuildFixedLinkRule(link.PropertyList.FirstOrDefault(t => t.DisplayName == "线宽"));
                }
            }
        }

        /// <summary>
        /// Only a Color argument is accepted, and only while a link is selected. The rule comes
        /// from the link property whose DisplayName is "颜色".
        /// </summary>
        private void OnSelectStrokeColorCommandExecute(object obj)
        {
            if (obj is Color cr)
            {
                if (this.SelectedDiagramItem is LinkX link)
                {
                    link.StrokeColor = cr;
                    BuildFixedLinkRule(link.PropertyList.FirstOrDefault(t => t.DisplayName == "颜色"));
                }
            }
        }

        /// <summary>
        /// Opens one of two dialogs for a property row: the description dialog for the link
        /// property "连线描述", or the column-or-fixed-value dialog for any other required property.
        /// Other properties open nothing.
        /// </summary>
        private void OnShowRequiredFieldDialogCommandExecute(object obj)
        {
            if (obj is CustomImportProperty ppt)
            {
                if (ppt.DisplayName == "连线描述")
                {
                    base.NavigationService.OpenWindow<Miverio.IA.Client.Windows.RsToolWindow>(new Uri("tortavio://SetConnectionDescriptionDialogViewModel"), delegate (HViewModelBase para)
                    {
                        if (para is SetConnectionDescriptionDialogViewModel vm)
                        {
                            foreach (DataColumn dd in this.DataTable.Columns)
                            {
                                vm.ColumnList.Add(dd.ColumnName);
                            }
                            // The current Value sets the dialog mode: "(空白)" gives Empty, "发生次数"
                            // gives Count, a name found among the table's columns gives
                            // MultiColumn with that column preselected, and any other text gives
                            // Text. For example, "Amount" with a column named "Amount" opens in
                            // MultiColumn mode, and "paid" opens in Text mode.
                            if (ppt.Value?.ToString() == "(空白)")
                            {
                                vm.LinkRemarkType = LinkRemarkType.Empty;
                            }
                            else if (ppt.Value?.ToString() == "发生次数")
                            {
                                vm.LinkRemarkType = LinkRemarkType.Count;
                            }
                            else
                            {
                                if (vm.ColumnList.Count > 0)
                                {
                                    if (vm.ColumnList.Contains(ppt.Value?.ToString()))
                                    {
                                        vm.SelectedColumn = ppt.Value.ToString();
                                        vm.LinkRemarkType = LinkRemarkType.MultiColumn;
                                    }
                                    else
                                    {
                                        vm.LinkRemarkType = LinkRemarkType.Text;
                                        vm.ConntionDes = ppt.Value?.ToString();
                                    }
                                }
                                else
                                {
                                    vm.LinkRemarkType = LinkRemarkType.Text;
                                    vm.ConntionDes = ppt.Value?.ToString();
                                }

                            }
                            vm.ConfirmComplated = delegate (bool rst, string key)
                            {
                                if (rst)
                                {
                                    var std = this.SelectedDiagramItem as LinkX;
                                    if (std != null)
                                    {

                                        // The chosen mode sets both the link text and the property
                                        // Value. Empty and Count store their fixed labels, which
                                        // match no header cell, so UpdateSingleHeaderCell then
                                        // only clears this property's other highlights.
                                        switch (vm.LinkRemarkType)
                                        {
                                            case LinkRemarkType.Empty:
                                                std.Text = "(空白)";
                                                ppt.Value = std.Text;
                                                break;
                                            case LinkRemarkType.Count:
                                                std.Text = "发生次数";
                                                ppt.Value = std.Text;
                                                break;
                                            case LinkRemarkType.Text:
                                                std.Text = vm.ConntionDes;
                                                ppt.Value = vm.ConntionDes;
                                                break;
                                            case LinkRemarkType.MultiColumn:
                                                std.Text = vm.SelectedColumn;
                                                ppt.Value = vm.SelectedColumn;
                                                break;
                                            default:
                                                break;
                                        }

                                        UpdateSingleHeaderCell(std.RuleKey,ppt);

                                        BuildLinkRemarkRule(ppt, vm);
                                    }
                                }
                            };
                        }
                    });
                    return;
                }
                else if (ppt.IsRequired)
                {
                    base.NavigationService.OpenWindow<Miverio.IA.Client.Windows.RsToolWindow>(new Uri("tortavio://SetRequiredFieldDialogViewModel"), delegate (HViewModelBase para)
                    {
                        if (para is SetRequiredFieldDialogViewModel vm)
                        {
                            foreach (DataColumn dd in this.DataTable.Columns)
                            {
                                vm.ColumnList.Add(dd.ColumnName);
                            }

                            // The dialog is prefilled from the node. A ColumnName found in the
                            // table preselects that column, and any other non-empty name opens
                            // fixed-value mode with that text, "(未设置)" becoming null. An empty
                            // ColumnName opens fixed-value mode with no value.
                            if (this._selectedDiagramItem is NodeX item)
                            {
                                if (!string.IsNullOrEmpty(item.ColumnName))
                                {
                                    if (vm.ColumnList.Contains(item.ColumnName))
                                    {
                                        vm.SelectedColumn = item.ColumnName;
                                    }
                                    else
                                    {
                                        vm.IsFixedValue = true;
                                        vm.FixedValue = item.ColumnName == "(未设置)" ? null : item.ColumnName;
                                    }
                                }
                                else
                                {
                                    vm.IsFixedValue = true;
                                }

                                // The first DynamicMapRule under the node's key supplies
                                // IgnoreEmpty, and FixedValueOnEmpty only when empty cells are not
                                // ignored. BuildNodeRule and BuildDynamicRule reuse that same
                                // first rule and add one only when none exists, so a key holds at
                                // most one.
                                if (this.RuleDict[item.RuleKey].Find(t => t is DynamicMapRule) is DynamicMapRule dynamicMapRule)
                                {
                                    vm.IgnoreEmpty = dynamicMapRule.IgnoreEmpty;
                                    if (!dynamicMapRule.IgnoreEmpty)
                                    {
                                        vm.FixedValueOnEmpty = dynamicMapRule.FixedValueOnEmpty;
                                    }
                                }
                            }

                            vm.ConfirmComplated = delegate (bool rst, string key)
                            {
                                if (rst)
                                {
                                    if (this.SelectedDiagramItem is NodeX std)
                                    {
                                        // A fixed value becomes both Value and ColumnName and
                                        // leaves HasError as it was. A column choice also rechecks
                                        // that column for blank cells. Both paths mark the node
                                        // mapped before the import check.
                                        if (vm.IsFixedValue)
                                        {
                                            ppt.Value = vm.FixedValue;
                                            std.ColumnName = vm.FixedValue;
                                            std.IsMapped = true;
                                        }
                                        else
                                        {
                                            ppt.Value = vm.SelectedColumn;
                                            std.ColumnName = vm.SelectedColumn;
                                            std.IsMapped = true;
                                            ppt.HasError = CheckColumnDataEmpty(vm.SelectedColumn);
                                        }
                                        UpdateSingleHeaderCell(std.RuleKey, ppt);

                                        BuildDynamicRule(std.RuleKey,ppt,vm);
                                        this.CheckImportState();
                                    }
                                }
                            };
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Only the "连线方式" property opens the connection-mode dialog. A non-empty current Value is
        /// preselected, and the confirmed key becomes the new Value and its FixedValueRule.
        /// </summary>
        private void OnDialogConnetionCommandExecute(object obj)
        {
            if (obj is CustomImportProperty ppt)
            {
                if (ppt.DisplayName == "连线方式")
                {
                    base.NavigationService.OpenWindow<Miverio.IA.Client.Windows.RsToolWindow>(new Uri("tortavio://SetConnetionTypeDialogViewModel"), delegate (HViewModelBase para)
                    {
                        if (para is SetConnetionTypeDialogViewModel vm)
                        {
                            if (!string.IsNullOrEmpty(ppt.Value?.ToString()))
                                vm.LinkMode = ppt.Value.ToString();
                            vm.ConfirmComplated = delegate (bool rst, string key)
                            {

                                if (rst)
                                {
                                    if (ppt != null)
                                    {
                                        ppt.Value = key;
                                    }
                                    BuildFixedLinkRule(ppt);
                                }
                            };
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds the selected node's rule for the property as it is now valued; nothing happens
        /// when a link or nothing is selected.
        /// </summary>
        private void OnSelectOrgTypeCommandExecute(object obj)
        {
            if (obj is CustomImportProperty ppt)
            {
                if (this.SelectedDiagramItem is NodeX std)
                {
                    this.BuildNodeRule(std.RuleKey,ppt);
                }
            }
        }

        private void OnSelectLineTypeCommandExecute(object obj)
        {
        }

        /// <summary>
        /// Opens the direction dialog for the link property "方向". It is prefilled only when Value
        /// is set and a LinkDirectionRule in "Link" carries this property's name.
        /// </summary>
        private void OnDialogLineTypeCommandExecute(object obj)
        {
            if (obj is CustomImportProperty ppt)
            {
                if (ppt.DisplayName == "方向")
                {
                    base.NavigationService.OpenWindow<Miverio.IA.Client.Windows.RsToolWindow>(new Uri("tortavio://SetLineTypeDialogViewModel"), delegate (HViewModelBase para)
                    {
                        if (para is SetLineDirectionDialogViewModel vm)
                        {
                            foreach (DataColumn dd in this.DataTable.Columns)
                            {
                                vm.ColumnList.Add(dd.ColumnName);
                            }

                            if (ppt.Value != null)
                            {
                                if (this.RuleDict["Link"].Find(t => t.PropertyName == ppt.Name) is LinkDirectionRule dr)
                                {
                                    // A fixed value is stored as "固定连线方向（X）". Removing the prefix
                                    // and trimming the full-width brackets gives back "X" as the
                                    // preselected direction.
                                    if (ppt.Value.ToString().Contains("固定连线方向"))
                                    {
                                        vm.DirectionType = "固定连线方向";
                                        vm.SelectedFixedDirection = ppt.Value.ToString().Replace("固定连线方向", "").TrimStart('（').TrimEnd('）');
                                    }
                                    else if (ppt.Value.ToString().Contains("动态连线方向"))
                                    {
                                        vm.DirectionType = "动态连线方向";
                                        // Dynamic mode shows the rule's column and its four value
                                        // lists joined with full-width commas. DirectionDict must
                                        // hold all four directions, because the indexer throws for
                                        // a missing key.
                                        vm.SelectedColumn = dr.ColumnName;
                                        vm.NullValue = string.Join("，", dr.DirectionDict[CapDirection.None]);
                                        vm.RightValue = string.Join("，", dr.DirectionDict[CapDirection.SourceToTarget]);
                                        vm.LeftValue = string.Join("，", dr.DirectionDict[CapDirection.TargetToSource]);
                                        vm.TwoWayValue = string.Join("，", dr.DirectionDict[CapDirection.Both]);
                                    }
                                }

                            }

                            vm.ConfirmComplated = delegate (bool rst, string key)
                            {
                                if (rst)
                                {
                                    if (this._selectedDiagramItem is LinkX link)
                                    {
                                        // Fixed mode also sets the link's Direction at once, while
                                        // dynamic mode only shows the chosen column in Value.
                                        // BuildLinkRule then sends the dialog model to
                                        // BuildLinkDirectionRule because of the "方向" display name.
                                        if (vm.IsFixedDirection)
                                        {
                                            ppt.Value = $"固定连线方向（{vm.SelectedFixedDirection}）";
                                            link.Direction = vm.FixedDirection;
                                        }
                                        else
                                        {
                                            ppt.Value = $"动态连线方向（{vm.SelectedColumn}）";
                                        }
                                        BuildLinkRule(ppt, vm);
                                    }
                                }
                            };
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Resolves the rule key from the selected item. When nothing is selected the key stays
        /// empty and the RuleDict lookup throws. Clearing a value removes that property's rule.
        /// Setting a value adds or updates a node's rule; for a link it updates only the highlight.
        /// </summary>
        private void OnSinglePropertyValueChangedCommandExecute(object obj)
        {
            if(obj is CustomImportProperty ppt)
            {
                string ruleKey = string.Empty;
                if (this.SelectedDiagramItem is NodeX node)
                {
                    ruleKey = node.RuleKey;
                }
                else if (this.SelectedDiagramItem is LinkX link)
                {
                    ruleKey = link.RuleKey;
                }
                // Only the first rule carrying the property's name is removed, whatever its rule
                // type.
                if(ppt.Value == null)
                {
                    var rul = this.RuleDict[ruleKey].Find(t => t.PropertyName == ppt.Name);
                    if (rul != null)
                    {
                        this.RuleDict[ruleKey].Remove(rul);
                    }
                }
                else if (this.SelectedDiagramItem is NodeX)
                {
                    this.BuildNodeRule(ruleKey, ppt);
                }
                // The highlight update runs for nodes and links alike; a null Value removes this
                // property's entry from every column.
                UpdateSingleHeaderCell(ruleKey,ppt);
            }
        }

        /// <summary>
        /// Keeps _dictCells and header colours in step with a single-column property. The entry is
        /// "Name@RuleKey", for example "P@Source". A null Value removes the entry everywhere, and a
        /// column whose list becomes empty turns grey but stays in the map with an empty list.
        /// </summary>
        private void UpdateSingleHeaderCell(string ruleKey,CustomImportProperty ppt)
        {
            string v = ppt.Name + "@" + ruleKey;
            if (ppt.Value == null)
            {
                var ks1 = this._dictCells.Where(t => t.Value.Contains(v)).ToList();
                foreach (var k in ks1)
                {
                    k.Value.Remove(v);
                    if(k.Value.Count == 0)
                    {
                        this.SetHeaderCellForeground(k.Key, this._defaultHeaderBrush);
                    }
                }
            }
            else
            {
                // With a Value, the entry is filed under that text and the header turns green,
                // then removed from every other column. For example, moving P@Source from "A" to
                // "B" leaves "B" → ["P@Source"] and greys "A", unless "A" still lists, say,
                // "Q@Target", which keeps it green.
                string col = ppt.Value.ToString();
                if (!this._dictCells.ContainsKey(col))
                {
                    this._dictCells.Add(col, new List<string>() { v });
                    this.SetHeaderCellForeground(col, this._highlightHeaderBrush);
                }
                else if (!this._dictCells[col].Contains(v))
                {
                    this._dictCells[col].Add(v);
                    this.SetHeaderCellForeground(col, this._highlightHeaderBrush);
                }
                // 清除其它项
                var ks = this._dictCells.Where(t => t.Key != col).Where(t => t.Value.Contains(v)).ToList();
                foreach (var k in ks)
                {
                    this._dictCells[k.Key].Remove(v);
                }
                // Every other column left with an empty list is removed and greyed here, including
                // lists emptied earlier by the null branch.
                var kss = this._dictCells.Where(t => t.Key != col).Where(t => t.Value.Count == 0).Select(t => t.Key).ToList();
                foreach (var k in kss)
                {
                    this._dictCells.Remove(k);
                    this.SetHeaderCellForeground(k, this._defaultHeaderBrush);
                }
            }
        }

        /// <summary>
        /// Applies an edited multi-column value. For a node, an existing MultiColumnFieldRule takes
        /// the split list, the rule is rebuilt and the highlights updated, and Value must not be
        /// null because ToString is called on it.
        /// </summary>
        private void OnMultiPropertyValueChangedCommandExecute(object obj)
        {
            if(obj is CustomImportProperty ppt)
            {
                if(this.SelectedDiagramItem is NodeX nodex)
                {
                    var rul = this.RuleDict[nodex.RuleKey].Find(t => t.PropertyName == ppt.Name);
                    if(rul != null)
                    {
                        if(rul is MultiColumnFieldRule mulCol)
                        {
                            mulCol.ColumnList = ppt.Value.ToString().Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        }
                    }
                    this.BuildNodeRule(nodex.RuleKey, ppt);
                    this.UpdateMultiHeaderCell(nodex.RuleKey, ppt);
                }
                else if (this.SelectedDiagramItem is LinkX link)
                {
                    // For a link, Value must be an ObservableCollection<string>. Only an existing
                    // MultiColumnFieldRule is updated, and no rule is added and no highlight
                    // changed.
                    var rul = this.RuleDict["Link"].Find(t => t.PropertyName == ppt.Name);
                    if (rul != null)
                    {
                        if (rul is MultiColumnFieldRule mulCol)
                        {
                            mulCol.ColumnList = (ppt.Value as System.Collections.ObjectModel.ObservableCollection<string>).ToList();
                        }
                    }
                    
                }

                
            }
        }

        /// <summary>
        /// Works like UpdateSingleHeaderCell, but for each column named in a comma list. For
        /// example, "Tags@Single" with "A，B" highlights A and B, and a later "B，C" removes the
        /// entry from A (greying A if nothing else uses it) and adds C.
        /// </summary>
        private void UpdateMultiHeaderCell(string ruleKey, CustomImportProperty ppt)
        {
            string v = ppt.Name + "@" + ruleKey;
            if (ppt.Value == null)
            {
                var ks1 = this._dictCells.Where(t => t.Value.Contains(v)).ToList();
                foreach (var k in ks1)
                {
                    k.Value.Remove(v);
                    if (k.Value.Count == 0)
                    {
                        this.SetHeaderCellForeground(k.Key, this._defaultHeaderBrush);
                    }
                }
            }
            else
            {
                // Parts are not trimmed, so "A, B" yields " B", which matches no header name and
                // is highlighted nowhere.
                var cols = ppt.Value.ToString().Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string col in cols)
                {
                    if (!this._dictCells.ContainsKey(col))
                    {
                        this._dictCells.Add(col, new List<string>() { v });
                        this.SetHeaderCellForeground(col, this._highlightHeaderBrush);
                    }
                    else if (!this._dictCells[col].Contains(v))
                    {
                        this._dictCells[col].Add(v);
                        this.SetHeaderCellForeground(col, this._highlightHeaderBrush);
                    }
                }
                // 清除其它项
                var ks = this._dictCells.Where(t => !cols.Contains(t.Key)).Where(t => t.Value.Contains(v)).ToList();
                foreach (var k in ks)
                {
                    this._dictCells[k.Key].Remove(v);
                }
                var kss= this._dictCells.Where(t => !cols.Contains(t.Key)).Where(t => t.Value.Count == 0).Select(t=>t.Key).ToList();
                foreach (var k in kss)
                {
                    this._dictCells.Remove(k);
                    this.SetHeaderCellForeground(k, this._defaultHeaderBrush);
                }
            }
        }

        /// <summary>
        /// 设置列头颜色
        /// </summary>
        /// <param name="name"></param>
        /// <param name="brush"></param>
        private void SetHeaderCellForeground(string name, Brush brush)
        {
            // Cells are matched by the column's UniqueName. Names without a captured cell, such as
            // fixed values or "(空白)", are ignored.
            var cell = this._headerCells.Find(t => t.Column?.UniqueName == name);
            if(cell != null)
            {
                cell.Foreground = brush;
            }
        }

        // 检测是否可以导入
        private void CheckImportState()
        {
            // Only a true result is ever sent to CanImportHandler. While any item or link is
            // unmapped, nothing is reported.
            if(this.DiagramSource.InternalItems.All(t => t.IsMapped))
            {
                if(this.DiagramSource.InternalLinks.All(t => t.IsMapped))
                {
                    CanImportHandler?.Invoke(true);
                }
            }
        }

        /// <summary>
        /// The property panel follows the selection, and a null or unknown item clears it.
        /// </summary>
        private void DisplaySelectedItemProperty(ItemViewModelBase item)
        {
            if(item is NodeX node)
            {
                this.PropertyList = node.PropertyList;
            }
            else if(item is LinkX link)
            {
                this.PropertyList = link.PropertyList;
            }
            else
            {
                this.PropertyList = null;
            }
        }

        #region 导入规则
        /// <summary>
        /// Creates or updates one rule in the key's list according to the property's MapType.
        /// LinkRemark, LinkDirection and any other map types add nothing.
        /// </summary>
        private void BuildNodeRule(string ruleKey,CustomImportProperty ppt)
        {
            if (ppt.MapType == PropertyMapType.Dynamic)
            {
                DynamicMapRule dr;
                var dynamicRule = RuleDict[ruleKey].Find(t => t is DynamicMapRule) as DynamicMapRule;
                if (dynamicRule == null)
                {
                    dr = new DynamicMapRule();
                    this.RuleDict[ruleKey].Add(dr);
                }
                else
                {
                    dr = dynamicRule;
                    
                }
                // A drop always sets IgnoreEmpty to true and clears fixed-value mode.
                // FixedValueOnEmpty and FixedValue keep whatever the dialog stored before.
                dr.PropertyName = ppt.Name;
                dr.IsFixedValue = false;
                dr.ColumnName = ppt.Value?.ToString();
                dr.IgnoreEmpty = true;
            }
            else if (ppt.MapType == PropertyMapType.MultiColumn)
            {
                // A multi-column rule is matched by both type and property name, so one node can
                // hold several. Its ColumnList is replaced only when Value is a string and
                // otherwise keeps its old list.
                var mulRule = this.RuleDict[ruleKey].Find(t => (t is MultiColumnFieldRule) && ((MultiColumnFieldRule)t).PropertyName == ppt.Name) as MultiColumnFieldRule;
                if(mulRule == null)
                {
                    mulRule = new MultiColumnFieldRule();
                    mulRule.PropertyName = ppt.Name;
                    this.RuleDict[ruleKey].Add(mulRule);
                }
                if(ppt.Value is string ss)
                {
                    var li = ss.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    mulRule.ColumnList = li;
                }
                Console.WriteLine("【3】" + string.Join(",", mulRule.ColumnList));
                
            }
            else if (ppt.MapType == PropertyMapType.SingleColumn)
            {
                // A SingleColumnFieldRule is found by property name and takes the Value text as
                // its column; a null Value stores a null column.
                var scolRule = this.RuleDict[ruleKey].Find(t => t is SingleColumnFieldRule && ((SingleColumnFieldRule)t).PropertyName == ppt.Name) as SingleColumnFieldRule;
                if(scolRule == null)
                {
                    scolRule = new SingleColumnFieldRule();
                    this.RuleDict[ruleKey].Add(scolRule);
                }
                scolRule.PropertyName = ppt.Name;
                scolRule.ColumnName = ppt.Value?.ToString();
            }
            else if (ppt.MapType == PropertyMapType.Fixed)
            {
                // A FixedValueRule is found by property name, and its FixedValue is the Value text
                // or null.
                var fixRule = this.RuleDict[ruleKey].Find(t => t is FixedValueRule && ((FixedValueRule)t).PropertyName == ppt.Name) as FixedValueRule;
                if (fixRule == null)
                {
                    fixRule = new FixedValueRule();
                    this.RuleDict[ruleKey].Add(fixRule);
                }
                fixRule.PropertyName = ppt.Name;
                fixRule.FixedValue = ppt.Value?.ToString();
            }
        }

        /// <summary>
        /// Writes the required-field dialog's choice into the key's single DynamicMapRule. Fixed
        /// mode changes only FixedValue, leaving ColumnName and IgnoreEmpty as they were. Column
        /// mode takes the column from Value, which the dialog handler has just set to the chosen
        /// column.
        /// </summary>
        private void BuildDynamicRule(string ruleKey, CustomImportProperty ppt, SetRequiredFieldDialogViewModel vm)
        {
            DynamicMapRule dr ;
            var dynamicRule = RuleDict[ruleKey].Find(t => t is DynamicMapRule) as DynamicMapRule;
            if (dynamicRule == null)
            {
                dr = new DynamicMapRule();
                this.RuleDict[ruleKey].Add(dr);
            }
            else
            {
                dr = dynamicRule;
            }
            dr.PropertyName = ppt.Name;
            dr.IsFixedValue = vm.IsFixedValue;
            if (vm.IsFixedValue)
            {
                dr.FixedValue = vm.FixedValue;
            }
            else
            {
                dr.ColumnName = ppt.Value?.ToString();
                dr.IgnoreEmpty = vm.IgnoreEmpty;
                if (!dr.IgnoreEmpty)
                {
                    dr.FixedValueOnEmpty = vm.FixedValueOnEmpty;
                }
            }
        }

        /// <summary>
        /// 处理连线属性
        /// </summary>
        /// <param name="ppt"></param>
        /// <param name="obj"></param>
        private void BuildLinkRule(CustomImportProperty ppt,object obj = null)
        {
            // The link property is picked by DisplayName, and any other name produces no rule; obj
            // is passed on to the remark and direction builders only.
            switch (ppt.DisplayName)
            {
                case "连线描述":
                    BuildLinkRemarkRule(ppt, obj);
                    break;
                case "连线方式":
                    BuildFixedLinkRule(ppt);
                    break;
                case "方向":
                    BuildLinkDirectionRule(ppt, obj);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 处理连线描述
        /// </summary>
        /// <param name="ppt"></param>
        /// <param name="obj"></param>
        private void BuildLinkRemarkRule(CustomImportProperty ppt , object obj = null)
        {
            // Works only on the first LinkRemarkRule in "Link", creating one if none exists.
            // Without a dialog model it becomes MultiColumn with Value as the column.
            if (ppt.MapType == PropertyMapType.LinkRemark)
            {
                LinkRemarkRule remarkRule;
                var lRule = RuleDict["Link"].Find(t => t is LinkRemarkRule) as LinkRemarkRule;
                if (lRule == null)
                {
                    remarkRule = new LinkRemarkRule();
                    this.RuleDict["Link"].Add(remarkRule);
                }
                else
                {
                    remarkRule = lRule;
                }
                remarkRule.PropertyName = ppt.Name;
                if (obj == null)
                {
                    remarkRule.LinkRemarkType = LinkRemarkType.MultiColumn;
                    remarkRule.Value = ppt.Value?.ToString();
                }
                else if(obj is SetConnectionDescriptionDialogViewModel vm)
                {
                    // With a dialog model, Empty and Count change only the type. For example,
                    // switching from column "Amount" to Count leaves Value "Amount" in the rule,
                    // with type Count.
                    remarkRule.LinkRemarkType = vm.LinkRemarkType;
                    if(vm.LinkRemarkType == LinkRemarkType.Text)
                    {
                        remarkRule.Value = vm.ConntionDes;
                    }
                    else if(vm.LinkRemarkType == LinkRemarkType.MultiColumn)
                    {
                        remarkRule.Value = vm.SelectedColumn;
                    }
                }
            }
        }

        /// <summary>
        /// 处理连线方向
        /// </summary>
        /// <param name="ppt"></param>
        /// <param name="obj"></param>
        private void BuildLinkDirectionRule(CustomImportProperty ppt, object obj)
        {
            // With no dialog model (a column dropped on the row) the direction is read from the
            // column in Value, its value lists kept. In dynamic mode each direction's value list
            // is replaced by the dialog's entries, so values removed or moved in the dialog leave
            // their old direction. For example, the input "b，a" gives "b", "a", and an empty
            // input an empty list.
            if (ppt.MapType == PropertyMapType.LinkDirection)
            {
                LinkDirectionRule linkDirectionRule ;
                var linkRule = RuleDict["Link"].Find(t => t is LinkDirectionRule) as LinkDirectionRule;
                if (linkRule == null)
                {
                    linkDirectionRule = new LinkDirectionRule();
                    this.RuleDict["Link"].Add(linkDirectionRule);
                }
                else
                {
                    linkDirectionRule = linkRule;
                }
                linkDirectionRule.PropertyName = ppt.Name;
                if (obj == null)
                {
                    linkDirectionRule.IsFixedDirection = false;
                    linkDirectionRule.ColumnName = ppt.Value?.ToString();
                }
                else if (obj is SetLineDirectionDialogViewModel vm)
                {
                    // Fixed mode sets only the direction, and the column and value lists stay as
                    // they were.
                    linkDirectionRule.IsFixedDirection = vm.IsFixedDirection;
                    if (linkDirectionRule.IsFixedDirection)
                    {
                        linkDirectionRule.FixedDirection = vm.FixedDirection;
                    }
                    else
                    {
                        linkDirectionRule.ColumnName = vm.SelectedColumn;

                        var li = new List<string>();
                        if (!string.IsNullOrEmpty(vm.NullValue))
                        {
                            // Parts are split on either comma and repeats are dropped, so "a，a,b"
                            // gives "a", "b". LeftValue fills TargetToSource and RightValue fills
                            // SourceToTarget.
                            li.AddRange(vm.NullValue.Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        linkDirectionRule.DirectionDict[CapDirection.None] = li.Distinct().ToList();
                        li = new List<string>();
                        if (!string.IsNullOrEmpty(vm.LeftValue))
                        {
                            li.AddRange(vm.LeftValue.Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        linkDirectionRule.DirectionDict[CapDirection.TargetToSource] = li.Distinct().ToList();
                        li = new List<string>();
                        if (!string.IsNullOrEmpty(vm.RightValue))
                        {
                            li.AddRange(vm.RightValue.Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        linkDirectionRule.DirectionDict[CapDirection.SourceToTarget] = li.Distinct().ToList();
                        li = new List<string>();
                        if (!string.IsNullOrEmpty(vm.TwoWayValue))
                        {
                            li.AddRange(vm.TwoWayValue.Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        linkDirectionRule.DirectionDict[CapDirection.Both] = li.Distinct().ToList();

                    }
                }
            }
        }

        /// <summary>
        /// 处理固定一致性规则
        /// </summary>
        /// <param name="ppt"></param>
        private void BuildFixedLinkRule(CustomImportProperty ppt)
        {
            // Non-Fixed properties are skipped. The rule is found by property name alone and used
            // as a FixedValueRule, and its PropertyName is set only when it is created. Callers
            // pass FirstOrDefault results, so the link's list must contain the display name they
            // look up.
            if (ppt.MapType == PropertyMapType.Fixed)
            {
                var fixedRule = this.RuleDict["Link"].Find(t => (t.PropertyName == ppt.Name)) as FixedValueRule;
                if(fixedRule == null)
                {
                    fixedRule = new FixedValueRule();
                    this.RuleDict["Link"].Add(fixedRule);
                    fixedRule.PropertyName = ppt.Name;
                }
                fixedRule.FixedValue = ppt.Value?.ToString();
            }
        }

        #endregion

        /// <summary>
        /// 检测列表数据是否有空值
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        private bool CheckColumnDataEmpty(string col)
        {
            // Returns true at the first null or blank cell; DBNull.Value's text is empty, so
            // database nulls count as blank. An unknown column or a table with no rows gives
            // false. For example, cells "x", "" return true at the second row.
            if (DataTable.Columns.Contains(col))
            {
                for (int r = 0; r < DataTable.Rows.Count; r++)
                {
                    var v = this.DataTable.Rows[r][col];
                    if(v == null || string.IsNullOrWhiteSpace(v.ToString()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
