/*
 * Drives the ComboBoxes in a Telerik RadGridView header row, each choosing which TableHeader a
 * source-file column maps to. When the TableHeaderCell attached property is set,
 * TableHeaderCellChanged picks an initial selection: first from added-column data, then from the
 * file's own template, then from the regex rules of the default template. The SelectionChanged
 * handler then records the user's choice and recolours the combos to mark blank, duplicated or
 * uniquely mapped columns. Every instance shares the static headerMaps, keyed by file Id, so
 * InitTableMaps must run for a file before its header cells are bound.
 */
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Import
{
    public class TableMapComboBoxBehavior : Behavior<ComboBox>
    {
        /// <summary>
        /// Per file Id, one entry per grid column (by column UniqueName), holding the TableHeader
        /// chosen for it; Header stays null while the column is unmapped.
        /// </summary>
        private static Dictionary<string, List<TableHeaderMap>> headerMaps = new Dictionary<string, List<TableHeaderMap>>();

        private static Brush rightBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0089ff"));

        /// <summary>
        /// Looked up once when the type is first used; the "as" cast yields null if the resource is
        /// missing or is not a SolidColorBrush.
        /// </summary>
        private static Brush errorBrush = Application.Current.Resources["Tortavio_Brush_Hight_Red"] as SolidColorBrush;

        private static Brush repeatBrush = Application.Current.Resources["Tortavio_Brush_Green"] as SolidColorBrush;

        /// <summary>
        /// Idempotent: an existing list for the id is kept, so mappings already made are not lost.
        /// </summary>
        public static void InitTableMaps(string id)
        {
            if (!headerMaps.ContainsKey(id))
            {
                headerMaps.Add(id, new List<TableHeaderMap>());
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when InitTableMaps has not been called for this id.
        /// </summary>
        public static List<TableHeaderMap> GetHeaderMaps(string id)
        {
            return headerMaps[id];
        }

        /// <summary>
        /// Drops the mappings of every file at once, not just one.
        /// </summary>
        public static void ClearHeaderMaps()
        {
            headerMaps.Clear();
        }

        /// <summary>
        /// Attached to the behavior instance itself, so handlers read it with GetFile(this).
        /// </summary>
        public static readonly DependencyProperty FileProperty = DependencyProperty.RegisterAttached("File", typeof(ImportFileViewModel), typeof(TableMapComboBoxBehavior), new PropertyMetadata(null));

        public static ImportFileViewModel GetFile(DependencyObject obj)
        {
            return (ImportFileViewModel)obj.GetValue(FileProperty);
        }

        public static void SetFile(DependencyObject obj, ImportFileViewModel value)
        {
            obj.SetValue(FileProperty, value);
        }

        /// <summary>
        /// Setting this property is what triggers the initial selection in TableHeaderCellChanged.
        /// </summary>
        public static readonly DependencyProperty TableHeaderCellProperty = DependencyProperty.RegisterAttached("TableHeaderCell", typeof(FrameworkElement), typeof(TableMapComboBoxBehavior), new PropertyMetadata(null, TableHeaderCellChanged));

        public static FrameworkElement GetTableHeaderCell(DependencyObject obj)
        {
            return (FrameworkElement)obj.GetValue(TableHeaderCellProperty);
        }

        public static void SetTableHeaderCell(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(TableHeaderCellProperty, value);
        }

        /// <summary>
        /// Picks the initial ComboBox selection for one header cell. SelectedIndex 0 stands for the
        /// empty, unmapped entry. Setting SelectedValue or SelectedIndex here also fires
        /// AssociatedObject_SelectionChanged, which colours the combo.
        /// </summary>
        private static void TableHeaderCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The property is attached to the behavior, not to the ComboBox, so d is the
                // behavior instance.
                TableMapComboBoxBehavior _this = d as TableMapComboBoxBehavior;
                if (_this == null)
                {
                    return;
                }

                GridViewHeaderCell cell = e.NewValue as GridViewHeaderCell;
                if (cell == null || string.IsNullOrEmpty(cell.Column.UniqueName))
                {
                    return;
                }

                var file = GetFile(_this);
                if (file == null)
                {
                    return;
                }

                // Find or create this column's entry, so the later steps always have one to fill
                // in.
                TableHeaderMap hm = headerMaps[file.Id].FirstOrDefault(T => T.MapCellName == cell.Column.UniqueName);
                if (hm == null)
                {
                    hm = new TableHeaderMap
                    {
                        MapCellName = cell.Column.UniqueName,
                        Header = null,
                    };
                    headerMaps[file.Id].Add(hm);
                }

                // Regardless of any file template, the added-columns branch and the regex fallback
                // both look up headers in the default template.
                MapTemplate template = FilePreviewViewModel.DefaultTemplate;
                // 判断是否为后期新增列,如果是优先取原来值
                if (FilePreviewViewModel.AddColums.TryGetValue(file.Id, out Dictionary<string, KeyValuePair<string, string>> addColumnDic) && addColumnDic.ContainsKey(cell.Column.UniqueName))
                {
                    // For a column added afterwards, the stored pair's Key is matched against
                    // Header.key in the default template.
                    var currHm = template.Maps.FirstOrDefault(T => addColumnDic[cell.Column.UniqueName].Key.Equals(T.Header.key));
                    if (currHm == null)
                    {
                        _this.AssociatedObject.SelectedIndex = 0;
                    }
                    else
                    {
                        hm.Header = currHm.Header;
                        _this.AssociatedObject.SelectedValue = hm.Header;
                    }

                    // Returning here skips both the file-template branch and the regex rules for
                    // added columns.
                    return;
                }

                // 有匹配模板，按模板来进行初始化
                if (file.Template != null)
                {
                    // Template cell names are compared after RemoveExtraKeyString, so extra key
                    // text stored in a template name does not block the match.
                    var currHm = file.Template.Maps.FirstOrDefault(T => cell.Column.UniqueName.Equals(T.MapCellName?.RemoveExtraKeyString()));
                    if (currHm == null)
                    {
                        _this.AssociatedObject.SelectedIndex = 0;
                    }
                    else if (currHm.Header == null)
                    {
                        _this.AssociatedObject.SelectedIndex = 0;
                    }
                    else
                    {
                        hm.Header = currHm.Header;
                        _this.AssociatedObject.SelectedValue = hm.Header;
                        // Only entries matched from a file template fill the bank-flow in/out
                        // header columns here.
                        InitExtend(_this, currHm);
                    }

                    return;
                }

                // 没有匹配模板， 按系统默认模板寻找匹配列
                var hs = template.Maps.Where(T => !string.IsNullOrEmpty(T.MapRule) && Regex.IsMatch(cell.Column.UniqueName, @"^(" + T.MapRule + ")$", RegexOptions.IgnorePatternWhitespace));
                // Each MapRule is wrapped as ^(rule)$, so it must match the whole column name;
                // IgnorePatternWhitespace makes spaces inside a rule insignificant. No match
                // leaves the column unmapped.
                if (hs == null || hs.Count() == 0)
                {
                    _this.AssociatedObject.SelectedIndex = 0;
                    return;
                }

                // A tie is only resolved while hm has no header yet; an existing choice survives a
                // rebind when several rules match.
                if (hs != null && hs.Count() > 1 && hm.Header == null)
                {
                    // First preference: a matching rule whose header display name is exactly the
                    // column name.
                    var sameHead = hs.Where(m => m.Header.DisplayName == cell.Column.UniqueName);
                    if (sameHead != null && sameHead.Count() > 0)
                    {
                        hm.Header = sameHead.ElementAt(0).Header;
                    }

                    if (hm.Header == null)
                    {
                        // Second preference: a rule with no '|' alternatives. For example, if
                        // rules "A|B" and "A" both match column "A" and neither display name
                        // equals "A", the rule "A" wins.
                        var oneRuleHeads = hs.Where(T => T.MapRule.Split('|').ToArray().Count() == 1);
                        if (oneRuleHeads != null && oneRuleHeads.Count() > 0)
                        {
                            hm.Header = oneRuleHeads.ElementAt(0).Header;
                        }
                        else
                        {
                            _this.AssociatedObject.SelectedIndex = 0;
                            return;
                        }
                    }
                }

                // A single match always overrides any header kept from before.
                if (hs.Count() == 1)
                {
                    hm.Header = hs.ElementAt(0).Header;
                }

                _this.AssociatedObject.SelectedValue = hm.Header;
            }
            catch (Exception exp)
            {
                exp.CatchAndLog();
            }
        }

        /// <summary>
        /// Records the user's choice for this column in headerMaps and recolours combos: error
        /// colour for an empty choice, repeat colour where two columns share a header display name,
        /// and right colour otherwise.
        /// </summary>
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cell = GetTableHeaderCell(this) as GridViewHeaderCell;
                if (cell == null || cell.Column == null)
                {
                    return;
                }

                var rdGridView = cell.Column?.Parent as RadGridView;
                // Every header cell of the same grid, used to recolour the sibling combos.
                var cells = rdGridView?.ChildrenOfType<GridViewHeaderCell>();

                var file = GetFile(this);
                if (file == null)
                {
                    return;
                }

                // 先判断是否被替换成了0（空列），原则上不此情况出现，作为下拉列表长度为0则设置为空
                TableHeaderMap currHm = null;
                // Index 0, or -1 when nothing is selected, clears the mapping. The siblings are
                // then refreshed, because removing this header may end a duplicate elsewhere.
                if (AssociatedObject.SelectedIndex < 1)
                {
                    currHm = headerMaps[file.Id].FirstOrDefault(T => T.MapCellName == cell.Column.UniqueName);
                    if (currHm != null)
                    {
                        currHm.Header = null;
                    }

                    AssociatedObject.Background = errorBrush;
                    SetSingleColumnBackground(file, cells, cell);
                    return;
                }

                // Duplicate check below: another column already maps to a header with the same
                // DisplayName. This column's own entry is excluded, and it has not been updated
                // yet.
                var header = AssociatedObject.SelectedItem as TableHeader;

                // 判断是否重复选择相同的
                if (headerMaps[file.Id].Exists(T => !T.MapCellName.Equals(cell.Column.UniqueName) && T.Header != null && T.Header.DisplayName.Equals(header.DisplayName)))
                {
                    // 如果有重复，那么将重复列的表头背景全部改为警告色
                    AssociatedObject.Background = repeatBrush;
                    // The other columns holding the same header are also given the repeat colour,
                    // so every member of the duplicate set is marked.
                    if (cells != null)
                    {
                        foreach (GridViewHeaderCell c in cells.Where(a => a != cell))
                        {
                            var cb = c.FindChildByType<ComboBox>();
                            if (cb != null && headerMaps[file.Id].Exists(T => T.MapCellName.Equals(c.Column.UniqueName) && T.Header != null && T.Header.DisplayName.Equals(header.DisplayName)))
                            {
                                cb.Background = repeatBrush;
                            }
                        }
                    }
                }
                else
                {
                    AssociatedObject.Background = rightBrush;
                }

                // Stored only after the duplicate check, so that check compared against the other
                // columns alone.
                currHm = headerMaps[file.Id].FirstOrDefault(T => T.MapCellName == cell.Column.UniqueName);
                if (currHm != null)
                {
                    currHm.Header = header;
                    // 将不再重复的部分还原
                    SetSingleColumnBackground(file, cells, cell);
                }

                // 收付标志默认处理
                if (header.key == "InIdentifying")
                {
                    // Only mapped entries; the Find below reads t.Header.DisplayName and needs it
                    // non-null.
                    var mappedHeaders = GetHeaderMaps(file.Id).Where(T => T.Header != null && !string.IsNullOrEmpty(T.MapCellName)).ToList();
                    if (file.MapExtend is BankFlowMapExtendViewModel mapExten && mapExten != null)
                    {
                        // Defaults are filled in only when both in and out header names are still
                        // blank, so values set earlier are never overwritten.
                        if (mapExten.OutHeader.IsNullOrEmptyOrWhiteSpace() && mapExten.InHeader.IsNullOrEmptyOrWhiteSpace())
                        {
                            // The same mapped column is used for both the in and the out header.
                            var itemHm = mappedHeaders.Find(t => t.Header.DisplayName == "收付标志");
                            if (itemHm != null)
                            {
                                mapExten.OutHeader = itemHm.MapCellName;
                                mapExten.InHeader = itemHm.MapCellName;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                exp.CatchAndLog();
            }
        }

        /// <summary>
        /// Resets to the right colour each sibling combo whose column is now the only one mapped to
        /// its header display name. Columns still duplicated or unmapped keep their current colour.
        /// </summary>
        private void SetSingleColumnBackground(ImportFileViewModel file, IEnumerable<GridViewHeaderCell> cells, GridViewHeaderCell cell)
        {
            if (cells != null)
            {
                foreach (GridViewHeaderCell c in cells.Where(a => a != cell))
                {
                    var cb = c.FindChildByType<ComboBox>();
                    if (cb != null)
                    {
                        // Groups all mappings of the file by display name and keeps groups of
                        // exactly one entry; a group of unmapped columns is skipped later by the
                        // Header != null check.
                        var hd = headerMaps[file.Id].GroupBy(T => T?.Header?.DisplayName)
                            .Where(a => a != null && a.Count() == 1);
                        if (hd != null)
                        {
                            foreach (var h in hd)
                            {
                                if (h.FirstOrDefault(a => a.MapCellName.Equals(c.Column.UniqueName) && a.Header != null) != null)
                                {
                                    cb.Background = rightBrush;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Removing the handler before adding it prevents a double subscription if OnAttached
            // runs twice.
            this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }

        /// <summary>
        /// Fills in the bank-flow in/out header columns from a template mapping; any exception is
        /// swallowed without logging.
        /// </summary>
        private static void InitExtend(TableMapComboBoxBehavior _this, TableHeaderMap hm)
        {
            try
            {
                var file = GetFile(_this);
                // 银行流水
                if (hm.Header.DisplayName == "收付标志")
                {
                    // The cast yields null for non-bank-flow extensions, in which case nothing is
                    // set.
                    var extend = file.MapExtend as BankFlowMapExtendViewModel;
                    if (extend != null)
                    {
                        extend.OutHeader = hm.MapCellName?.RemoveExtraKeyString();
                        extend.InHeader = hm.MapCellName?.RemoveExtraKeyString();
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
