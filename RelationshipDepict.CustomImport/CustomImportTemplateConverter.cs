/*
 * Turns a DataTable read from an import into diagram nodes and links, as a CustomImportTemplate
 * describes. Convert renames the columns to the template headers and drops the title rows. It then
 * builds nodes from the "Single" rule list, or from the "Source" and "Target" lists plus links
 * from the "Link" list. ConvertNode picks the node class from the type behind the Icon rule's key,
 * and BuildEntity fills objects by reflection, handing back the name column's index through a ref
 * parameter. ConvertLink reads source and target names from those two columns, ApplyMoreRule
 * merges duplicate links, and Convert finally joins each link to its nodes by name.
 */
using Miverio.IA.Client.Cache;
using Newtonsoft.Json;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Media;

namespace RelationshipDepict.CustomImport
{
    /// <summary>
    /// All members are static and keep no state of their own; the only outside input besides the
    /// arguments is the cached icon list read by FindIconType.
    /// </summary>
    public static class CustomImportTemplateConverter
    {
        /// <summary>
        /// 通过对象名查找对象类型，查找失败则返回对象名，场景不会查询失败。方法参数有保证。
        /// </summary>
        private static string FindIconType(string key)
        {
            // The cache entry holds the icon list as JSON text and is deserialized again on every
            // call. A missing or empty entry skips straight to the fallback below.
            var json = DataCache.Get<string>("Icons");
            if (!string.IsNullOrEmpty(json))
            {
                var list = JsonConvert.DeserializeObject<List<Icon>>(json);
                // Matching is exact and case-sensitive on Key, and the first matching entry wins.
                var obj = list.Find(t => t.Key == key);
                if (obj != null)
                {
                    return obj.Type;
                }
            }
            // The fallback hands the key back unchanged, so ConvertNode still lower-cases and
            // switches on it. For example, a key "Person" with no cache entry still reaches the
            // "person" case.
            return key;
        }

        /// <summary>
        /// Changes the caller's table in place, because columns are renamed and title rows are
        /// deleted. Item1 holds the nodes and Item2 the links. For Entity templates the link list
        /// is always empty.
        /// </summary>
        public static Tuple<List<IContentProperty>, List<ManualRelationLink>> Convert(DataTable dt, CustomImportTemplate template)
        {
            // Names are assigned by position, so the third column takes HeaderTitleList[2]. A
            // column count that differs from the header count throws before anything is built.
            if (dt.Columns.Count == template.HeaderTitleList.Count)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    dt.Columns[i].ColumnName = template.HeaderTitleList[i];
                }
            }
            else
            {
                throw new Exception("模板不匹配");
            }

            // A negative TitleIndex, or one at or past the row count, removes nothing.
            if (template.TitleIndex >= 0 && template.TitleIndex < dt.Rows.Count)
            {
                // Deletes rows TitleIndex down to 0 inclusive, so TitleIndex 1 removes the first
                // two rows. Going downward keeps the indexes still to be removed valid after each
                // RemoveAt.
                for (int i= template.TitleIndex; i >= 0; i--)
                {
                    dt.Rows.RemoveAt(i);
                }
            }

