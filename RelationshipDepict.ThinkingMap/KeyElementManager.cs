/*
 * Extracts key elements from a piece of text by applying regular-expression rules read from an XML
 * file. GetKeyElements calls GetAllTextRule, which reloads the XML on every call and turns each
 * child element of the root into a TextRuleObject. Each rule's pattern is then run
 * case-insensitively over the trimmed text, and its distinct matches are collected. Rules that
 * share the same Type and Meaning are merged into one ElementValueObject, so the result holds one
 * entry per matching Type/Meaning pair and none for rules that matched nothing.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Linq;
using System;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 规则文件对象(用的规则文件：Resources\TextGrubRule.xml)
    /// </summary>
    public class TextRuleObject
    {
        /// <summary>
        /// 规则类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 正则表达式
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 要素解释
        /// </summary>
        public string Meaning { get; set; }
    }

    /// <summary>
    /// 要素值对象；存储“关键词匹配规则”且该规则生成了要素后生成的要素对象（所以一个本类型实例中的Type与Meaning都相同）
    /// </summary>
    public class ElementValueObject
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ElementValueObject()
        {
            this.Values = new List<string>();
        }

        /// <summary>
        /// 要素类型
        /// 属性含义：用的哪一个关键词匹配规则对象的Type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 要素含义
        /// 属性含义：用的哪一个关键词匹配规则对象的Meaning
        /// </summary>
        public string Meaning { get; set; }

        /// <summary>
        /// 要素值。（不区分大小写）
        /// </summary>
        public List<string> Values { get; set; }
    }

    /// <summary>
    /// 要素类
    /// </summary>
    public class KeyElement
    {
        /// <summary>
        /// 根据要素规则得到输入文本的要素匹配结果
        /// </summary>
        /// <param name="text">输入文本（一个知识点）</param>
        public static List<ElementValueObject> GetKeyElements(string text)
        {
            // Trimmed first so leading or trailing whitespace cannot become part of a match; a
            // null text throws here.
            text = text.Trim();//去掉两边的空格

            List<ElementValueObject> elementValues = new List<ElementValueObject>();
            List<TextRuleObject> rules = GetAllTextRule();
            foreach (TextRuleObject item in rules)
            {
                List<string> values = new List<string>();
                // The pattern itself is trimmed, so whitespace around the Value attribute in the
                // XML is ignored; an invalid pattern makes the Regex constructor throw
                // ArgumentException.
                Regex regex = new Regex(item.Value.Trim(), RegexOptions.IgnoreCase);//根据进行文本匹配
                Match matchKeyword = regex.Match(text);
                while (matchKeyword.Success)
                {
                    string val = matchKeyword.Value.Trim();
                    // Removes duplicates within one rule: with pattern \d+ on "12 and 12 and 7",
                    // values becomes ["12", "7"].
                    if (!values.Contains(val))
                    {
                        values.Add(val);
                    }
                    matchKeyword = matchKeyword.NextMatch();
                }
                if (values.Count > 0)//匹配上了，则保存
                {
                    //解决一个类型容器里有相同“类型与要素含义”的重复添加
                    var temp = elementValues.SingleOrDefault(p => p.Meaning == item.Meaning && p.Type == item.Type);
                    // SingleOrDefault never finds two entries, because a repeated Type/Meaning
                    // pair is always merged into the existing entry instead of being added again.
                    if (temp != null)
                    {
                        foreach (var val in values)
                        {
                            temp.Values.Add(val);
                        }
                    }
                    else
                    {
                        //保存该匹配
                        ElementValueObject kev = new ElementValueObject();
                        kev.Meaning = item.Meaning;
                        kev.Type = item.Type;
                        foreach (var val in values)
                        {
                            kev.Values.Add(val);
                        }
                        elementValues.Add(kev);
                    }

                }
            }//end foreach 

            return elementValues;
        }

        /// <summary>
        /// 得到所有的规则[root/ruleitem]
        /// </summary>
        public static List<TextRuleObject> GetAllTextRule()
        {
            List<TextRuleObject> rule = new List<TextRuleObject>();
            XDocument doc = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + @"Resources//TextGrubRule.xml");
            // An empty root yields an empty rule list, which makes GetKeyElements return an empty
            // list too.
            if (doc == null || doc.Root == null || doc.Root.Nodes().Count() < 1)
            {
                return rule;
            }

            foreach (XElement ruleItem in doc.Root.Elements())
            {
                TextRuleObject temp = new TextRuleObject();
                // Every rule element must carry Type, Value and Meaning attributes; if one is
                // absent, Attribute returns null and reading Value throws.
                temp.Type = ruleItem.Attribute("Type").Value.ToString();
                temp.Value = ruleItem.Attribute("Value").Value.ToString();
                temp.Meaning = ruleItem.Attribute("Meaning").Value.ToString();
                rule.Add(temp);
            }

            return rule;
        }

    }
}
