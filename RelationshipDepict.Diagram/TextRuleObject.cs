/*
 * One text-extraction rule: a regular-expression pattern in Value, with the Type and Meaning under
 * which its matches are grouped.
 */
using System;

namespace RelationshipDepict.Diagram
{
    public class TextRuleObject
    {
        public string Type { get; set; }
        public string Value { get; set; }
        public string Meaning { get; set; }
    }
}
