/*
 * Reads an Excel workbook with NPOI, loading each sheet into an in-memory DataSet of display-text
 * cells, then serves sheet lists, header detection, line counts and data pages from it. Classes
 * implementing IExcelRule in this assembly are created by reflection. CheckRule picks the first
 * whose Check accepts a sheet and stores it in excelRule, and header detection through that rule
 * sets isFlowData, so later reads take its flow or account table. Pictures stay in the workbook,
 * are read lazily and cached, and GetDataTable places them into result columns left empty by the
 * data.
 */
using ExcelDataReader;
using Miverio.IA.Infrastructure.Core;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;


namespace RelationshipDepict.Import
{
    public class NPOIExcelReader : IFileReader, IDisposable
    {
        public string FileName { get; set; }
        /// <summary>
        /// Holds one DataTable per sheet, in workbook order and named after the sheet; all cell
        /// reads after construction use these tables.
        /// </summary>
        DataSet contents;
        IWorkbook reader;
        /// <summary>
        /// Set by CheckRule as a side effect; GetDataTable and LinesCount each call CheckRule first
        /// and then use whatever rule it left here.
        /// </summary>
        IExcelRule excelRule;
        /// <summary>
        /// Written only by header detection through a matched rule, it keeps the value of the last
        /// detection, and GetDataTable and LinesCount read it to choose between the flow and
        /// account tables.
        /// </summary>
        bool isFlowData = false;//流水文单为true
        /// <summary>
        /// Picture cache, filled on the first GetPicsInfo call and reused afterwards.
        /// </summary>
        List<PictureInfoModel> picInfos;
        /// <summary>
        /// Shared by every reader instance: each instance writes its own FileName into the
        /// file-name-aware rules before checking, so those rule objects keep the name of the last
        /// instance that checked.
        /// </summary>
        static List<IExcelRule> rules = new List<IExcelRule>();
        static NPOIExcelReader()
        {
            // Creates one instance of each class in this assembly assignable to IExcelRule, in
            // reflection order; that order decides which rule wins in CheckRule.
            var types = typeof(NPOIExcelReader).Assembly
                .GetTypes().Where(p => typeof(IExcelRule).IsAssignableFrom(p)).ToList();
            foreach (var type in types)
            {

                if (type.IsClass)
                {
                    var rule = Activator.CreateInstance(type) as IExcelRule;
                    rules.Add(rule);
                }
            }
        }
        /// <summary>
        /// 打开工作簿，把每个工作表读成一张表（单元格为显示的文本），图片留在工作簿中按需读取
        /// </summary>
        public NPOIExcelReader(string fileName)
        {
            FileName = fileName;
            // FileShare.ReadWrite lets the file open while another process also has it open for
            // writing; the stream is disposed as soon as the workbook is created.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                reader = WorkbookFactory.Create(stream);
            }
            contents = new DataSet();
            var formatter = new DataFormatter();
            for (int sheetIndex = 0; sheetIndex < reader.NumberOfSheets; sheetIndex++)
            {
                var sheet = reader.GetSheetAt(sheetIndex);
                var table = new DataTable(sheet.SheetName);
                // Rows are copied by index from 0 to LastRowNum, so sheet row r stays table row r,
                // and a missing row becomes a row of empty strings.
                for (int r = 0; r <= sheet.LastRowNum; r++)
                {
                    var row = sheet.GetRow(r);
                    int cells = row == null ? 0 : Math.Max((int)row.LastCellNum, 0);
                    // Columns grow as wider rows appear (Column0, Column1, …); rows added earlier
                    // get DBNull in the newly added columns.
                    while (table.Columns.Count < cells)
                    {
                        table.Columns.Add("Column" + table.Columns.Count, typeof(object));
                    }
                    var values = new object[table.Columns.Count];
                    for (int c = 0; c < cells; c++)
                    {
                        var cell = row.GetCell(c);
                        if (cell == null)
                        {
                            values[c] = string.Empty;
                        }
                        else if (cell.CellType == CellType.Numeric && DateUtil.IsCellDateFormatted(cell))
                        {
                            // Date-formatted numbers become text in yyyy-MM-dd HH:mm:ss form.
                            values[c] = cell.DateCellValue?.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else if (cell.CellType == CellType.Formula)
                        {
                            // A formula with a numeric cached result keeps the raw number as text;
                            // other formulas use the cell's own text.
                            values[c] = cell.CachedFormulaResultType == CellType.Numeric ? cell.NumericCellValue.ToString() : cell.ToString();
                        }
                        else
                        {
                            // All remaining cells take DataFormatter's displayed text.
                            values[c] = formatter.FormatCellValue(cell);
                        }
                    }
                    for (int c = cells; c < values.Length; c++)
                    {
                        values[c] = string.Empty;
                    }
                    table.Rows.Add(values);
                }
                contents.Tables.Add(table);
            }
        }
        /// <summary>
        /// 不要忘记释放
        /// </summary>
        public void Dispose()
        {
            // Clears the rows of every loaded table and drops the workbook reference.
            contents.Clear();
            contents.Dispose();
            reader = null;
        }

