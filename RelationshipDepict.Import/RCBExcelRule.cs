/*
 * Recognises a sheet that opens with a single-cell title row and a blank row and holds an account
 * or a transaction header, and copies its rows into tables. Check scans up to 100 rows and records
 * where each header row was found. GetAccountData and GetFlowData share one pattern: the first row
 * holding every label of their list fixes the columns, and each later non-blank row is copied from
 * the cells under those labels.
 */
using ExcelDataReader;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class RCBExcelRule : BaseExcelRule, IExcelRule
    {
        private static List<string> AccountRule = new List<string>() { "户名", "帐号", "卡号", "币种", "开户日期", "销户日期", "证件号码", "证件地址", "通讯地址", "基本信息电话", "联系电话" };
        private static List<string> FlowRule = new List<string>() { "交易日期", "帐号", "户名", "对方交易账号", "对方户名", "对方银行名称", "借贷标志", "交易金额", "交易后余额", "交易机构", "交易柜员", "摘要"};

        /// <summary>
        /// Set by Check to the index of the first scanned row matching the flow or account header;
        /// stays 0 if none matches.
        /// </summary>
        private int flowRowStart;
        private int accountRowStart;

        public bool Check(DataTable dataTable)
        {

            bool isMarched1 = false; //首行检索
            bool isMarched2 = false; //第二行空行
            bool isMarched4 = false; //标题匹配
            bool isMarched5 = false; //账户匹配

            for (var i = 0; i < 100; ++i)//扫描前100行检索
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if (!isMarched1)
                {

                    object[] items;
                    // Any row with text can be the title row: its first cell must have text and
                    // every later cell be blank, which the copy from index 1 tests.
                    if (dataTable.Rows[i].ItemArray.Any(a => a.ToString() != ""))
                    {
                        items = new object[dataTable.Rows[i].ItemArray.Length - 1];
                        System.Array.Copy(dataTable.Rows[i].ItemArray, 1, items, 0, items.Length);
                        isMarched1 = !string.IsNullOrEmpty(dataTable.Rows[i].ItemArray[0].ToString()) && items.All(T => T.ToString() == "");
                    }
                }

                if (isMarched1 && !isMarched2 && !isMarched4)
                {
                    // The blank row must come after the title row and before the flow header is
                    // found; the title row itself cannot pass since its first cell has text.
                    isMarched2 = dataTable.Rows[i].ItemArray.All(T => T.ToString() == "");
                }

                if (!isMarched4)
                {
                    isMarched4 = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                    if (isMarched4)
                    {
                        flowRowStart = i;
                    }
                }

                if (!isMarched5)
                {
                    isMarched5 = AccountRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                    if (isMarched5)
                    {
                        accountRowStart = i;
                    }
                }

                // Either header is enough once the title and blank rows are seen.
                if ((isMarched1 && isMarched2 && ((isMarched4 | isMarched5))))
                {
                    return true;
                }
            }
            return (isMarched1 && isMarched2 && ((isMarched4 | isMarched5)));
        }

        public override DataTable GetAccountData(DataTable dataTable)
        {
            DataTable dt = new DataTable();

            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (AccountRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Later copies of the header row are skipped, and rows before the first header
                    // are ignored since dt has no columns yet.
                    if (dt.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        dt.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && dt.Columns.Count > 0)
                {
                    // Rows take the cells under the named header cells.
                    dt.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                }
            }
            // Without a header row the table has no columns and no rows.
            return dt;
        }
        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable dt = new DataTable();

            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (dt.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        dt.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && dt.Columns.Count > 0)
                {
                    // E.g. header cells at positions 0, 2 and 3 give headerIndexes 0, 2, 3, so a
                    // data row's cells 0, 2 and 3 fill the three columns and cell 1 is dropped.
                    dt.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                }
            }
            return dt;
        }
    }
}
