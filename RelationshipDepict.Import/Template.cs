/*
 * Root element of the default-map XML: the column maps plus the header extract rule.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Import
{
    [Serializable]
    public class Template
    {
        public List<TableHeaderMap> TableHeaderMaps { get; set; }

        public TableHeaderExtractRule TableHeaderExtractRule { get; set; }
    }
}
