/*
 * Extracts key elements from free text using regular-expression rules read from an XML file under
 * Resources in the application's base directory. GetKeyElements loads the rules through
 * GetAllTextRule and runs each pattern case-insensitively over the trimmed text. It collects each
 * rule's distinct matches under that rule's Type and Meaning pair. The rules file is read again on
 * every call, so edits to it apply to the next extraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// Holds the matches found for one Type and Meaning pair. Values starts as an empty list, so
    /// matches can be appended without a null check.
    /// </summary>
    public class ElementValueObject
    {
        public ElementValueObject()
        {
            Values = new List<string>();
        }
        public string Type { get; set; }
        public string Meaning { get; set; }
        public List<string> Values { get; set; }

    }

    public class KeyElement
    {
        /// <summary>
        /// 获取所有匹配项
        /// </summary>
        /// <param name="text">文章内容</param>
        /// <returns></returns>
        public static List<ElementValueObject> GetKeyElements(string text)
        {
            text = text.Trim();
            List<ElementValueObject> result = new List<ElementValueObject>();
            foreach (var item in GetAllTextRule())
            {
                List<string> valueList = new List<string>();

                Regex r = new Regex(item.Value.Trim(), RegexOptions.IgnoreCase);
                // Walks the matches in order and skips repeats within this rule after trimming.
                // For the text "a1 x a1" and the pattern a\d, valueList holds "a1" once.
                for (Match m = r.Match(text); m.Success; m = m.NextMatch())
                {
                    //防止重复
                    string value = m.Value.Trim();
                    if (!valueList.Contains(value))
                        valueList.Add(value);
                }
                // A rule with no match adds no entry, so an empty result means no rule matched.
                if (valueList.Count > 0)
                {
                    var model = result.SingleOrDefault(p => p.Meaning == item.Meaning && p.Type == item.Type);
                    if (model != null)
                    {
                        // A later rule with the same Type and Meaning appends its values here
                        // without checking them against values already present.
                        foreach (var v in valueList)
                        {
                            model.Values.Add(v);
                        }
                    }
                    else
                    {
                        var m = new ElementValueObject() { Meaning = item.Meaning, Type = item.Type };
                        foreach (var v in valueList)
                        {
                            m.Values.Add(v);
                        }
                        result.Add(m);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// 获取所有配置规则
        /// </summary>
        /// <returns></returns>
        public static List<TextRuleObject> GetAllTextRule()
        {
            List<TextRuleObject> textRules = new List<TextRuleObject>();
            XDocument doc = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "Resources//TextGrubRule.xml");
            // A root with no child nodes yields an empty list. Otherwise each child element of the
            // root becomes one rule, built from its Type, Value and Meaning attributes.
            if (doc == null || doc.Root == null || doc.Root.Nodes().Count() < 1)
            {
                return textRules;
            }
            foreach (XElement rootEle in doc.Root.Elements())
            {
                var model = new TextRuleObject();
                model.Type = rootEle.Attribute("Type").Value.ToString();
                model.Value = rootEle.Attribute("Value").Value.ToString();
                model.Meaning = rootEle.Attribute("Meaning").Value.ToString();
                textRules.Add(model);
            }
            return textRules;
        }
    }
}
