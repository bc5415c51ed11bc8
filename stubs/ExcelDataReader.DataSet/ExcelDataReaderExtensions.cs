// Stands in for ExcelDataReader.DataSet (ExcelDataReaderExtensions.AsDataSet): reads every sheet of an
// IExcelDataReader into a DataSet, one DataTable per sheet named after it, one row per sheet row, and
// columns named Column0, Column1, ... (the header row stays a data row, as with the default configuration).
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader self)
        {
            var result = new DataSet();
            do
            {
                var table = new DataTable(self.Name);
                while (self.Read())
                {
                    while (table.Columns.Count < self.FieldCount)
                    {
                        table.Columns.Add("Column" + table.Columns.Count, typeof(object));
                    }
                    var values = new object[table.Columns.Count];
                    for (int i = 0; i < self.FieldCount; i++)
                    {
                        values[i] = self.GetValue(i) ?? System.DBNull.Value;
                    }
                    table.Rows.Add(values);
                }
                result.Tables.Add(table);
            }
            while (self.NextResult());
            return result;
        }
    }
}