        /// <summary>
        /// Builds a result table for a sheet. Column 0 holds each source row's index; the other
        /// columns are named from the header. When a rule claims the sheet, headers are the rule
        /// table's column names and heardIndex becomes -1. Otherwise row heardIndex supplies the
        /// names. A positive rowCount caps the rows copied from startIdx.
        /// </summary>
        public DataTable GetDataTable(string sheetName, int heardIndex = 0, int startIdx = 0, int rowCount = -1)
        {
            DataTable dataTable = contents.Tables[sheetName];
            List<object> head = new List<object>();
            if (CheckRule(contents.Tables[sheetName]))
            {
                dataTable = isFlowData ? excelRule.GetFlowData(contents.Tables[sheetName]) : excelRule.GetAccountData(contents.Tables[sheetName]);
                foreach (var item in dataTable.Columns)
                {
                    head.Add(item);
                }
                head.Insert(0, 0.ToString());
                // A rule table has no header row, so the start moves back one: startIdx 5 reads
                // from rule row 4, and 0 becomes -1 and is clamped back to 0 below.
                startIdx--;
                heardIndex = -1;
            }
            else if (heardIndex < dataTable.Rows.Count)
            {
                head = dataTable.Rows[heardIndex].ItemArray.ToList();
                // The index column's header is the header row's own number; for example, "2" when
                // row 2 holds the names.
                head.Insert(0, heardIndex.ToString());
            }
            DataTable dt = new DataTable();
            dt.TableName = sheetName;
            int repeat = 0;
            int index = 0;
            var emptyColumns = new List<int>();
            foreach (var item in head)
            {
                // Duplicate names get a suffix from one counter shared by all duplicates: a second
                // "Name" becomes Name_1, then a second "Date" becomes Date_2.
                string strHead = StringHelper.RemoveExtraKeyString(item.ToString());

                if (dt.Columns.Contains(strHead))
                {
                    repeat++;
                    strHead += "_" + repeat;
                }
                // Every column starts as a candidate empty column, and any copied row with a
                // non-empty value there removes it.
                emptyColumns.Add(index);
                ++index;

                dt.Columns.Add(new DataColumn(strHead, System.Type.GetType("System.Object")));
            }
            // Copying starts after the header row at the earliest: with heardIndex 2 and startIdx
            // 0, it begins at row 3.
            startIdx = startIdx <= heardIndex ? heardIndex + 1 : startIdx;
            //需要采集的数据总行
            int totalRow = dataTable.Rows.Count + 1;
            // totalRow is an exclusive end: rowCount 10 from row 3 stops before row 13, or earlier
            // if the table is shorter.
            if (rowCount > 0 && rowCount + startIdx < totalRow)
            {
                totalRow = rowCount + startIdx;
            }
            emptyColumns.Add(emptyColumns.Count);
            for (int i = startIdx; i < totalRow; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    break;
                }
                List<object> items = dataTable.Rows[i].ItemArray.ToList();
                // Each copied row is prefixed with its source row index, filling the index column.
                items.Insert(0, i.ToString());
                object[] newRow = items.ToArray();
                //空列去重
                for (int j = 0; j < newRow.Count(); j++)
                {
                    // The index column is never empty, so column 0 drops out as soon as one row is
                    // copied.
                    if (emptyColumns.Count != 0 && newRow[j] != null && !String.IsNullOrEmpty(newRow[j].ToString()))
                    {
                        emptyColumns.RemoveAll(t => t == j);
                    }
                }
                dt.Rows.Add(newRow);
            }
            // Remaining empty columns receive pictures; rowDx maps source rows to result rows, and
            // colDx accounts for the index column.
            FillTablePicData(emptyColumns, dt, startIdx, 1);
            return dt;
        }

