/*
 * Recognizes and reads an account-information sheet laid out as label/value rows rather than a
 * transaction table. Check requires a title cell and two rows of exact labels within the first 100
 * rows. GetAccountData turns the label rows into a single 14-column row and relies on the labels
 * appearing in column order. GetTableHeaderIndex passes those column names to the base header
 * matcher and always marks the sheet as not being transaction data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class FJNHExcelRule : BaseExcelRule, IExcelRule
    {
        private static string TitleRule = "账户信息";
        /// <summary>
        /// Each list must appear as whole cells on one row, but the two lists may be on different
        /// rows.
        /// </summary>
        private static List<string> FirstMatch = new List<string>() { "账号", "账户状态", "到期日期" };
        private static List<string> SecondMatch = new List<string>() { "货币代码", "钞汇标志", "合约性质码" };
        /// <summary>
        /// 匹配是否是此行所模板格式数据
        /// </summary>
        public bool Check(System.Data.DataTable dataTable)
        {
            bool titleMatch = false;
            bool firstMatch = false;
            bool secondMatch = false;
            // Flags stay set once true. If the rows run out before all three match, the method
            // returns false.
            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                    return false;
                if (!titleMatch)
                {
                    titleMatch = dataTable.Rows[i].ItemArray.Any(T => T.ToString().Contains(TitleRule));
                }
                if (!firstMatch)
                {
                    firstMatch = FirstMatch.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (!secondMatch)
                {
                    secondMatch = SecondMatch.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (titleMatch & firstMatch & secondMatch)
                {
                    return true;
                }
            }
            return titleMatch & firstMatch & secondMatch;
        }


        /// <summary>
        /// 获取账户数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override System.Data.DataTable GetAccountData(System.Data.DataTable dataTable)
        {
            System.Data.DataTable accountTable = new System.Data.DataTable();
            accountTable.Columns.Add("账号", System.Type.GetType("System.String"));
            accountTable.Columns.Add("账户状态", System.Type.GetType("System.String"));
            accountTable.Columns.Add("账户名称", System.Type.GetType("System.String"));
            accountTable.Columns.Add("产品信息", System.Type.GetType("System.String"));
            accountTable.Columns.Add("账户金额", System.Type.GetType("System.String"));
            accountTable.Columns.Add("可用金额", System.Type.GetType("System.String"));
            accountTable.Columns.Add("开户日期", System.Type.GetType("System.String"));
            accountTable.Columns.Add("开户行", System.Type.GetType("System.String"));
            accountTable.Columns.Add("客户号", System.Type.GetType("System.String"));
            accountTable.Columns.Add("证件类型", System.Type.GetType("System.String"));
            accountTable.Columns.Add("证件号码", System.Type.GetType("System.String"));
            accountTable.Columns.Add("联系电话", System.Type.GetType("System.String"));
            accountTable.Columns.Add("卡号", System.Type.GetType("System.String"));
            accountTable.Columns.Add("销户日期", System.Type.GetType("System.String"));
            List<string> accounts = new List<string>();
            // Values are appended in the order the rows appear, not placed by name, so the sheet
            // must list the labels in the column order above. A label that repeats appends again
            // and shifts every later value one column along.
            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                var key = dr.ItemArray[0].ToString();
                switch (key)
                {
                    // An 账号 row supplies two values, cells 1 and 3, which fill the 账号 and 账户状态
                    // columns.
                    case "账号":
                        accounts.Add(dr.ItemArray[1].ToString());
                        accounts.Add(dr.ItemArray[3].ToString());
                        break;
                    case "账户名称":
                        accounts.Add(dr.ItemArray[1].ToString());
                        break;

                    case "产品信息":
                        accounts.Add(dr.ItemArray[1].ToString());
                        break;
                    // Cells 1 and 5 fill 账户金额 and 可用金额.
                    case "账户金额":
                        accounts.Add(dr.ItemArray[1].ToString());
                        accounts.Add(dr.ItemArray[5].ToString());
                        break;
                    // Cells 1 and 3 fill 开户日期 and 开户行.
                    case "开户日期":
                        accounts.Add(dr.ItemArray[1].ToString());
                        accounts.Add(dr.ItemArray[3].ToString());
                        break;
                    case "客户号":
                        accounts.Add(dr.ItemArray[1].ToString());
                        break;
                    case "客户名称":
                        // The name from the 账户名称 row, stored at index 2, takes priority; the
                        // customer name fills that slot only when it is empty. The continue inside
                        // the switch moves on to the next row.
                        if (!string.IsNullOrEmpty(accounts[2]))//用账号姓名 而不是客户姓名
                        {
                            continue;
                        }
                        accounts[2] = dr.ItemArray[1].ToString();
                        break;
                    // Cells 1 and 3 fill 证件类型 and 证件号码.
                    case "证件类型":
                        accounts.Add(dr.ItemArray[1].ToString());
                        accounts.Add(dr.ItemArray[3].ToString());
                        break;
                    // This fills 联系电话, and a 卡号 row then fills the 13th column.
                    case "移动电话_1":
                        accounts.Add(dr.ItemArray[1].ToString());
                        break;
                    case "卡号":
                        accounts.Add(dr.ItemArray[1].ToString());
                        break;
                }
            }
            // With each label appearing once and in order, the list holds 13 values, so Rows.Add
            // leaves the last column, 销户日期, at its default. Passing more values than the 14
            // columns makes Rows.Add throw.
            accountTable.Rows.Add(accounts.ToArray());

            return accountTable;
        }

        public override bool GetTableHeaderIndex(TableHeaderExtractRule rule, System.Data.DataTable dataTable, ref TableHeaderIndex headerIndex, ref bool isFlowData)
        {
            var accountData = GetAccountData(dataTable);
            List<string> Headers = new List<string>();
            foreach (var item in accountData.Columns)
            {
                Headers.Add(item.ToString());
            }
            // This is always false, because this layout carries account details rather than
            // transactions.
            isFlowData = false;
            return GetTableHeaderIndex(rule, dataTable.TableName, Headers, ref headerIndex);
        }
    }
}
