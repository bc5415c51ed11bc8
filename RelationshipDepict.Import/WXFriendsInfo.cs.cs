/*
 * Recognizes a tab-separated contact list by the 帐号, 微博 and 昵称 labels within the first 100 lines.
 * It then builds a table with a leading 序号 column plus one column per field of the line that holds
 * all three labels. Every other line, except lines containing 联系人, becomes a row whose first cell
 * is its position in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class WXFriendsInfoTextRule : BaseTextRule, ICsvRule
    {
        static string accountRule = "帐号";
        static string blogRule = "微博";
        static string nameRule = "昵称";
        public static readonly string[] Separators = new string[] { "\t", "|", "," };
        public bool Check(Dictionary<Int32, string> data)
        {
            bool isWXFriendsInfo = false;
            bool isblog = false;
            bool isname = false;
            for (Int32 i = 0; i < 100; i++)
            {
                if (i >= data.Count)
                {
                    return false;
                }

                string rowdata;
                if (data.TryGetValue(i, out rowdata))
                {
                    if (!isWXFriendsInfo)
                    {
                        isWXFriendsInfo = rowdata.Contains(accountRule);
                    }
                    if (!isblog)
                    {
                        isblog = rowdata.Contains(blogRule);
                    }
                    if (!isname)
                    {
                        isname = rowdata.Contains(nameRule);
                    }
                    if (isWXFriendsInfo && isblog && isname)
                        return true;
                }
            }
            return isWXFriendsInfo && isblog && isname;
        }
        public override DataTable GetFlowData(Dictionary<Int32, string> data)
        {
            DataTable dtFlow = new DataTable();

            List<string> header = new List<string>();

            dtFlow.Columns.Add("序号", Type.GetType("System.String"));
            // ElementAt(i) goes by enumeration position, not by key as Check's TryGetValue does.
            for (Int32 i = 0; i < data.Count; i++)
            {
                if (data.ElementAt(i).Value.Contains("联系人"))
                {
                    continue;
                }
                if (data.ElementAt(i).Value.Contains(accountRule)
                   && data.ElementAt(i).Value.Contains(blogRule)
                   && data.ElementAt(i).Value.Contains(nameRule))
                {
                    // The header line is split only on tab.
                    foreach (string item in data.ElementAt(i).Value.Split(new char[] {'\t' }))
                    {
                        dtFlow.Columns.Add(item, Type.GetType("System.String"));
                    }
                    continue;
                }
                header = data.ElementAt(i).Value.Split(new char[] {'\t' }).ToList();
                header.Insert(0, i.ToString());
                // When a row has exactly one value fewer than the columns, an empty value goes
                // before its last field, keeping that field under the last column. Example: 5
                // columns and 4 values become 5 values.
                if (header.Count < dtFlow.Columns.Count && dtFlow.Columns.Count - header.Count == 1)
                {
                    header.Insert(header.Count - 1, "");
                }
                dtFlow.Rows.Add(header.ToArray());
            }
            return dtFlow;
        }
    }
}