        /// <summary>
        /// Lists the loaded tables in workbook order, with their position and name.
        /// </summary>
        public List<ExcelSheet> GetSheets()
        {
            List<ExcelSheet> sheets = new List<ExcelSheet>();
            for (int i = 0; i < contents.Tables.Count; i++)
            {
                var sheet = new ExcelSheet()
                {
                    SheetIndex = i,
                    SheetName = contents.Tables[i].TableName
                };
                sheets.Add(sheet);
            }
            return sheets;
        }

        public TableHeaderIndex GetTableHeader(string sheetName, TableHeaderExtractRule rule = null)
        {
            // The default always reads the first row of the first sheet, whatever sheetName is,
            // and is empty when that sheet has no row; the named sheet must have one.
            List<string> header = contents.Tables[0].Rows.Count > 0 ? contents.Tables[0].Rows[0].ItemArray.Select(T => T.ToString()).ToList() : new List<string>();
            var headerIndex = new TableHeaderIndex()
            {
                Header = ImportHelper.GetTableHeaders(header),
                RowIndex = 0,
                SheetName = contents.Tables[0].TableName
            };
            // Without a rule, the first-sheet header is returned as is, with IsRule unset.
            if (rule == null)
            {
                return headerIndex;
            }
            // With a rule, the named sheet's first row becomes the fallback header; the detection
            // result is discarded, so when the row search finds no match, this fallback is
            // returned.
            header = contents.Tables[sheetName].Rows[0].ItemArray.Select(T => T.ToString()).ToList();
            headerIndex.SheetName = sheetName;
            headerIndex.Header = ImportHelper.GetTableHeaders(header);
            GetTableHeaderIndex(rule, contents.Tables[sheetName].TableName, ref headerIndex);
            return headerIndex;
        }

        /// <summary>
        /// Runs header detection on each sheet that has at least one row and returns one entry per
        /// such sheet, matched or not; a null rule gives an empty list.
        /// </summary>
        public List<TableHeaderIndex> GetTableHeader(TableHeaderExtractRule rule = null)
        {
            List<TableHeaderIndex> list = new List<TableHeaderIndex>();
            if (rule == null)
            {
                return list;
            }
            for (int idx = 0; idx < contents.Tables.Count; idx++)
            {
                if (contents.Tables[idx].Rows.Count == 0) continue;
                var header = contents.Tables[idx].Rows[0].ItemArray.Select(T => T.ToString()).ToList();
                var headerIndex = new TableHeaderIndex()
                {
                    Header = ImportHelper.GetTableHeaders(header),
                    RowIndex = 0,
                    SheetName = contents.Tables[idx].TableName
                };
                GetTableHeaderIndex(rule, contents.Tables[idx].TableName, ref headerIndex);
                list.Add(headerIndex);
            }
            if (list.Count == 0)
            {
                // When every sheet is empty or none exists, falls back to the first-sheet header,
                // which is empty when that sheet has no rows.
                list.Add(GetTableHeader(""));
            }
            return list;
        }
        /// <summary>
        /// Counts the rows of the named sheet, or of the first sheet when the name is null. When a
        /// rule claims the sheet, its account or flow table is counted instead, chosen by the
        /// isFlowData left by the last header detection.
        /// </summary>
        public int LinesCount(string sheetName = null)
        {
            DataTable dataTable = null;
            if (sheetName == null)
            {
                dataTable = contents.Tables[0];
            }
            else
            {
                dataTable = contents.Tables[sheetName];
            }
            if (CheckRule(dataTable))
            {
                if (!isFlowData)
                {
                    return excelRule.GetAccountData(dataTable).Rows.Count;
                }
                else
                {
                    return excelRule.GetFlowData(dataTable).Rows.Count;
                }
            }
            return dataTable.Rows.Count;
        }

