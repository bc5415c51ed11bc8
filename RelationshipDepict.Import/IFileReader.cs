/*
 * Reads sheets into DataTables and finds their header rows, one sheet at a time or as a list;
 * being IDisposable, a reader belongs in a using block.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RelationshipDepict.Import
{
    public interface IFileReader : IDisposable
    {
        DataTable GetDataTable(string sheet, int heardIndex = 0, int startRow = 0, int count = -1);

        int LinesCount(string sheet);

        TableHeaderIndex GetTableHeader(string sheetName, TableHeaderExtractRule rule = null);

        /// <summary>
        /// Overload without a sheet name returns a list of headers instead of one.
        /// </summary>
        List<TableHeaderIndex> GetTableHeader(TableHeaderExtractRule rule = null);

        List<ExcelSheet> GetSheets();
    }
}
