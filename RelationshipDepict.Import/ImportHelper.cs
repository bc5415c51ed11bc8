/*
 * Converts import map templates between the editable MapTemplate form and the stored
 * DataTemplateDto form, where Maps and Extend are packed into one binary-serialized list through
 * TmplateSerializationBinder. It also builds default templates from XML returned by
 * ImportTemplateServiceProxy, and as a side effect stores each XML's header extract rule in
 * SystemConfig.TableHeaderExtractRuleDic under its template type. The remaining helpers convert
 * between TableHeaderMap and its view-model row, make unique column names for a parsed header row,
 * and expand a rule string into word-bounded regex alternatives.
 */
namespace RelationshipDepict.Import
{
    using RelationshipDepict.Dto;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using RelationshipDepict.Import.View;
    using Miverio.IA.Infrastructure.Core;
    using Miverio.IA.Infrastructure.Core.Serializer;
    using RelationshipDepict.Import.ServiceProxy;
    using RelationshipDepict.Dto.Enum;
    using RelationshipDepict.Interface;

    /// <summary>
    /// ImportHelper
    /// </summary>
    public static class ImportHelper
    {
        /// <summary>
        /// DataTemplateConverter
        /// </summary>
        public static DataTemplateDto DataTemplateConverter(MapTemplate data)
        {
            // Content holds a two-element list: Maps at index 0 and Extend at index 1.
            // MapTemplateConverter reads them back by those positions, so the order must stay the
            // same in both methods.
            var ret = new DataTemplateDto
            {
                Id = data.Id,
                Name = data.Name,
                TemplateType = data.TemplateType,
                Creator = data.Creator,
                CreateTime = data.CreateTime,
                IsShare = data.IsShard,
                Remark = data.Remark,
                Origin = data.Origin,
                Area = data.Area,
                Content = SerializeHelp.BinarySerializer(new List<object> { data.Maps, data.Extend },
                    new TmplateSerializationBinder())
            };
            return ret;
        }

        /// <summary>
        /// MapTemplateConverter
        /// </summary>
        public static MapTemplate MapTemplateConverter(DataTemplateDto data)
        {
            // The same binder must be used here so that content written under older type names
            // still binds. Content must hold at least two elements or the indexing below throws.
            // Maps is read with "as", so a first element of any other type leaves Maps null
            // instead of throwing.
            var rule = SerializeHelp.BinaryDeserialize<List<object>>(data.Content,
                   new TmplateSerializationBinder());

            var ret = new MapTemplate
            {
                Name = data.Name,
                Remark = data.Remark,
                Id = data.Id,
                CreateTime = data.CreateTime,
                Creator = data.Creator,
                TemplateType = data.TemplateType,
                IsShard = data.IsShare,
                Maps = rule[0] as List<TableHeaderMap>,
                Extend = rule[1],
                Origin = data.Origin,
                Area = data.Area
            };
            return ret;
        }
        /// <summary>
        /// 获取默认配置
        /// </summary>
        internal static MapTemplate GetDefaultMap(global::RelationshipDepict.Dto.Enum.TemplateTypes templateTypes)
        {
            // Fetches the standard default-map XML for the type; the overload below does the
            // parsing and caching.
            var xml = ImportTemplateServiceProxy.Instance.GetDefaultMaps(templateTypes);
            return GetDefaultMap(templateTypes, xml);
        }
        /// <summary>
        /// 获取默认配置
        /// </summary>
        internal static MapTemplate GetDefaultBackupMap(global::RelationshipDepict.Dto.Enum.TemplateTypes templateTypes)
        {
            // Same as GetDefaultMap, but it reads the backup XML set from the proxy.
            var xml = ImportTemplateServiceProxy.Instance.GetDefaultBackupMaps(templateTypes);
            return GetDefaultMap(templateTypes, xml);
        }

        /// <summary>
        /// 获取默认配置
        /// </summary>
        internal static MapTemplate GetDefaultMap(global::RelationshipDepict.Dto.Enum.TemplateTypes templateTypes,string xml)
        {
            
            // Maps and MapsVm are built from the same parsed list, and ContentRule and MinMatch
            // come from the XML's extract rule.
            var template = xml.XmlDeSerialize<Template>();
            var ret = new MapTemplate();
            ret.Name = MapTemplate.DefaultTemplateName;
            ret.TemplateType = (int)templateTypes;
            ret.Maps = template.TableHeaderMaps;
            ret.MapsVm = GetMapsVm(template.TableHeaderMaps);
            ret.ContentRule = template.TableHeaderExtractRule.Rule;
            ret.MinMatch = template.TableHeaderExtractRule.MatchCount;

            // Only the 话单, bank flow and Alipay flow types get a BankFlowMapExtend, with both the
            // in and out direction maps set to the name of OperatorTypes.等于. For every other type
            // Extend stays null.
            if (templateTypes == TemplateTypes.话单 ||
                templateTypes == TemplateTypes.银行流水模板 ||
               templateTypes == TemplateTypes.支付宝流水模板)
            {
                ret.Extend = new BankFlowMapExtend
                {
                    InMap = new BankFlowDirectionMap
                    {
                        Operate = OperatorTypes.等于.ToString()
                    },
                    OutMap = new BankFlowDirectionMap
                    {
                        Operate = OperatorTypes.等于.ToString()
                    }
                };
            }
            // Adds or overwrites the cached rule for this type, so the last loaded XML, default or
            // backup, decides the rule that later readers of the dictionary see.
            if (!SystemConfig.TableHeaderExtractRuleDic.ContainsKey((int)templateTypes))
            {
                SystemConfig.TableHeaderExtractRuleDic.Add((int)templateTypes, template.TableHeaderExtractRule);
            }
            else
            {
                SystemConfig.TableHeaderExtractRuleDic[(int)templateTypes]= template.TableHeaderExtractRule;
            }
            return ret;
        }