        /// <summary>
        /// Collects, once, the pictures anchored on .xls (HSSF) and .xlsx (XSSF) sheets. Each
        /// picture gets a GUID file name with its picture-type extension, its anchor's row and
        /// column span, its size and, when GetPicPosition finds a row, a position.
        /// </summary>
        private List<PictureInfoModel> GetPicsInfo()
        {
            if (picInfos != null)
            {
                return picInfos;
            }
            picInfos = new List<PictureInfoModel>();
            for (var sheetIndex = 0; sheetIndex < reader.NumberOfSheets; sheetIndex++)
            {
                var sheet = reader.GetSheetAt(sheetIndex);
                if (sheet is HSSFSheet)
                {
                    var shapeContainer = sheet.DrawingPatriarch as HSSFShapeContainer;
                    if (shapeContainer == null)
                        continue;
                    foreach (var shape in shapeContainer.Children)
                    {
                        // Embedded objects are skipped.
                        if (shape is HSSFObjectData)
                            continue;
                        if (shape is HSSFPicture && shape.Anchor is HSSFClientAnchor)
                        {
                            HSSFPicture pic = shape as HSSFPicture;
                            HSSFClientAnchor anchor = shape.Anchor as HSSFClientAnchor;
                            PictureInfoModel pictureInfo = new PictureInfoModel(anchor.Row1, anchor.Row2, anchor.Col1, anchor.Col2, pic.PictureData.Data);
                            PicPositionModel pos = GetPicPosition(anchor, reader.GetSheetAt(sheetIndex), sheetIndex);
                            pictureInfo.Extension = pic.PictureData.PictureType.ToString();
                            pictureInfo.FileSize = pic.PictureData.Data.Length;
                            pictureInfo.FileName = string.Format(Guid.NewGuid().ToString() + "." + pictureInfo.Extension);
                            // Without a chosen row, the picture keeps its default position, whose
                            // HasPosition is false, so FillTablePicData never places it.
                            if (pos.HasPosition)
                            {
                                pictureInfo.position = pos;
                            }
                            picInfos.Add(pictureInfo);
                        }
                    }
                }
                if (sheet is XSSFSheet)
                {
                    var xssfSheet = sheet as XSSFSheet;
                    foreach (var relation in xssfSheet.GetRelations())
                    {
                        XSSFDrawing xssfDrawing = relation as XSSFDrawing;
                        if (xssfDrawing == null)
                            continue;
                        foreach (var shape in xssfDrawing.GetShapes())
                        {
                            XSSFPicture pic = shape as XSSFPicture;
                            if (pic == null)
                                continue;
                            NPOI.SS.UserModel.IClientAnchor a = pic.ClientAnchor;
                            PictureInfoModel pictureInfo = new PictureInfoModel(a.Row1, a.Row2, a.Col1, a.Col2, pic.PictureData.Data);
                            PicPositionModel pos = GetPicPosition(a, sheet, sheetIndex);
                            pictureInfo.Extension = pic.PictureData.PictureType.ToString();
                            pictureInfo.FileSize = pic.PictureData.Data.Length;
                            pictureInfo.FileName = string.Format(Guid.NewGuid().ToString() + "." + pictureInfo.Extension);
                            if (pos.HasPosition)
                            {
                                pictureInfo.position = pos;
                            }
                            picInfos.Add(pictureInfo);

                        }
                    }
                }
            }

            return picInfos;
        }
        /// <summary>
        /// 获取图片所在行的索引
        /// </summary>
        private PicPositionModel GetPicPosition(IClientAnchor anchor, ISheet sheet, int sheetIndex)
        {
            double picH = 0;
            double totalH = 0;
            PicPositionModel reval = new PicPositionModel();
            List<PicPartTempModel> list = new List<PicPartTempModel>();
            for (int i = anchor.Row1; i <= anchor.Row2; i++)
            {
                double cellH = 0;
                var row = sheet.GetRow(i);
                PicPartTempModel tempModel = new PicPartTempModel();
                if (sheet is HSSFSheet)
                {
                    //2003excel可以用单元格的高度
                    cellH = row != null ? row.Height : 0;
                    if (i == anchor.Row1)
                    {
                        // Here Dy1 and Dy2 are treated as fractions of 255: with a row height of
                        // 300 and Dy1 of 51, the first row holds 300 × 204 / 255 = 240.
                        picH = SizeCalculate(255 - anchor.Dy1, 255, cellH);
                    }
                    else if (i == anchor.Row2)
                    {
                        picH = SizeCalculate(anchor.Dy2, 255, cellH);
                    }
                    else
                    {
                        picH = cellH;
                    }
                }
                if (sheet is XSSFSheet)
                {
                    //2007excel可以用单元格的高度
                    cellH = row != null ? XSSFShape.EMU_PER_POINT * row.HeightInPoints : 0;
                    if (i == anchor.Row1)
                    {
                        picH = cellH - anchor.Dy1;
                    }
                    else if (i == anchor.Row2)
                    {
                        picH = anchor.Dy2;
                    }
                    else
                    {
                        picH = cellH;
                    }
                }
                tempModel.RowIndex = i;
                tempModel.PicHeight = picH;
                tempModel.CellHeight = cellH;

                totalH += picH;
                PicPartTempModel partTemp = new PicPartTempModel();
                partTemp.RowIndex = tempModel.RowIndex;
                partTemp.PicHeight = tempModel.PicHeight;
                partTemp.CellHeight = tempModel.CellHeight;
                list.Add(partTemp);
            }
            foreach (var item in list)
            {
                reval.CalculateAndAdd(item.PicHeight, totalH, item.RowIndex, sheetIndex, list.Count == 1);
            }
            return reval;
        }

