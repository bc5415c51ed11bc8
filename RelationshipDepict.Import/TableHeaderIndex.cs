/*
 * Describes a found header row: its sheet, its row index, its column names and an IsRule flag.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Import
{
  public class TableHeaderIndex
    {
        public string SheetName { get; set; }

        public int RowIndex { get; set; }

        public List<string> Header { get; set; }

        public bool IsRule { get; set; }
    }
}
