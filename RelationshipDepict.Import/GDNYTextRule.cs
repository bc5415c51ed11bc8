/*
 * Parses a tab-separated, quote-wrapped statement whose header row names all twelve query and
 * counterparty fields, returning the rows under the last such header with a leading line-number
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
namespace RelationshipDepict.Import
{
    public class GDNYTextRule : BaseTextRule ,ICsvRule
    {
     
        public static readonly string[] Separators = new string[] { "\t" };
        static List<string> FlowRule = new List<string>()
        {
        "查询卡号"   ,
        "查询账号"   ,
        "开户行"   ,
        "交易时间"   ,
        "交易金额"   ,
        "交易余额"   ,
        "收付标志"   ,
        "交易对手账卡号"   ,
        "对手户名"   ,
        "对手身份证号"   ,
        "对手开户银行"   ,
        "摘要说明"   ,

        };
        /// <summary>
        /// Only the header is required: all twelve terms must occur in one space-stripped line
        /// among the first 100 keys.
        /// </summary>
        public bool Check(Dictionary<int, string> data)
        {
            var accountBool = false;
            for (int i = 0; i < 100; i++)
            {
                if (i >= data.Count)
                {
                    return false;
                }

                string rowdata;
                if (data.TryGetValue(i, out rowdata))
                {
                    if (!accountBool)
                    {
                        accountBool = FlowRule.All(T => rowdata.Replace(" ", "").Contains(T));

                    }
                    if (accountBool)
                    {
                        return true;
                    }
                }

            }
            return accountBool ;

        }

        public override DataTable GetFlowData(Dictionary<int, string> data)
        {

            List<string> header;
            DataTable child = new DataTable();
            foreach (var key in data)
            {


                // Quotes are stripped before splitting, so quoted fields come out as plain text.
                header = key.Value.Replace("\"", "").Split(Separators, StringSplitOptions.None).ToList();

                if (FlowRule.All(T => header.Select(K => K.Trim()).Contains(T)))
                {
                    // Each header row replaces the table, so rows under an earlier header are
                    // dropped.
                    child = new DataTable();
                    if (child.Columns.Count == 0)
                    {
                        // Blank header cells are kept here; added with an empty name they get
                        // default names starting with "Column", which the loop after the rows
                        // removes.
                        var addRow = header.Select(T =>
                        {
                            return new DataColumn(T.ToString().Replace(" ", "")); 

                        }).ToArray();
                        child.Columns.Add(new DataColumn("序号"));
                        child.Columns.AddRange(addRow);
                    }
                       
                }
                else if (header.Any(T => T.ToString().Replace("\"", "") != ""))
                {
                    if (child.Columns.Count > 0)
                    {
                        // The line key goes into "序号" and the last cell of the line is dropped.
                        header.Insert(0,(key.Key.ToString()));
                        header.RemoveAt(header.Count - 1);
                        child.Rows.Add(header.ToArray());
                    }
                }
            }
            // Stepping j back after a removal stops the column that shifts into index j from being
            // skipped.
            for (int j = 0; j < child.Columns.Count; j++)
            {
                if (child.Columns[j].ColumnName.Contains("Column"))
                {
                    child.Columns.RemoveAt(j);
                    j--;
                }
            }

            return child;
        }
    }
}
