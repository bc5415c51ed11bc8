/*
 * Loads every sheet of a workbook into memory when constructed, then serves sheet lists, header
 * detection, row counts and row ranges from that in-memory copy. For each sheet, the shared rule
 * objects are tried in turn, and the first one whose Check accepts the sheet reshapes it into
 * account data or flow data instead of the raw rows being used. Header detection stores per sheet
 * whether the rule chose flow data, and LinesCount and GetDataTable read that choice, so
 * GetTableHeader should run first for sheets a rule accepts. Without a matching rule, the header
 * row is found by regex patterns over the first 50 rows, and data rows are copied with their sheet
 * row index prepended as column 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ExcelDataReader;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Import
{
    public class ExcelReader : IFileReader
    {
        public string FileName { get; set; }

        /// <summary>
        /// Holds one DataTable per sheet. GetTableHeader can replace a sheet here with tables split
        /// from it, so table positions can change after that call.
        /// </summary>
        private DataSet contents;
        /// <summary>
        /// Set by CheckRule to the rule that accepted the last table checked. Callers read it
        /// straight after a true result.
        /// </summary>
        private IExcelRule excelRule = null;
        /// <summary>
        /// Static, so all readers share these instances, including the FileName that CheckRule sets
        /// on some of them.
        /// </summary>
        private static List<IExcelRule> rules = new List<IExcelRule>();

        /// <summary>
        /// Same reflection-based rule discovery as the text reader, over IExcelRule types.
        /// </summary>
        static ExcelReader()
        {
            var ruleTypes = typeof(ExcelReader).Assembly.GetTypes()
                .Where(p => typeof(IExcelRule).IsAssignableFrom(p)).ToList();
            foreach (var type in ruleTypes)
            {
                // The interface type itself also passes IsAssignableFrom, and IsClass keeps it out
                // because an interface cannot be created.
                if (type.IsClass)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on each
                    // rule class.
                    var rule = Activator.CreateInstance(type) as IExcelRule;
                    rules.Add(rule);
                }
            }
        }

        public ExcelReader(string fileName)
        {
            FileName = fileName;
            var extension = Path.GetExtension(fileName);
            // FileShare.ReadWrite lets the file open even while another process has it open for
            // writing. The stream closes when this block ends, after AsDataSet has read
            // everything.
            using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                IExcelDataReader excelReader;
                try
                {
                    // Picks the reader by extension. If that fails, the catch tries again with the
                    // other format, so a misnamed file can still open.
                    if (extension.ToLower() == ".xlsx") { excelReader = ExcelReaderFactory.CreateOpenXmlReader(fileStream); }
                    else { excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream); }
                }
                catch
                {
                    // For an extension other than .xls or .xlsx, both attempts use the binary
                    // reader.
                    if (extension.ToLower() == ".xls") { excelReader = ExcelReaderFactory.CreateOpenXmlReader(fileStream); }
                    else { excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream); }
                }

                try
                {
                    contents = excelReader.AsDataSet();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }


        private Dictionary<string, bool> isFlowDataDic = new Dictionary<string, bool>();
        /// <summary>
        /// Passed by ref to the rule's GetTableHeaderIndex, which may set it. The field is not
        /// reset between sheets, so a rule that leaves it alone keeps the previous sheet's value.
        /// </summary>
        private bool isFlowData = true;
        private bool CheckRule(DataTable table)
        {
            foreach (var rule in rules)
            {
                if (rule is NoAccountFlowExcelRule)
                {
                    (rule as NoAccountFlowExcelRule).FileName = FileName;
                }
                else if (rule is NoNumberMobileFlowExcelRule)
                {
                    (rule as NoNumberMobileFlowExcelRule).FileName = FileName;
                }
                if (rule.Check(table))
                {
                    excelRule = rule;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null sheetName means the first sheet.
        /// </summary>
        public int LinesCount(string sheetName = null)
        {
            DataTable table = null;
            if (sheetName == null)
            {
                table = contents.Tables[0];
                sheetName = table.TableName;
            }
            else
            {
                table = contents.Tables[sheetName];
            }
            // The flow or account choice comes from isFlowDataDic, which is filled only by
            // GetTableHeaderIndex. Without that entry, the account data is used.
            if (CheckRule(contents.Tables[sheetName]))
            {
                if (!(isFlowDataDic.ContainsKey(sheetName) ? isFlowDataDic[sheetName] : false))
                {
                    // The rule's output is rebuilt here just to count its rows, so counting costs
                    // as much as a full read.
                    return excelRule.GetAccountData(table).Rows.Count;
                }
                return excelRule.GetFlowData(table).Rows.Count;
            }
            return table.Rows.Count;
        }

        #region 读取数据
        /// <summary>
        /// Column 0 of the result holds the row index within the source table, or the placeholder
        /// in the header.
        /// </summary>
        public DataTable GetDataTable(string sheetName, int heardIndex = 0, int startIdx = 0, int rowCount = -1)
        {
            var sheetTable = contents.Tables[sheetName];
            List<object> columns = new List<object>();
            if (CheckRule(contents.Tables[sheetName]))
            {
                sheetTable = (isFlowDataDic.ContainsKey(sheetName) ? isFlowDataDic[sheetName] : false) ? excelRule.GetFlowData(contents.Tables[sheetName]) : excelRule.GetAccountData(contents.Tables[sheetName]);
                foreach (var item in sheetTable.Columns)
                {
                    columns.Add(item);
                }
                // Rule output already has its own columns, so the header cell is a placeholder.
                // heardIndex -1 makes the data start at the first rule row.
                columns.Insert(0, 0.ToString());
                // Rule rows are counted from 1 by the caller. startIdx 1 becomes 0, and 0 becomes
                // -1, which the start check below raises to 0.
                startIdx = startIdx - 1;
                heardIndex = -1;
            }
            else
            {
                // When heardIndex is past the last row, columns stays empty and no columns are
                // created.
                if (heardIndex < sheetTable.Rows.Count)
                {
                    columns = sheetTable.Rows[heardIndex].ItemArray.ToList();
                    // The header's own row index labels the index column.
                    columns.Insert(0, heardIndex.ToString());
                }
            }
            var htable = new DataTable { TableName = sheetName };
            var i = 0;
            foreach (var col in columns)
            {
                var colname = col.ToString().RemoveExtraKeyString();
                // Repeated header names get a suffix with one shared counter, so a second "金额"
                // becomes "金额_1" and the next duplicate of any name becomes "_2".
                if (htable.Columns.Contains(colname))
                {
                    i++;
                    colname = $"{colname}_{i}";
                }
                htable.Columns.Add(new DataColumn(colname));
            }

            // Data begins right after the header. For example, heardIndex 2 with startIdx 0 starts
            // at row 3, while startIdx 7 stays 7.
            startIdx = startIdx <= heardIndex ? heardIndex + 1 : startIdx;

            // The row limit is capped by the table size. For example, rowCount 10 from startIdx 5
            // reads rows 5 through 14 at most.
            var rows = sheetTable.Rows.Count + 1;
            if (rowCount > 0 && rowCount + startIdx < rows)
            {
                rows = rowCount + startIdx;
            }
            for (int j = startIdx; j < rows; j++)
            {
                // rows can be one past the last index, so this check stops the loop at the table's
                // end.
                if (j >= sheetTable.Rows.Count)
                {
                    break;
                }
                var datas = sheetTable.Rows[j].ItemArray.ToList();
                // Prepending the index keeps every row one value longer than the sheet row, which
                // matches the header built above.
                datas.Insert(0, j.ToString());
                htable.Rows.Add(datas.ToArray());
            }
            return htable;
        }
        #endregion

        #region 获取表头
        /// <summary>
        /// Returns false and leaves headerIndex as the caller built it when the table ends early or
        /// none of the first 50 rows matches.
        /// </summary>
        private bool GetTableHeaderIndex(TableHeaderExtractRule rule, DataTable table, ref TableHeaderIndex headerIndex)
        {
            List<string> columns;
            DataRow row;
            var rules = ImportHelper.GetAccurateRules(rule.Rule);
            // Only the first 50 rows are tried; the first row matching at least MatchCount
            // patterns becomes the header.
            for (int i = 0; i < 50; i++)
            {
                if (i >= table.Rows.Count)
                {
                    return false;
                }
                row = table.Rows[i];
                // Cells are compared as text with spaces removed. The count is the number of
                // patterns that match at least one cell.
                columns = new List<string>(row.ItemArray.Select(T => T.ToString().RemoveExtraKeyString()));
                if (rules.Count(R => columns.Exists(T =>
                {
                    return Regex.IsMatch(T.Replace(" ", ""), R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                })) >= rule.MatchCount)
                {
                    columns.Insert(0, i.ToString());
                    headerIndex = new TableHeaderIndex()
                    {
                        Header = ImportHelper.GetTableHeaders(columns),
                        RowIndex = i,
                        IsRule = true,
                        SheetName = table.TableName
                    };
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends rule-accepted sheets to the rule's own header search and all other sheets to the
        /// regex search.
        /// </summary>
        private bool GetTableHeaderIndex(TableHeaderExtractRule rule, string sheetName, ref TableHeaderIndex headerIndex)
        {
            if (CheckRule(contents.Tables[sheetName]))
            {
                var retunValue = excelRule.GetTableHeaderIndex(rule, contents.Tables[sheetName], ref headerIndex, ref isFlowData);
                // Records the flow or account decision once per sheet; the first decision wins.
                if (!isFlowDataDic.ContainsKey(sheetName))
                {
                    isFlowDataDic.Add(sheetName, isFlowData);
                }
                return retunValue;
            }
            return GetTableHeaderIndex(rule, contents.Tables[sheetName], ref headerIndex);
        }

        /// <summary>
        /// Lists the tables in their current order, including any split tables that GetTableHeader
        /// appended.
        /// </summary>
        public List<ExcelSheet> GetSheets()
        {
            List<ExcelSheet> sheets = new List<ExcelSheet>();
            for (int i = 0; i < contents.Tables.Count; i++)
            {
                ExcelSheet sheet = new ExcelSheet
                {
                    SheetIndex = i,
                    SheetName = contents.Tables[i].TableName
                };
                sheets.Add(sheet);
            }

            return sheets;
        }

        public void Dispose()
        {
            // After this, the reader holds no sheet data and cannot be read again.
            contents.Clear();
            contents.Dispose();
        }




        /// <summary>
        /// With no rule, this returns the first sheet's first row as the header. Otherwise it
        /// starts from the named sheet's first row and lets the header search overwrite it.
        /// </summary>
        public TableHeaderIndex GetTableHeader(string sheetName, TableHeaderExtractRule rule = null)
        {
            // This default header always comes from the first sheet, whatever sheetName is, and it
            // is returned as is when there is no rule.
            var columns = contents.Tables[0].Rows.Count > 0 ? contents.Tables[0].Rows[0].ItemArray.Select(T => T.ToString()).ToList() : new List<string>();
            var headerIndex = new TableHeaderIndex()
            {
                Header = ImportHelper.GetTableHeaders(columns),
                RowIndex = 0,
                SheetName = contents.Tables[0].TableName
            };
            if (rule == null) { return headerIndex; }
            // Rows[0] needs the named sheet to have at least one row.
            columns = contents.Tables[sheetName].Rows[0].ItemArray.Select(T => T.ToString()).ToList();
            headerIndex.SheetName = sheetName;
            headerIndex.Header = ImportHelper.GetTableHeaders(columns);
            GetTableHeaderIndex(rule, contents.Tables[sheetName].TableName, ref headerIndex);
            return headerIndex;
        }
        public List<TableHeaderIndex> GetTableHeader(TableHeaderExtractRule rule = null)
        {
            List<TableHeaderIndex> tableHeaders = new List<TableHeaderIndex>();
            // Without a rule, the result is an empty list rather than a default header.
            if (rule == null) { return tableHeaders; }
            for (int i = 0; i < contents.Tables.Count; i++)
            {
                // Empty sheets get no entry in the result.
                if (contents.Tables[i].Rows.Count == 0) { continue; }
                var columns = contents.Tables[i].Rows[0].ItemArray.Select(T => T.ToString().RemoveExtraKeyString()).ToList();
                var headerIndex = new TableHeaderIndex()
                {
                    Header = ImportHelper.GetTableHeaders(columns),
                    RowIndex = 0,
                    SheetName = contents.Tables[i].TableName
                };
                if (CheckRule(contents.Tables[i]))
                {
                    // This rule can split one sheet into several tables. The sheet is replaced by
                    // them and i steps back so the same slot is read again.
                    if (excelRule is MELNEFENAntiWashMoneyExcelRule)
                    {
                        var antiReader = excelRule as MELNEFENAntiWashMoneyExcelRule;
                        var dts = antiReader.GetSplitFlowDataTables(contents.Tables[i]);
                        if (dts.Count > 0)
                        {
                            contents.Tables.RemoveAt(i);
                            // The split tables are appended after the last sheet, so the loop
                            // reaches them later and runs CheckRule on each again.
                            contents.Tables.AddRange(dts.ToArray());
                            i--;
                            continue;
                        }
                    }
                }
                // Keeps the row 0 header built above when the search finds no header row.
                GetTableHeaderIndex(rule, contents.Tables[i].TableName, ref headerIndex);
                tableHeaders.Add(headerIndex);
            }
            // When every sheet is empty, the first sheet's default header is used, which is empty
            // when Tables[0] has no row.
            if (tableHeaders.Count == 0)
            {
                tableHeaders.Add(GetTableHeader(""));
            }
            return tableHeaders;
        }
        #endregion
    }

    /// <summary>
    /// Pairs a sheet's position in contents with its name, as listed by GetSheets.
    /// </summary>
    public class ExcelSheet
    {
        /// <summary>
        /// Zero-based position in contents.Tables at the time GetSheets ran.
        /// </summary>
        public int SheetIndex { get; set; }

        public string SheetName { get; set; }
    }
}
