/*
 * Wraps a file reader chosen by FileReaderFactory from the file name, and lists sheet names and
 * loads sheets as DataTables. Every table loaded through GetDataTable loses its first column and
 * can optionally get its column names inserted as row 0. Static helpers build header lists either
 * from a row's values or from a table's column names.
 */
using RelationshipDepict.Import;
using System.Collections.Generic;
using System.Data;
using System.Linq; 

namespace RelationshipDepict.CustomImport
{
    public class CustomImportFileReader
    {
        private IFileReader _reader;
        public string FileName { get; set; }
        /// <summary>
        /// True only when the factory returns an ExcelReader; otherwise it stays false.
        /// </summary>
        public bool HasSheet { get; set; }

        public CustomImportFileReader(string _fileName)
        {
            FileName = _fileName;

            _reader = FileReaderFactory.CreatFileReader(_fileName, false); 

            if(_reader is ExcelReader)
            {
                HasSheet = true;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when no reader was created.
        /// </summary>
        public List<string> GetSheets()
        {
            if(_reader == null)
            {
                return null;
            }
            return _reader.GetSheets().Select(t => t.SheetName).ToList();
        }

        public DataTable GetDataTable(string _sheetName, int headerIndex = 0, int rowIdx = 0, int rowCount = -1, bool appendTitleAsRow = false)
        {
            DataTable dt= _reader.GetDataTable(_sheetName, headerIndex, rowIdx, rowCount);

            // Runs before AddTitleAsFirstRow, so the dropped column's name never appears in the
            // inserted title row.
            FixRowNumberColumn(dt);

            if(appendTitleAsRow)
                AddTitleAsFirstRow(dt);

            return dt;
        }

        /// <summary>
        /// Null or whitespace cells become "列n", where n is the 1-based position. A duplicate title
        /// gets "_n" appended until it is unique: cells A, A, A give A, A_2, A_3.
        /// </summary>
        public static List<string> GetHeaderListFromDataRow(DataRow dr)
        {
            List<string> columns = new List<string>();
            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                string title = string.Format("列{0}", i + 1);
                if (dr.ItemArray[i] != null)
                {
                    title = dr.ItemArray[i].ToString();
                    if(string.IsNullOrWhiteSpace(title)) title = string.Format("列{0}", i + 1);
                }

                while(columns.Contains(title))
                {
                    title = string.Format("{0}_{1}", title, i + 1);
                }
                columns.Add(title);
            }

            return columns;
        }

        public static List<string> GetHeaderListFromColumnName(DataTable dt)
        { 
            List<string> columns = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            { 
                string title = dt.Columns[i].ColumnName;
               
                columns.Add(title);
            }

            return columns;
        }

        private static void FixRowNumberColumn(DataTable dt)
        { 
            // Removes whatever column sits at index 0, regardless of its contents; a null table or
            // one with no columns passes through unchanged.
            if (dt != null && dt.Columns.Count > 0)
            {
                dt.Columns.RemoveAt(0); 
            } 
        }

        public static void AddTitleAsFirstRow(DataTable dt)
        {
            // An empty table gets no title row.
            if (dt != null && dt.Rows.Count > 0)
            {
                List<string> columns = new List<string>();
                var t = dt; 
                if (t != null)
                {
                    DataRow dr = t.NewRow();
                    
                    foreach (DataColumn dc  in dt.Columns)
                    {
                        columns.Add(dc.ColumnName);
                        dr[dc.ColumnName] = dc.ColumnName;
                    }

                    // Inserted at index 0 so the names come before the data rows; each cell holds
                    // its own column's name.
                    t.Rows.InsertAt(dr, 0);
                }
            }
        }
    }
}
