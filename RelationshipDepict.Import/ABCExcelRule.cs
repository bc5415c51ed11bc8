/*
 * Recognises a bank export sheet that holds three header layouts (user, account and transaction)
 * and splits it into separate user, account and transaction tables. Check looks for all three
 * headers in the first 100 rows. Each Get method walks the rows once, uses the first row holding
 * its full label set as column names, and collects the rows below it until a blank row or another
 * section starts. GetAccountData calls GetUserTable and appends the user columns to the account
 * table. The base class calls GetAccountData and GetFlowData when it matches headers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class ABCExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// A row counts as the user header only when every label here is an exact cell value in it.
        /// The account and transaction lists below work the same way.
        /// </summary>
        private static List<string> UserRule = new List<string>
        {
            "户名",
            "证件类型",
            "证件号码",
            "客户编号"
        };

        private static List<string> AccountRule = new List<string>
        {
            "客户账号",
            "产品类型",
            "产品状态",
            "账户余额",
            "币种",
            "开户日期",
            "开户行名称"
        };

        /// <summary>
        /// 账户余额 is in both AccountRule and FlowRule, so one shared label never makes a row match; a
        /// row must hold every label of a list.
        /// </summary>
        private static List<string> FlowRule = new List<string>
        {
            "交易日期",
            "交易金额",
            "账户余额",
            "对方账号/摘要",
            "对方户名",
            "交易行名"
        };

        /// <summary>
        /// Returns true once the first 100 rows have shown a user header, an account header and a
        /// transaction header, in any order and possibly on different rows. Each flag stays set
        /// once found, so later rows only have to supply the missing headers.
        /// </summary>
        public bool Check(DataTable dataTable)
        {
            bool flag = false;
            bool flag2 = false;
            bool flag3 = false;
            for (int i = 0; i < 100; i++)
            {
                // Running out of rows before all three headers have been seen gives false.
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                if (!flag)
                {
                    flag = UserRule.All((string T) => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (!flag2)
                {
                    flag2 = AccountRule.All((string T) => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (!flag3)
                {
                    flag3 = FlowRule.All((string T) => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (flag && flag2 && flag3)
                {
                    return true;
                }
            }

            // Reached only after 100 rows were scanned without all three flags set, so this is
            // always false.
            return flag && flag2 && flag3;
        }

        /// <summary>
        /// Builds the user table from the row holding every UserRule label. Rows before it are
        /// skipped, and following rows are added until the first fully empty row. A cell counts as
        /// empty when its ToString gives "", so DBNull cells are empty too.
        /// </summary>
        public override DataTable GetUserTable(DataTable dataTable)
        {
            DataTable dataTable2 = new DataTable();
            new List<string>();
            List<int> headerIndexes = new List<int>();
            foreach (DataRow row in dataTable.Rows)
            {
                if (UserRule.All((string T) => row.ItemArray.Contains(T)))
                {
                    // Empty header cells are dropped; data rows take the cells under the named
                    // header cells.
                    headerIndexes = Enumerable.Range(0, row.ItemArray.Length).Where(hc => row[hc].ToString() != "").ToList();
                    dataTable2.Columns.AddRange((from T in row.ItemArray
                                                 where T.ToString() != ""
                                                 select new DataColumn(T.ToString())).ToArray());
                }
                else
                {
                    // Rows above the header are ignored because no columns exist yet.
                    if (dataTable2.Columns.Count == 0)
                    {
                        continue;
                    }

                    // The first blank row after the header ends the user section, so rows of later
                    // sections are never read.
                    if (row.ItemArray.All((object T) => T.ToString() == ""))
                    {
                        break;
                    }

                    // Example: header cells ["户名", "", "证件类型", ...] give indexes [0, 2, ...], so a
                    // data row ["A", "x", "B", ...] is stored as ["A", "B", ...].
                    dataTable2.Rows.Add(headerIndexes.Select(hc => row[hc]).ToArray());
                }
            }

            return dataTable2;
        }

        /// <summary>
        /// Builds the account table from the rows below the first account header and skips any
        /// transaction block after it. A row holding every FlowRule label sets flag, and rows are
        /// then ignored until a fully empty row clears it. Later account header rows are skipped,
        /// so their columns are never added twice.
        /// </summary>
        public override DataTable GetAccountData(DataTable dataTable)
        {
            DataTable dataTable2 = new DataTable();
            new List<string>();
            bool flag = false;
            List<int> headerIndexes = new List<int>();
            foreach (DataRow row in dataTable.Rows)
            {
                if (AccountRule.All((string T) => row.ItemArray.Contains(T)))
                {
                    if (dataTable2.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, row.ItemArray.Length).Where(hc => row[hc].ToString() != "").ToList();
                        dataTable2.Columns.AddRange((from T in row.ItemArray
                                                     where T.ToString() != ""
                                                     select new DataColumn(T.ToString())).ToArray());
                    }

                    continue;
                }

                // Non-empty rows seen before any account header fall through both branches and are
                // dropped.
                if (row.ItemArray.Any((object T) => T.ToString() != "") && dataTable2.Columns.Count > 0)
                {
                    if (FlowRule.All((string T) => row.ItemArray.Contains(T)))
                    {
                        flag = true;
                    }
                    else if (!flag)
                    {
                        dataTable2.Rows.Add(headerIndexes.Select(hc => row[hc]).ToArray());
                    }
                }
                else if (row.ItemArray.All((object T) => T.ToString() == ""))
                {
                    // A blank row closes the transaction block, so account rows after it are
                    // collected again.
                    flag = false;
                }
            }

            // The user table is rebuilt from the same sheet. Each of its columns is appended with
            // the first user row's cell as DefaultValue, so the account rows carry the user
            // values.
            DataTable userTable = GetUserTable(dataTable);
            for (int i = 0; i < userTable.Columns.Count; i++)
            {
                dataTable2.Columns.Add(new DataColumn(userTable.Columns[i].ToString())
                {
                    DefaultValue = userTable.Rows[0][i]
                });
            }

            return dataTable2;
        }

        /// <summary>
        /// Collects transactions from every transaction block and tags each row with an account
        /// value. flag records that an account header was seen; while it is set and no transaction
        /// header has been read, the first cell of each non-empty row is kept in text. A fully
        /// empty row closes the block: a 账号 column defaulting to text is added, the block is merged
        /// into the result and a new block begins.
        /// </summary>
        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable dataTable2 = new DataTable();
            DataTable dataTable3 = new DataTable();
            new List<string>();
            bool flag = false;
            string text = string.Empty;
            List<int> headerIndexes = new List<int>();
            foreach (DataRow row in dataTable.Rows)
            {
                if (AccountRule.All((string T) => row.ItemArray.Contains(T)))
                {
                    flag = true;
                    continue;
                }

                if (FlowRule.All((string T) => row.ItemArray.Contains(T)))
                {
                    if (dataTable3.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, row.ItemArray.Length).Where(hc => row[hc].ToString() != "").ToList();
                        dataTable3.Columns.AddRange((from T in row.ItemArray
                                                     where T.ToString() != ""
                                                     select new DataColumn(T.ToString())).ToArray());
                    }

                    continue;
                }

                if (row.ItemArray.Any((object T) => T.ToString() != ""))
                {
                    // When several rows follow the account header, text ends up as the first cell
                    // of the last one before the transaction header.
                    if (dataTable3.Columns.Count == 0 & flag)
                    {
                        text = row[0].ToString();
                    }
                    else if (dataTable3.Columns.Count > 0)
                    {
                        dataTable3.Rows.Add(headerIndexes.Select(hc => row[hc]).ToArray());
                    }
                }
                else
                {
                    // No cell is non-empty in this branch, so only a block without columns is
                    // skipped, which ignores blank rows that appear before any header.
                    if (!row.ItemArray.All((object T) => T.ToString() == "") || dataTable3.Columns.Count <= 0)
                    {
                        continue;
                    }

                    dataTable3.Columns.Add(new DataColumn("账号")
                    {
                        DefaultValue = text
                    });
                    // Merge adds any columns of the block that the result lacks, so blocks with
                    // different header cells still combine by column name.
                    dataTable2.Merge(dataTable3);
                    dataTable3 = new DataTable();
                    // Clearing flag means the next block's account value is read only after
                    // another account header row.
                    flag = false;
                }
            }

            // The last block has no blank row after it, so it is closed here the same way; text
            // keeps its last value if no new account section appeared.
            dataTable3.Columns.Add(new DataColumn("账号")
            {
                DefaultValue = text
            });
            dataTable2.Merge(dataTable3);
            return dataTable2;
        }
    }
}