            // Both lists start empty, so a ModelType matched by neither case below returns two
            // empty lists.
            List<IContentProperty> lstNode = new List<IContentProperty>();
            List<ManualRelationLink> lstLink = new List<ManualRelationLink>();
            switch (template.ModelType)
            {
                case CustomModelType.Entity:
                    {
                        if (template?.RuleDict.ContainsKey("Single") == true)
                        {
                            var rules = template.RuleDict["Single"];
                            int colIndex = -1;
                            // colIndex receives the name column index, but entity templates build
                            // no links, so it is not read afterwards.
                            var tmp = ConvertNode(dt, rules, ref colIndex);
                            if (tmp != null)
                            {
                                lstNode.AddRange(tmp);
                            }
                        }
                        break;
                    }
                case CustomModelType.OneToOne:
                    {
                        if (template?.RuleDict.ContainsKey("Source") == true)
                        {
                            // Both stay -1 unless BuildEntity finds a name column. With a fixed
                            // name or an absent column, ConvertLink then builds no links.
                            int sreColIndex = -1;
                            int dstColIndex = -1;
                            var rules = template.RuleDict["Source"];
                            // ConvertNode returns null for a table with no rows, hence the null
                            // checks before AddRange.
                            var tmpSre = ConvertNode(dt, rules, ref sreColIndex);
                            if (tmpSre != null)
                            {
                                lstNode.AddRange(tmpSre);
                            }
                            rules = template.RuleDict["Target"];
                            // Target nodes are added after source nodes, so when both sides share
                            // a name the dedupe below keeps the source node and its Id.
                            var tmpDst = ConvertNode(dt, rules, ref dstColIndex);
                            if (tmpDst != null)
                            {
                                lstNode.AddRange(tmpDst);
                            }

                            //SourceId, TargetId, SourceGroup, TargetGroup在此生成
                            lstNode = lstNode.GroupBy(t => t.Name).Select(t => t.First()).ToList();
                            // After the dedupe each node name is unique, so the name lookups below
                            // find a single node per link end.
                            rules = template.RuleDict["Link"];
                            lstLink = ConvertLink(dt, rules, sreColIndex, dstColIndex);
                            // Walks backward because links are removed by index. A forward walk
                            // would skip the element that moves into a removed slot.
                            for(int i= lstLink.Count-1;i>=0;i--)
                            {
                                var lnk = lstLink[i];
                                // Links carry only names at this point. Ids and groups come from
                                // the node with the same name, and the group is derived from that
                                // node's Icon.
                                var src = lstNode.Find(t => t.Name == lnk.SourceName);
                                if (src != null)
                                {
                                    lnk.SourceId = src.Id;
                                    lnk.SourceGroup = CustomImportPropertyFactory.FindIconType(src.Icon);
                                }
                                else
                                {
                                    // A link whose source has no node is dropped, and continue
                                    // skips the target lookup for it.
                                    lstLink.RemoveAt(i);
                                    continue;
                                }
                                var tgt = lstNode.Find(t => t.Name == lnk.TargetName);
                                if (tgt != null)
                                {
                                    lnk.TargetId = tgt.Id;
                                    lnk.TargetGroup = CustomImportPropertyFactory.FindIconType(tgt.Icon);
                                }
                                else
                                {
                                    // A link whose target has no node is dropped as well, so every
                                    // returned link has both SourceId and TargetId set.
                                    lstLink.RemoveAt(i);
                                }
                            }
                        }
                        break;
                    }
            }
            return Tuple.Create(lstNode, lstLink);
        }

        /// <summary>
        /// 单个节点对象的解析，这里返回的是一个对象列表，在实体和关系模型下只有一个对象
        /// </summary>
        private static List<IContentProperty> ConvertNode(DataTable dt, List<CustomImportRuleBase> rules, ref int idx)
        {
            // Holds the result. It stays empty when there is no Icon rule or the icon type matches
            // none of the cases.
            List<IContentProperty> lst = new List<IContentProperty>();
            // A table with no data rows left after the title rows are removed returns null, not an
            // empty list.
            if (dt.Rows.Count <1)
            {
                return null;
            }
            // Only a FixedValueRule whose PropertyName is "Icon" selects the node class; without
            // one, nothing is built.
            var objRule = rules.Find(t => t is FixedValueRule && ((FixedValueRule)t).PropertyName == "Icon") as FixedValueRule;
            if (objRule != null)
            {
                // FixedValue is the icon key. typeName is its cached type, or the key itself when
                // the lookup fails.
                string typeName = FindIconType(objRule.FixedValue);

                if (string.IsNullOrEmpty(typeName))
                {
                    return null;
                }

                // Lower-casing lets "Person" and "PERSON" hit the same case. Each case calls
                // BuildEntity with the matching class and passes idx through, so the caller learns
                // the name column index.
                switch (typeName.ToLower())
                {
                    case "person":
                        var lstPerson = BuildEntity<PersonInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstPerson);
                        break;
                    case "company":
                        var lstCompany = BuildEntity<CompanyInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstCompany);
                        break;
                    case "place":
                        var lstPlace = BuildEntity<PlaceInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstPlace);
                        break;
                    case "event":
                        var lstEvent = BuildEntity<EventInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstEvent);
                        break;
                    case "custom":
                        var lstCustom = BuildEntity<CustomInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstCustom);
                        break;
                    case "goods":
                        var lstGoods = BuildEntity<GoodsInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstGoods);
                        break;
                    case "network":
                        var lstNetwork = BuildEntity<NetworkInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstNetwork);
                        break;
                    case "transport":
                        var lstTransport = BuildEntity<TransportInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstTransport);
                        break;
                    case "virtualaccount":
                        var lstVirtualAccount = BuildEntity<VirtualAccountInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstVirtualAccount);
                        break;
                    case "nationalflag":
                        var lstNationalFlag = BuildEntity<NationalFlagInfoModel>(dt, rules, ref idx);
                        lst.AddRange(lstNationalFlag);
                        break;
                }
            }
            return lst;
        }


        /// <summary>
        /// 构建实体列表
        /// </summary>
        private static List<T> BuildEntity<T>(DataTable dt, List<CustomImportRuleBase> rules, ref int idx) where T : IContentProperty, new()
        {
            List<T> lst = new List<T>();
            // Needs a DynamicMapRule for "Name". Without one, an empty list is returned and idx is
            // left as the caller set it.
            var nameRule = rules.Find(t => t is DynamicMapRule && ((DynamicMapRule)t).PropertyName == "Name") as DynamicMapRule;
            if (nameRule != null)
            {
                // Mirrors the column order, so IndexOf on a column name gives the position in
                // row.ItemArray used by the value readers.
                List<string> lstHeader = new List<string>();
                foreach (DataColumn col in dt.Columns)
                {
                    lstHeader.Add(col.ColumnName);
                }
                var requiredRule = nameRule;
                // The name rule is taken out so the fill loops below only handle the other
                // properties.
                rules = rules.Where(t => t != requiredRule).ToList();
                // Maps each name already added to lst to its object, so a node joins the result
                // once.
                var dict = new Dictionary<string, T>();
                // Only receives the out value of TryGetValue below; its contents are not read.
                var empty = new T();
                // With a fixed name, every row writes into one shared object, which is added to the
                // list once.
                if (requiredRule.IsFixedValue)
                {
                    // One object with a fresh Guid Id. Every row's values are written into it.
                    var obj = new T() { Id = Guid.NewGuid().ToString(), Name = requiredRule.FixedValue };
                    //根据Rule填充Node的其他属性
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var row = dt.Rows[i];
                        for (int j = 0; j < rules.Count; j++)
                        {
                            // Rules are dispatched by runtime type: fixed value, then single
                            // column, then multi column. Rules of any other type are passed over.
                            var fixedRule = rules[j] as FixedValueRule;
                            if (fixedRule != null)
                            {
                                var backInfo = obj.GetType().GetProperty(fixedRule.PropertyName);
                                // The same fixed value is converted and written again for every
                                // row, so the result equals a single write.
                                object v = ConvertToRightType(backInfo, fixedRule.FixedValue);
                                // A property name that the node class lacks is skipped rather than
                                // written.
                                if (backInfo == null)
                                {
                                    continue;
                                }
                                backInfo.SetValue(obj, v);
                            }
                            else
                            {
                                var singleRule = rules[j] as SingleColumnFieldRule;
                                if (singleRule != null)
                                {
                                    var backInfo = obj.GetType().GetProperty(singleRule.PropertyName);
                                    // Null when the rule's column is not among the headers; DBNull
                                    // cells give an empty string.
                                    string str = RetriveValueBySingleRule(singleRule, lstHeader, row)?.ToString();

                                    // Single-column values build up across rows: the new value
                                    // comes first, then the old one, one per line. For example,
                                    // rows "a" then "b" give "b\na"; a date keeps the last line.
                                    if (backInfo.GetValue(obj) != null)
                                    {
                                        str = string.Format("{0}{1}{2}", str, Environment.NewLine, backInfo.GetValue(obj));
                                    }
                                    // The accumulated text is converted to the property's type
                                    // here, so for non-string properties the multi-line value must
                                    // be one the converter accepts.
                                    object v = ConvertToRightType(backInfo, str);
                                    backInfo?.SetValue(obj, v);
                                }
                                else
                                {
                                    var multiRule = rules[j] as MultiColumnFieldRule;
                                    if (multiRule != null)
                                    {
                                        var backInfo = obj.GetType().GetProperty(multiRule.PropertyName);
                                        // New tokens come first. Appending the old lines and
                                        // taking Distinct keeps the first occurrence of each. For
                                        // example, old "x\ny" with new tokens y, z gives y, z, x,
                                        // y, which becomes "y\nz\nx".
                                        var lstStr = RetriveValueByRule(multiRule, lstHeader, row);

                                        object objStr = backInfo.GetValue(obj);
                                        if (objStr != null)
                                        {
                                            var lstOld = objStr.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                            lstStr.AddRange(lstOld);
                                            lstStr = lstStr.Distinct().ToList();
                                        }
                                        string str = string.Join(Environment.NewLine, lstStr);
                                        object v = ConvertToRightType(backInfo, str);
                                        backInfo?.SetValue(obj, v);
                                    }
                                }
                            }
                        }
                    }
                    // Added once, after every row has been applied, so a fixed name always yields
                    // a single node.
                    lst.Add(obj);
                }
                else
                {
                    // If the name column is missing from the table, no node is built and idx stays
                    // unchanged.
                    if (dt.Columns.Contains(requiredRule.ColumnName))
                    {
                        int colIndex = dt.Columns.IndexOf(requiredRule.ColumnName);
                        // Hands the name column position back, so ConvertLink reads link ends from
                        // the same column that named the nodes.
                        idx = colIndex;
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            var row = dt.Rows[i];
                            //构造最小集合名称
                            var obj = lst.Find(t => t.Name == row.ItemArray[colIndex].ToString());
                            if (obj == null)
                            {
                                obj = new T() { Id = Guid.NewGuid().ToString(), Name = row.ItemArray[colIndex].ToString() };
                                // An empty name cell either skips the row entirely, property rules
                                // included, when IgnoreEmpty is set, or falls back to a shared
                                // node named FixedValueOnEmpty.
                                if (string.IsNullOrEmpty(obj.Name))
                                {
                                    if (requiredRule.IgnoreEmpty)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // A second empty row finds the node made for the first
                                        // one, so all empty-name rows collapse into one node.
                                        obj = lst.Find(t => t.Name == requiredRule.FixedValueOnEmpty);
                                        if (obj == null)
                                        {
                                            obj = new T() { Id = Guid.NewGuid().ToString(), Name = requiredRule.FixedValueOnEmpty };
                                        }
                                    }
                                }
                                // A name already in dict is not added again. This happens for the
                                // FixedValueOnEmpty node on its second and later rows.
                                if (!dict.TryGetValue(obj.Name, out empty))
                                {
                                    lst.Add(obj);
                                    dict.Add(obj.Name, obj);
                                }
                            }
                            //根据Rule填充Node的其他属性
                            for (int j = 0; j < rules.Count; j++)
                            {
                                var fixedRule = rules[j] as FixedValueRule;
                                if (fixedRule != null)
                                {
                                    // As in the fixed-name branch, the value is rewritten on every
                                    // row the node appears in.
                                    var backInfo = obj.GetType().GetProperty(fixedRule.PropertyName);
                                    object v = ConvertToRightType(backInfo, fixedRule.FixedValue);
                                    if (backInfo == null)
                                    {
                                        continue;
                                    }
                                    backInfo.SetValue(obj, v);
                                }
                                else
                                {
                                    var singleRule = rules[j] as SingleColumnFieldRule;
                                    if (singleRule != null)
                                    {
                                        var backInfo = obj.GetType().GetProperty(singleRule.PropertyName);
                                        string str = RetriveValueBySingleRule(singleRule, lstHeader, row)?.ToString();
                                        // Here old lines come first and the new value is appended,
                                        // with duplicates removed. For example, old "a" with new
                                        // "b" gives "a\nb", while another "a" leaves "a".
                                        object objStr = backInfo.GetValue(obj);
                                        if (objStr != null)
                                        {
                                            var lstOld = objStr != null ? objStr.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList() : null;
                                            // When the cell's column is absent, str is null and
                                            // the distinct-merge is skipped.
                                            if (str != null)
                                            {
                                                lstOld.Add(str.ToString());
                                                lstOld = lstOld.Distinct().ToList();
                                                str = string.Join(Environment.NewLine, lstOld);
                                            }
                                        }
                                        object v = ConvertToRightType(backInfo, str);
                                        backInfo?.SetValue(obj, v);
                                    }
                                    else
                                    {
                                        var multiRule = rules[j] as MultiColumnFieldRule;
                                        if (multiRule != null)
                                        {
                                            var backInfo = obj.GetType().GetProperty(multiRule.PropertyName);
                                            // Tokens merge as in the fixed-name branch: new tokens
                                            // first, then the old lines, with duplicates dropped.
                                            var lstStr = RetriveValueByRule(multiRule, lstHeader, row);
                                            object objStr = backInfo.GetValue(obj);
                                            if (objStr != null)
                                            {
                                                var lstOld = objStr.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                                lstStr.AddRange(lstOld);
                                                lstStr = lstStr.Distinct().ToList();
                                            }
                                            string str = string.Join(Environment.NewLine, lstStr);
                                            object v = ConvertToRightType(backInfo, str);
                                            backInfo?.SetValue(obj, v);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Nodes appear in the order their names first occur in the rows.
            return lst;
        }

        /// <summary>
        /// 根据一个列头去获得值
        /// </summary>
        private static object RetriveValueBySingleRule(this SingleColumnFieldRule rule, List<string> lstHeader, DataRow row)
        {
            // -1 when the column is not in the header list, giving null; the length check guards a
            // header list longer than the row.
            int idx = lstHeader.IndexOf(rule.ColumnName);
            if (idx >= 0 && idx < row.ItemArray.Length)
            {
                // Cells are returned as text, so numbers and dates come back in their ToString
                // form.
                return row.ItemArray[idx].ToString();
            }
            return null;
        }

        /// <summary>
        /// 根据多个列头去获得值，并进行连接
        /// </summary>
        private static List<string> RetriveValueByRule(this MultiColumnFieldRule rule, List<string> lstHeader, DataRow row)
        {
            List<string> lst = new List<string>();
            // Columns are read in ColumnList order, and names that are not headers are passed
            // over.
            foreach (var col in rule.ColumnList)
            {
                int idx = lstHeader.IndexOf(col);
                if (idx >= 0 && idx < row.ItemArray.Length)
                {
                    var item = row.ItemArray[idx];
                    if (item != null)
                    {
                        // A cell is split on newlines, ASCII and full-width commas and semicolons,
                        // and spaces, with empty pieces removed. For example, "a, b；c" gives a, b,
                        // c.
                        var tmp = item.ToString().Split(new string[] { Environment.NewLine, ",", "，", " ", ";", "；" }, StringSplitOptions.RemoveEmptyEntries);
                        lst.AddRange(tmp);
                    }
                }
            }
            // Duplicates are kept here; the callers remove them when they merge with older values.
            return lst;
        }

        /// <summary>
        /// Builds one link per row whose two name cells are both non-empty. This happens only when
        /// both indexes are valid and both a LinkRemarkRule and a "ConnectionMode" FixedValueRule
        /// exist. Stroke thickness and colour are then applied to every link that survives merging.
        /// </summary>
        private static List<ManualRelationLink> ConvertLink(DataTable dt, List<CustomImportRuleBase> rules, int sreIdx, int dstIdx)
        {
            List<ManualRelationLink> lstLink = new List<ManualRelationLink>();
            List<string> lstHeader = new List<string>();
            foreach (DataColumn col in dt.Columns)
            {
                lstHeader.Add(col.ColumnName);
            }
            // Indexes left at -1 by BuildEntity fail here, and the method returns an empty list.
            if (sreIdx >= 0 && sreIdx < dt.Columns.Count && dstIdx >= 0 && dstIdx < dt.Columns.Count)
            {
                var remarkRule = rules.Find(t => t is LinkRemarkRule) as LinkRemarkRule;
                if (remarkRule != null)
                {
                    var linkModeRule = rules.Find(t => t is FixedValueRule && ((FixedValueRule)t).PropertyName == "ConnectionMode") as FixedValueRule;
                    if (linkModeRule != null)
                    {
                        LinkDirectionRule directionRule = null;
                        // The direction rule is optional; null means ApplyRemarkRule leaves CapDir
                        // as None, and ApplyMoreRule takes its no-direction branches.
                        if (rules.Find(t => t is LinkDirectionRule) != null)
                        {
                            directionRule = rules.Find(t => t is LinkDirectionRule) as LinkDirectionRule;
                        }

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            var row = dt.Rows[i];
                            string src = row.ItemArray[sreIdx]?.ToString();
                            string dst = row.ItemArray[dstIdx]?.ToString();
                            // A row with either end empty yields no link, so its values take no
                            // part in the merging.
                            if (!string.IsNullOrEmpty(src) && !string.IsNullOrEmpty(dst))
                            {
                                var lnk = ApplyRemarkRule(lstHeader, row, src, dst, remarkRule, directionRule);
                                lstLink.Add(lnk);
                            }
                        }
                        // Merging returns a new list built from the first link of each group, so
                        // links dropped here get no stroke settings.
                        lstLink = ApplyMoreRule(lstLink, remarkRule, linkModeRule, directionRule);
                    }
                }

                var strokeThicknessRule = rules.Find(t => t is FixedValueRule && ((FixedValueRule)t).PropertyName == "StrokeThickness") as FixedValueRule;
                double d;
                // Applied only when the fixed value parses as a double, for example "2.5" gives
                // 2.5. Text that does not parse leaves the thickness untouched.
                if (strokeThicknessRule != null && double.TryParse(strokeThicknessRule.FixedValue, out d))
                {
                    foreach (var lnk in lstLink)
                    {
                        lnk.StrokeThickness = d;
                    }
                }

                var strockColorRule = rules.Find(t => t is FixedValueRule && ((FixedValueRule)t).PropertyName == "StrokeColor") as FixedValueRule;
                if (strockColorRule != null)
                {
                    foreach (var lnk in lstLink)
                    {
                        // The WPF ColorConverter parses names such as "Red" or hex such as
                        // "#FF0000". It runs once per link, and text it cannot parse throws.
                        lnk.StrokeColor = (Color)ColorConverter.ConvertFromString(strockColorRule.FixedValue);
                    }
                }
            }
            return lstLink;
        }

        /// <summary>
        /// 根据对标志和方向的简单规则，生成lnk
        /// </summary>
        private static ManualRelationLink ApplyRemarkRule(List<string> lstHeader, DataRow row, string src, string dst, LinkRemarkRule remarkRule, LinkDirectionRule directionRule = null)
        {
            // Direction starts as None and is changed only by a direction rule.
            ManualRelationLink lnk = new ManualRelationLink() { SourceName = src, TargetName = dst, CapDir = CapDirection.None };
            switch (remarkRule.LinkRemarkType)
            {
                // Empty and Text give every link the same content, so ApplyMoreRule only keeps one
                // link per group for them.
                case LinkRemarkType.Empty:
                    lnk.Content = string.Empty;
                    break;
                case LinkRemarkType.Text:
                    lnk.Content = remarkRule.Value;
                    break;
                case LinkRemarkType.MultiColumn:
                    {
                        // This case reads the single column named by Value; if that header is
                        // absent, Content is left unset.
                        int idx = lstHeader.IndexOf(remarkRule.Value);
                        if (idx >= 0)
                        {
                            lnk.Content = row.ItemArray[idx]?.ToString();
                        }
                        break;
                    }
                case LinkRemarkType.Count:
                    // Each row counts as one. ApplyMoreRule replaces this with the size of each
                    // merged group.
                    lnk.Content = "1";
                    break;
            }
            if (directionRule != null)
            {
                if (directionRule.IsFixedDirection)
                {
                    // A fixed direction is set on every link here, so later branches that keep the
                    // first link of a group already carry it.
                    lnk.CapDir = directionRule.FixedDirection;
                }
                else
                {
                    // A direction column missing from the headers leaves CapDir as None.
                    int idx = lstHeader.IndexOf(directionRule.ColumnName);
                    if (idx >= 0)
                    {
                        if (row.ItemArray[idx] != null)
                        {
                            string field = row.ItemArray[idx].ToString();
                            // DirectionDict maps each direction to the cell texts that mean it.
                            // The last entry whose list contains the exact cell text wins.
                            var tmp = directionRule.DirectionDict.LastOrDefault(t => t.Value.Contains(field));
                            // No match gives the default pair, and the link keeps no direction.
                            if (tmp.Equals(default(KeyValuePair<CapDirection, List<string>>)))
                            {
                                lnk.CapDir = CapDirection.None;
                            }
                            else
                            {
                                lnk.CapDir = tmp.Key;
                            }
                        }
                        else
                        {
                            lnk.CapDir = CapDirection.None;
                        }
                    }
                }
            }
            return lnk;
        }

        /// <summary>
        /// Collapses duplicate links and returns the first link of each group, mutated in place for
        /// content and direction. The grouping key depends on the connection mode, the remark type
        /// and the direction rule.
        /// </summary>
        private static List<ManualRelationLink> ApplyMoreRule(List<ManualRelationLink> lst, LinkRemarkRule baseOnLinkRemarkRule, FixedValueRule linkModeRule, LinkDirectionRule linkDirectionRule)
        {
            // In this mode every grouping key is the unordered name pair, so A→B and B→A become
            // one line. The other mode keys several cases on the ordered pair, and some also on
            // CapDir.
            if (linkModeRule.FixedValue == "单一的")   //对应了资源文件LinkTypeSeparate
            {
                switch (baseOnLinkRemarkRule.LinkRemarkType)
                {
                    case LinkRemarkType.Empty:
                    case LinkRemarkType.Text:
                        {
                            //单一文本备注，只需要相同节点保留一条即可
                            //从这里开始处理方向
                            var tmp = lst.GroupBy(t =>
                            {
                                // Sorting the two names before joining makes ("B","A") and
                                // ("A","B") both give "A B".
                                return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                            }).ToDictionary(x => x.Key, y => y.ToList());

                            if (linkDirectionRule == null)
                            {
                                // Keeps the first link of each pair, whose direction is the None
                                // set by ApplyRemarkRule.
                                return tmp.Select(t => t.Value.First()).ToList();
                            }

                            if (linkDirectionRule.IsFixedDirection)
                            {
                                // Every kept link is given the fixed direction.
                                var ret = tmp.Select(t => t.Value.First()).ToList();
                                ret.ForEach(t => t.CapDir = linkDirectionRule.FixedDirection);
                                return ret;
                            }

                            // With a direction column, each pair's directions are combined
                            // relative to the first link's source.
                            var retlst = new List<ManualRelationLink>();
                            foreach (var kv in tmp)
                            {
                                //方向再写一个方法处理方向计算
                                // The merged direction combines the group's directions with
                                // bitwise OR, those of the reversed pair turned round.
                                kv.Value.First().CapDir = MergeCapDirection(kv.Value);
                                retlst.Add(kv.Value.First());
                            }
                            return retlst;
                        }
                    case LinkRemarkType.Count:
                        {
                            //数量（同线合一），需要重新统计数量
                            if (linkDirectionRule == null)
                            {
                                // Counts span both orientations. For example, rows A→B, B→A and
                                // A→B give one link with content "3".
                                var tmp = lst.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).Select(t => t.First()).ToList();
                                foreach (var item in tmp)
                                {
                                    item.Content = lst.Count(t => (t.SourceName == item.SourceName && t.TargetName == item.TargetName) ||
                                                              (t.SourceName == item.TargetName && t.TargetName == item.SourceName)).ToString();
                                }
                                return tmp;
                            }

                            if (linkDirectionRule.IsFixedDirection)
                            {
                                var tmp = lst.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).Select(t => t.First()).ToList();
                                foreach (var item in tmp)
                                {
                                    item.Content = lst.Count(t => (t.SourceName == item.SourceName && t.TargetName == item.TargetName) ||
                                                              (t.SourceName == item.TargetName && t.TargetName == item.SourceName)).ToString();
                                    item.CapDir = linkDirectionRule.FixedDirection;
                                }
                                return tmp;
                            }
                            else
                            {
                                // The group already holds both orientations, so its size is the
                                // same count as the explicit Count above.
                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                var dict = lst.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).ToDictionary(x => x.Key, y => y.ToList());
                                foreach (var kv in dict)
                                {
                                    var item = kv.Value.First();
                                    final.Add(item);
                                    item.Content = kv.Value.Count.ToString();
                                    // Directions from reversed rows are flipped before combining,
                                    // so they point the same way on the kept link.
                                    item.CapDir = MergeCapDirection(kv.Value);
                                }
                                return final;
                            }
                        }
                    case LinkRemarkType.MultiColumn:
                        {
                            //多列内容（同线合一），需要把相关列的内容进行合并（去重）,方向在此实现
                            if (linkDirectionRule == null)
                            {
                                // Contents of the pair are joined as distinct lines. For example,
                                // "x", "y", "x" gives "x\ny".
                                var dict = lst.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).ToDictionary(x => x.Key, y => y.ToList());

                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    kv.Value.First().Content = string.Join(Environment.NewLine, kv.Value.Select(t => t.Content).Distinct());
                                    final.Add(kv.Value.First());
                                }
                                return final;
                            }

                            if (linkDirectionRule.IsFixedDirection)
                            {
                                var dict = lst.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).ToDictionary(x => x.Key, y => y.ToList());

                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    kv.Value.First().Content = string.Join(Environment.NewLine, kv.Value.Select(t => t.Content).Distinct());
                                    kv.Value.First().CapDir = linkDirectionRule.FixedDirection;
                                    final.Add(kv.Value.First());
                                }
                                return final;
                            }
                            else
                            {
                                // Two stages. The first merges links with the same ordered pair,
                                // combining content and direction. The second merges the results
                                // across orientations. For example, A→B "x" and B→A "y" end as one
                                // link with "x\ny".
                                var dict = lst.GroupBy(t =>
                                {
                                    return new
                                    {
                                        tag1 = t.SourceName,
                                        tag2 = t.TargetName
                                    };
                                }).ToDictionary(x => x.Key, y => y.ToList());
                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    kv.Value.First().Content = string.Join(Environment.NewLine, kv.Value.Select(t => t.Content).Distinct());
                                    kv.Value.First().CapDir = MergeCapDirection(kv.Value);
                                    var item = kv.Value.First();
                                    final.Add(item);
                                }

                                var dict2 = final.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).ToDictionary(x => x.Key, y => y.ToList());

                                List<ManualRelationLink> final2 = new List<ManualRelationLink>();
                                foreach (var kv in dict2)
                                {
                                    kv.Value.First().Content = string.Join(Environment.NewLine, kv.Value.Select(t => t.Content).Distinct());
                                    // In the second stage the reversed link's direction is flipped
                                    // before combining. This flip works because each stage-one
                                    // link is the first of its group, so its source matches its
                                    // group.
                                    kv.Value.First().CapDir = MergeCapDirection(kv.Value);
                                    final2.Add(kv.Value.First());
                                }
                                return final2;
                            }
                        }
                }
            }
            else
            {
                switch (baseOnLinkRemarkRule.LinkRemarkType)
                {
                    case LinkRemarkType.Empty:
                    case LinkRemarkType.Text:
                        {
                            //单一文本备注，只需要相同节点保留一条即可
                            //从这里开始处理方向
                            if (linkDirectionRule == null)
                            {
                                // Even in this mode, with no direction rule, links still collapse
                                // per unordered pair.
                                return lst.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).Select(t => t.First()).ToList();
                            }

                            if (linkDirectionRule.IsFixedDirection)
                            {
                                // The first link already carries the fixed direction from
                                // ApplyRemarkRule, so no reassignment is needed.
                                return lst.GroupBy(t =>
                                {
                                    return string.Join(" ", new List<object>() { t.SourceName, t.TargetName }.OrderBy(a => a));
                                }).Select(t => t.First()).ToList();
                            }

                            // With a direction column, links differing in source, target or
                            // direction stay separate. For example, A→B read once as each of two
                            // directions gives two links.
                            var tmp = lst.GroupBy(t =>
                            {
                                return new 
                                {
                                    tag1 = t.SourceName,
                                    tag2 = t.TargetName,
                                    tag3 = t.CapDir
                                };
                            }).Select(t => t.First()).ToList();
                            return tmp;
                        }
                    case LinkRemarkType.Count:
                        {
                            //数量（同线合一），需要重新统计数量
                            if (linkDirectionRule == null)
                            {
                                //次数的统计是不受方向影响的
                                var dict = lst.GroupBy(t =>
                                {
                                    // Keyed on the ordered pair, so A→B twice and B→A once give
                                    // two links, with contents "2" and "1".
                                    return new
                                    {
                                        tag1 = t.SourceName,
                                        tag2 = t.TargetName,
                                    };
                                }).ToDictionary(x=>x.Key, y=>y.ToList());
                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    var item = kv.Value.First();
                                    item.Content = lst.Count(t => (t.SourceName == item.SourceName && t.TargetName == item.TargetName)).ToString();
                                    final.Add(item);
                                }
                                return final;
                            }

                            if (linkDirectionRule.IsFixedDirection)
                            {
                                var dict = lst.GroupBy(t =>
                                {
                                    return new
                                    {
                                        tag1 = t.SourceName,
                                        tag2 = t.TargetName,
                                    };
                                }).ToDictionary(x => x.Key, y => y.ToList()); 
                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    var item = kv.Value.First();
                                    item.Content = lst.Count(t => (t.SourceName == item.SourceName && t.TargetName == item.TargetName)).ToString();
                                    item.CapDir = linkDirectionRule.FixedDirection;
                                    final.Add(item);
                                }
                                return final;
                            }

                            {
                                // CapDir is part of the key, so every group has one source and one
                                // direction. The merge therefore returns that direction, and the
                                // count is the group size.
                                var dict = lst.GroupBy(t =>
                                {
                                    return new
                                    {
                                        tag1 = t.SourceName,
                                        tag2 = t.TargetName,
                                        tag3 = t.CapDir
                                    };
                                }).ToDictionary(x => x.Key, y => y.ToList());
                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    var item = kv.Value.First();
                                    item.Content = kv.Value.Count.ToString();
                                    item.CapDir = MergeCapDirection(kv.Value);
                                    final.Add(item);
                                }
                                return final;
                            }
                        }
                    case LinkRemarkType.MultiColumn:
                        {
                            //多列内容（同线合一），需要把相关列的内容进行合并（去重）
                            if (linkDirectionRule == null)
                            {
                                //存在同源目标的合并，但不考虑方向合并
                                var dict = lst.GroupBy(t =>
                                {
                                    // Links merge only with the same ordered pair; their contents
                                    // are joined as distinct lines.
                                    return new
                                    {
                                        tag1 = t.SourceName,
                                        tag2 = t.TargetName,
                                    };
                                }).ToDictionary(x => x.Key, y => y.ToList());

                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    kv.Value.First().Content = string.Join(Environment.NewLine, kv.Value.Select(t => t.Content).Distinct());
                                    final.Add(kv.Value.First());
                                }
                                return final;
                            }

                            if (linkDirectionRule.IsFixedDirection)
                            {
                                var dict = lst.GroupBy(t =>
                                {
                                    return new
                                    {
                                        tag1 = t.SourceName,
                                        tag2 = t.TargetName,
                                    };
                                }).ToDictionary(x => x.Key, y => y.ToList());

                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    kv.Value.First().Content = string.Join(Environment.NewLine, kv.Value.Select(t => t.Content).Distinct());
                                    kv.Value.First().CapDir = linkDirectionRule.FixedDirection;
                                    final.Add(kv.Value.First());
                                }
                                return final;
                            }
                            else
                            {
                                // Grouped by ordered pair and direction, so each group already has
                                // one direction; only contents are merged.
                                var dict = lst.GroupBy(t =>
                                {
                                    return new
                                    {
                                        tag1 = t.SourceName,
                                        tag2 = t.TargetName,
                                        tag3 = t.CapDir
                                    };
                                }).ToDictionary(x => x.Key, y => y.ToList());
                                List<ManualRelationLink> final = new List<ManualRelationLink>();
                                foreach (var kv in dict)
                                {
                                    kv.Value.First().Content = string.Join(Environment.NewLine, kv.Value.Select(t => t.Content).Distinct());
                                    final.Add(kv.Value.First());
                                }
                                return final;
                            }
                        }
                }
            }
            // Reached only when LinkRemarkType matches no case above, in which case the links are
            // returned unmerged.
            return lst;
        }

        /// <summary>
        /// Combines the directions of the links with bitwise OR, starting from None. The merged
        /// line runs from the first link's source, so a link of the reversed pair counts with its
        /// direction turned round (SourceToTarget and TargetToSource swap bits).
        /// </summary>
        private static CapDirection MergeCapDirection(IEnumerable<ManualRelationLink> lst)
        {
            CapDirection capDir = CapDirection.None;
            // The first link's source is the reference end; an empty input leaves the result None.
            var first = lst.FirstOrDefault()?.SourceName;
            // For a reversed link, bit 0 moves to bit 1 and bit 1 moves to bit 0. As numbers, 1
            // becomes 2, 2 becomes 1, 3 stays 3 and 0 stays 0, and higher bits are dropped. For
            // example, A→B at 1 plus B→A at 1 combine to 3.
            foreach (var dir in lst.Select(t => t.SourceName == first ? t.CapDir : (CapDirection)((((int)t.CapDir & 1) << 1) | (((int)t.CapDir & 2) >> 1))))
            {
                capDir |= dir;
            }
            return capDir;
        }

        /// <summary>
        /// Combines a list of directions with bitwise OR, each as it is given.
        /// </summary>
        private static CapDirection MergeCapDirection(IEnumerable<CapDirection> lstDir)
        {
            // Starting from None, an empty input also gives None.
            CapDirection capDir = CapDirection.None;
            foreach (var dir in lstDir)
            {
                capDir |= dir;
            }
            return capDir;
        }

        /// <summary>
        /// Turns text into the property's type with the converter that TypeDescriptor gives for it.
        /// A null property info returns the text as is, and callers then skip the write or use a
        /// null-conditional SetValue.
        /// </summary>
        private static object ConvertToRightType(PropertyInfo info, string value)
        {
            if (info == null)
            {
                return value;
            }
            // The converter is chosen from the declared property type, so a string property gets
            // the text back unchanged.
            TypeConverter converter = TypeDescriptor.GetConverter(info.PropertyType);
            // Merged values can hold several newline-separated lines. A nullable DateTime keeps
            // only the last non-empty line so that the converter gets a single value.
            if (info.PropertyType == typeof(DateTime?))
            {
                value = value?.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            }
            // Text the converter cannot parse makes it throw, and the exception leaves Convert
            // with no result.
            return converter.ConvertFromString(value);
        }
    }
}
