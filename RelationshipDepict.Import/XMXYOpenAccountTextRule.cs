/*
 * Reads a text export of account-opening records, given as numbered lines where each field is a
 * label followed by its value on a line of its own. Check looks for all four labels in the first
 * 100 lines. GetFlowData groups each account line with the name, card and bank lines after it into
 * one row.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class XMXYOpenAccountTextRule : BaseTextRule, ICsvRule
    {
        private static string AccountRule = "帐户代号";

        private static string NameRule = "客户姓名";

        private static string CardRule = "证件号码";

        private static string BankRule = "开户机构";

        /// <summary>
        /// Lines are split on single spaces with empty parts removed, so runs of spaces between
        /// label and value do no harm.
        /// </summary>
        public static readonly string[] Separators = { " " };

        /// <summary>
        /// The labels may sit on different lines, but the bank label counts only on a line that
        /// also holds a fixed marker text. Keys missing between 0 and 99 are skipped. A dictionary
        /// with fewer entries than the scan index returns false before all labels have been seen.
        /// </summary>
        public bool Check(Dictionary<int, string> data)
        {
            bool flag = false;
            bool flag2 = false;
            bool flag3 = false;
            bool flag4 = false;
            for (int i = 0; i < 100; i++)
            {
                if (i >= data.Count)
                {
                    return false;
                }

                if (!data.TryGetValue(i, out var value))
                {
                    continue;
                }

                if (!flag)
                {
                    flag = value.Contains(AccountRule);
                }

                if (!flag2)
                {
                    flag2 = value.Contains(NameRule);
                }

                if (!flag3)
                {
                    flag3 = value.Contains(CardRule);
                }

                if (!flag4)
                {
                    flag4 = (value.Contains(BankRule) && value.Contains("兴业"));
                }

                if (flag && flag2 && flag3 && flag4)
                {
                    return true;
                }
            }

            return flag && flag2 && flag3 && flag4;
        }

        /// <summary>
        /// Lines are taken in the dictionary's enumeration order. An account line flushes the
        /// record built so far and starts a new one with the line key and the account value; name,
        /// card and bank lines append their values.
        /// </summary>
        public override DataTable GetFlowData(Dictionary<int, string> data)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("序号");
            dataTable.Columns.Add("账号");
            dataTable.Columns.Add("账户名称");
            dataTable.Columns.Add("开户银行");
            dataTable.Columns.Add("证件号码");
            List<string> list = new List<string>();
            foreach (KeyValuePair<int, string> datum in data)
            {
                if (datum.Value.StartsWith(AccountRule))
                {
                    if (list.Count == dataTable.Columns.Count)
                    {
                        DataRowCollection rows = dataTable.Rows;
                        object[] values = list.ToArray();
                        rows.Add(values);
                    }

                    list = new List<string>
                    {
                        datum.Key.ToString()
                    };
                    // The value is the second space-separated token; a line holding just the
                    // label with no value gives an empty value.
                    List<string> list2 = datum.Value.Split(Separators, System.StringSplitOptions.RemoveEmptyEntries).ToList();
                    list.Add(list2.Count > 1 ? list2[1] : string.Empty);
                    continue;
                }

                // Values fill the remaining columns in the order their lines arrive, not by label.
                // The name, bank and card lines must therefore come in that order to land under
                // the matching columns.
                if (datum.Value.StartsWith(NameRule) || datum.Value.StartsWith(CardRule) || datum.Value.StartsWith(BankRule))
                {
                    List<string> list3 = datum.Value.Split(Separators, System.StringSplitOptions.RemoveEmptyEntries).ToList();
                    list.Add(list3.Count > 1 ? list3[1] : string.Empty);
                }
            }

            // The last record has no account line after it, so it is flushed here.
            if (list.Count == dataTable.Columns.Count)
            {
                dataTable.Rows.Add(list.ToArray());
            }

            return dataTable;
        }
    }
}
