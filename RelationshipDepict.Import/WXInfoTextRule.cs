/*
 * Recognizes a profile text by the 微信号, 手机号 and 昵称 labels within the first 100 lines, then builds
 * a one-row table from its 'key:value' lines. A 序号 column holding 1 comes first, and each key adds
 * a column named by the text before the first colon.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class WXInfoTextRule : BaseTextRule, ICsvRule
    {
        static string accountRule = "微信号";
        static string phoneRule = "手机号";
        static string nameRule = "昵称";
        public static readonly string[] Separators = new string[] { "\t", "|", "," };
        public bool Check(Dictionary<Int32, string> data)
        {
            bool isUser = false;
            bool isWXInfo = false;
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
                    if (!isUser)
                    {
                        isUser = rowdata.Contains(accountRule);
                    }
                    if (!isWXInfo)
                    {
                        isWXInfo = rowdata.Contains(phoneRule);
                    }
                    if (!isname)
                    {
                        isname = rowdata.Contains(nameRule);
                    }
                    if (isUser && isWXInfo && isname)
                        return true;
                }
            }
            return isUser && isWXInfo && isname;
        }
        public override DataTable GetFlowData(Dictionary<Int32, string> data)
        {
            DataTable dtFlow = new DataTable();

            List<string> header = new List<string>();

            dtFlow.Columns.Add("序号", Type.GetType("System.String"));
            header.Add("1");
            foreach (var item in data)
            {
                // Tabs are removed and full-width colons become ASCII, so 'key：\tvalue' becomes
                // 'key:value'.
                string rowdata = item.Value.Replace("\t","").Replace("：",":");
                // Lines without a colon carry no key and are skipped.
                if (rowdata.IndexOf(":") < 0)
                    continue;
                string colname = rowdata.Substring(0, rowdata.IndexOf(":"));
                // Only the first colon splits the line, so a value may contain further colons.
                string colValue = rowdata.Substring(rowdata.IndexOf(":")+1);
                // Keys must be unique; a repeated key makes this Add throw DuplicateNameException.
                dtFlow.Columns.Add(colname, Type.GetType("System.String"));

                header.Add(colValue);
            }

            // Columns and values grow together, so the single row holds one value per column.
            dtFlow.Rows.Add(header.ToArray());
            return dtFlow;
        }
    }
}
