/*
 * Holds the rule text for finding the header row and the number of matches it needs.
 */
using System;

namespace RelationshipDepict.Import
{
    [Serializable]
    public class TableHeaderExtractRule
    {
        public string Rule { get; set; }
        public int MatchCount { get; set; }
    }
}