        /// <summary>
        /// Scales totalSize by num/totalNum; for example, (100, 255, 510) gives 200.
        /// </summary>
        private double SizeCalculate(double num, double totalNum, double totalSize)
        {
            double rate = num / totalNum;
            return totalSize * rate;
        }

        /// <summary>
        /// Writes PictureInfoModel objects into result cells, trying each positioned picture
        /// against each candidate empty column. colDx converts a result column back to a sheet
        /// column, past the index column; rowDx converts a sheet row to a result row.
        /// </summary>
        private void FillTablePicData(List<int> emptyColumns, DataTable dt, int rowDx, int colDx)
        {
            if (emptyColumns == null)
            {
                return;
            }
            if (emptyColumns.Count == 0)
            {
                return;
            }
            if (dt == null)
            {
                return;
            }
            var picInfos = GetPicsInfo();
            foreach (var colIndex in emptyColumns)
            {
                foreach (var picInfo in picInfos)
                {
                    if (picInfo.position.HasPosition)
                    {
                        var index = colIndex - colDx;
                        // Example: a picture on sheet row 7 with rowDx 3 goes to result row 4, and
                        // result column 3 is checked as sheet column 2 against MinCol..MaxCol.
                        // These assignments change the cached picture, so each call overwrites
                        // them.
                        picInfo.position.DataTableRowIndex = picInfo.position.RowIndex - rowDx;
                        picInfo.position.DataTableColIndex = colIndex;
                        // A picture is written into an empty column only when it lies on the
                        // table's sheet, that column is in the result and, minus the index column,
                        // falls inside its anchor columns, and its row lies within the result.
                        if (picInfo.position.SheetIndex == contents.Tables.IndexOf(dt.TableName)
                           && picInfo.MinCol <= index && picInfo.MaxCol >= index && colIndex < dt.Columns.Count
                           && picInfo.PictureData != null && picInfo.PictureData.Length > 0
                           && picInfo.position.DataTableRowIndex > -1 && picInfo.position.DataTableRowIndex < dt.Rows.Count)
                        {
                            dt.Rows[picInfo.position.DataTableRowIndex][picInfo.position.DataTableColIndex] = picInfo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for the first rule whose Check accepts the table and stores it in
        /// excelRule; when no rule accepts, excelRule keeps its previous value.
        /// </summary>
        private bool CheckRule(DataTable table)
        {
            foreach (var rule in rules)
            {
                if (rule is NoAccountFlowExcelRule)
                {
                    ((NoAccountFlowExcelRule)rule).FileName = FileName;
                }
                else if (rule is NoNumberMobileFlowExcelRule)
                {
                    ((NoNumberMobileFlowExcelRule)rule).FileName = FileName;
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
        /// A rule that claims the sheet detects the header itself and records through isFlowData
        /// which table it used; otherwise the sheet's rows are searched.
        /// </summary>
        private bool GetTableHeaderIndex(TableHeaderExtractRule rule, string sheetName, ref TableHeaderIndex headerIndex)
        {
            if (CheckRule(contents.Tables[sheetName]))
            {
                return excelRule.GetTableHeaderIndex(rule, contents.Tables[sheetName], ref headerIndex, ref isFlowData);
            }
            return GetTableHeaderIndex(rule, contents.Tables[sheetName], ref headerIndex);
        }

        /// <summary>
        /// Scans up to the first 50 rows for the first row where at least MatchCount accurate
        /// patterns each match some cell, ignoring case and spaces in the cell text. headerIndex is
        /// replaced only on a match, with RowIndex set to that row.
        /// </summary>
        private bool GetTableHeaderIndex(TableHeaderExtractRule rule, DataTable table, ref TableHeaderIndex headerIndex)
        {
            List<string> accurateRules = ImportHelper.GetAccurateRules(rule.Rule);
            List<string> header;
            for (int rownum = 0; rownum < 50; rownum++)
            {
                if (rownum >= table.Rows.Count)
                {
                    return false;
                }
                var row = table.Rows[rownum];
                header = new List<string>(row.ItemArray.Select(T => T.ToString()));
                if (accurateRules.Count((R) => header.Exists(T => Regex.IsMatch(T.Replace(" ", ""), R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= rule.MatchCount)
                {
                    // The first header entry is the row number, matching the index column that
                    // GetDataTable prepends.
                    header.Insert(0, rownum.ToString());
                    headerIndex = new TableHeaderIndex()
                    {
                        Header = ImportHelper.GetTableHeaders(header),
                        RowIndex = rownum,
                        IsRule = true,
                        SheetName = table.TableName
                    };
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Excel2007及以上读取Excel
        /// </summary>
        /// <param name="sheet">Excel sheet</param>
        /// <param name="evaluator">FormulaEvaluator evaluator = new XSSFFormulaEvaluator(reader);</param>
        /// <returns></returns>
        static DataTable ExcelToDataTable(ISheet sheet, IFormulaEvaluator evaluator)
        {
            using (DataTable dt = new DataTable())
            {
                if (sheet.LastRowNum != 0)
                {

                    int cellCount = GetCellCount(sheet);

                    for (int j = 0; j < cellCount; j++)
                    {
                        dt.Columns.Add(string.Format("Columns_{0}", j), typeof(string));
                    }

                    for (int i = 0; i < sheet.FirstRowNum; i++)
                    {
                        if (cellCount == 0)
                        {
                            break;
                        }
                        var row = dt.NewRow();
                        dt.Rows.Add(row);
                    }

                    for (int i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
                    {
                        if (cellCount == 0)
                        {
                            break;
                        }
                        IRow dtRow = sheet.GetRow(i);
                        DataRow dataRow = dt.NewRow();
                        FillDataRowByRow(dtRow, evaluator, ref dataRow);
                        dt.Rows.Add(dataRow);
                    }
                }
                dt.TableName = sheet.SheetName;
                return dt;
            }


        }
        /// <summary>
        /// Returns the largest LastCellNum among existing rows (one past the last cell index), or 0
        /// when no row exists.
        /// </summary>
        static int GetCellCount(ISheet sheet)

        {

            int firstRow = sheet.FirstRowNum;

            int cellCount = 0;

            for (int i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)

            {

                IRow row = sheet.GetRow(i);

                if (row != null && row.LastCellNum > cellCount)

                    cellCount = row.LastCellNum;

            }

            return cellCount;

        }
        /// <summary>
        /// Copies one row's cells into the data row by column position. Formulas are evaluated in
        /// place, replacing the cell's formula with its value, and read as text; blanks become
        /// DBNull, and unknown types become empty strings. A null row leaves the data row
        /// untouched.
        /// </summary>
        static void FillDataRowByRow(IRow row, IFormulaEvaluator evaluator, ref DataRow dr)
        {

            if (row != null)
            {
                for (int j = 0; j < dr.Table.Columns.Count; j++)
                {
                    ICell cell = row.GetCell(j);
                    if (cell != null)
                    {
                        switch (cell.CellType)
                        {
                            case CellType.Unknown:
                                dr[j] = "";
                                break;
                            case CellType.Numeric:
                                if (DateUtil.IsCellDateFormatted(cell))
                                {
                                    dr[j] = cell.DateCellValue;
                                }
                                else
                                {
                                    dr[j] = cell.NumericCellValue;
                                }
                                break;
                            case CellType.String:
                                dr[j] = cell.StringCellValue;
                                break;
                            case CellType.Formula:
                                cell = evaluator.EvaluateInCell(cell);
                                dr[j] = cell.ToString();
                                break;
                            case CellType.Blank:
                                dr[j] = DBNull.Value;
                                break;
                            case CellType.Boolean:
                                dr[j] = cell.BooleanCellValue;
                                break;
                            default:
                                dr[j] = "";
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-row measurement used by GetPicPosition, which sets only RowIndex, CellHeight and
    /// PicHeight.
    /// </summary>
    public class PicPartTempModel
    {
        public int RowIndex { get; set; }
        public int ColIndex { get; set; }
        public double CellHeight { get; set; }
        public double CellWidth { get; set; }
        public double PicHeight { get; set; }
        public double PicWidth { get; set; }
    }


}