        /// <summary>
        /// 获取默认配置
        /// </summary>
        internal static string GetDefaultMapXml(MapTemplate mapTemplate)
        {
            // Reverses GetDefaultMap by writing MinMatch, ContentRule and the view-model rows back
            // to Template XML. Name and Extend are not part of the XML.
            return new Template
            {
                TableHeaderExtractRule = new TableHeaderExtractRule
                {
                    MatchCount = mapTemplate.MinMatch,
                    Rule = mapTemplate.ContentRule
                },
                TableHeaderMaps = GetMaps(mapTemplate.MapsVm)
            }.XmlSerialize();
        }

        /// <summary>
        /// GetMapsVm
        /// </summary>
        public static List<TableHeaderMapViewModel> GetMapsVm(List<TableHeaderMap> tableHeaderMaps)
        {
            // Flattens each map into one row. IsTwoChooseOne is not copied, so a round trip
            // through GetMaps resets it to false.
            var ret = new List<TableHeaderMapViewModel>();
            foreach (var item in tableHeaderMaps)
            {
                ret.Add(new TableHeaderMapViewModel
                {
                    DisplayName = item.Header.DisplayName,
                    IsMust = item.Header.IsMust,
                    IsDefaultMust = item.Header.IsDefaultMust,
                    MapRule = item.MapRule,
                    Key = item.Header.key
                });
            }
            return ret;
        }

        /// <summary>
        /// GetMaps
        /// </summary>
        public static List<TableHeaderMap> GetMaps(List<TableHeaderMapViewModel> tableHeaderMapsVm)
        {
            // Builds a new TableHeader for each row. The row's Key becomes the header key, which
            // TableHeader uses for equality.
            var ret = new List<TableHeaderMap>();
            foreach (var item in tableHeaderMapsVm)
            {
                ret.Add(new TableHeaderMap
                {
                    Header = new TableHeader
                    {
                        DisplayName = item.DisplayName,
                        key = item.Key,
                        IsMust = item.IsMust,
                        IsDefaultMust = item.IsDefaultMust
                    },
                    MapRule = item.MapRule
                });
            }
            return ret;
        }

        /// <summary>
        /// 生成表头
        /// </summary>
        /// <param name="clms"></param>
        /// <returns></returns>
        public static List<string> GetTableHeaders(List<string> clms)
        {
            // Blank names get their own counter and duplicate names share a second one, so
            // ["A","","A","B","B",""] becomes A, Column1, A_1, B, B_2, Column2. The blank test
            // looks at the raw item, but the duplicate test looks at the text after
            // StringHelper.RemoveExtraKeyString.
            var tableHeaders = new List<string>();
            int emptyIdx = 0;
            int sameIdx = 0;
            foreach (var item in clms)
            {
                var value = StringHelper.RemoveExtraKeyString(item);
                if (string.IsNullOrEmpty(item))
                {
                    emptyIdx++;
                    value = string.Format("Column{0}", emptyIdx);
                }
                else if (tableHeaders.Contains(value))
                {
                    sameIdx++;
                    value = string.Format("{0}_{1}", value, sameIdx);
                }
                tableHeaders.Add(value);
            }
            return tableHeaders;
        }

        /// <summary>
        /// GetAccurateRules
        /// </summary>
        public static List<string> GetAccurateRules(string rule)
        {
            // Splits only on "|(" (the seam between groups) and wraps each piece in parentheses if
            // it lacks them. For example, "(A|B)|(C)" gives "(A|B)" and "C)", and the second
            // becomes "(C)".
            var qs = Regex.Split(rule, @"\|\(")
                .Select(T => (T.StartsWith("(") ? "" : "(") + T + (T.EndsWith(")") ? "" : ")"));
            var matchRules = new List<string>();
            foreach (var item in qs)
            {
                // Replaces "|" first and then the parentheses, so the added \b tokens are not
                // touched again. For example, "(A|B)" becomes "(\bA\b|\bB\b)", which matches only
                // whole words.
                var matchRule = item.Replace("|", @"\b|\b").Replace("(", @"(\b").Replace(")", @"\b)");
                matchRules.Add(matchRule);
            }
            return matchRules;
        }
    }
}
