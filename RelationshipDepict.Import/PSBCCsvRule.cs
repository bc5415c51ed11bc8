/*
 * Parses a text statement delivered as lines keyed by line number from 0, laid out as a box-drawn
 * table with '│' between cells. Check requires the account labels and every flow header label
 * within the first 100 lines. GetAccountData keeps the latest labelled header values and writes
 * one account row each time a flow header appears after an account number. GetFlowData turns the
 * '│' rows between each flow header and its closing '└' line into transaction rows, joins wrapped
 * summary lines into the row above, and marks each row as 借 or 贷. Both methods use GetHeaderData
 * to pull 'label:value' pairs out of space-separated text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class PSBCCsvRule : BaseTextRule, ICsvRule
    {
        /// <summary>
        /// Words looked for in a row's summary cell; any hit marks the row as 借.
        /// </summary>
        static List<string> outDirection = new List<string> { "取", "费", "税", "扣", "还", "出", "消", "汇兑", "汇款", "跨转", "快捷", "ATM", "网上", "转账" };

        static List<string> AccountRule = new List<string> { "账号", "户名" };

        /// <summary>
        /// A line counts as a flow header only when it contains every one of these after its spaces
        /// are removed.
        /// </summary>
        static List<string> FlowRule = new List<string> { "序号", "交易日期", "交易渠道", "摘要", "交易金额", "账户余额", "对方账号/卡号/汇票号", "交易机构名称", "其他" };

        
        public bool Check(Dictionary<Int32, string> data)
        {
            bool isUser = false;
            bool isFlow = false;

            for (Int32 i = 0; i < 100; i++)
            {
                string rowdata;
                // Lines are looked up by key i, so keys must start at 0 and run without gaps. A
                // missing key is skipped but still counts toward data.Count.
                if (i >= data.Count)
                    return false;

                if (data.TryGetValue(i, out rowdata))
                {
                    // 帐 is normalized to 账 and spaces are removed, so labels that are spaced out
                    // in the text still match.
                    rowdata = rowdata.Replace("帐", "账").Replace(" ", "");
                    if (isUser.Equals(false))
                    {
                        isUser = AccountRule.All(T => rowdata.Contains(T));
                    }
                    if (isFlow.Equals(false))
                    {
                        isFlow = FlowRule.All(T => rowdata.Contains(T));
                    }
                    if (isUser && isFlow)
                        return true;
                }
            }
            return isUser && isFlow;
        }

        /// <summary>
        /// Keeps running values for the last seen header fields. Each time a flow header line
        /// appears while an account number is known, it writes one row and clears the per-account
        /// fields. acct_name, acct_org and acct_org_name are not cleared, so they carry over to the
        /// next account unless they are overwritten.
        /// </summary>
        public override DataTable GetAccountData(Dictionary<Int32, string> data)
        {
            DataTable dtAccount = new DataTable();
            dtAccount.Columns.Add("序号");
            dtAccount.Columns.Add("账号", Type.GetType("System.String"));
            dtAccount.Columns.Add("账户名称", Type.GetType("System.String"));
            dtAccount.Columns.Add("开户机构号", Type.GetType("System.String"));
            dtAccount.Columns.Add("开户机构名称", Type.GetType("System.String"));
            dtAccount.Columns.Add("储种", Type.GetType("System.String"));
            dtAccount.Columns.Add("账户状态", Type.GetType("System.String"));
            dtAccount.Columns.Add("币种", Type.GetType("System.String"));
            dtAccount.Columns.Add("资金形态", Type.GetType("System.String"));

            string ACCT_NO 		            = string.Empty;
            string acct_name 		   = string.Empty;
            string acct_org 		   = string.Empty;
            string acct_org_name 		   = string.Empty;
            // Holds the 形态 value, which is written to the 资金形态 column.
            string CSTM_NO  		   = string.Empty;
            string acct_cls 		   = string.Empty;
            string identity 		   = string.Empty;
            string curr 		   = string.Empty;
            Int32 Index = 0;
            for (Int32 i = 0; i < data.Count; i++)
            {
                string rowdata;
                if (data.TryGetValue(i, out rowdata))
                {
                    // Full-width colons become ':' so that GetHeaderData and the regexes need only
                    // the ASCII form.
                    string temp = rowdata.Replace('：', ':').Replace("帐", "账");

                    if (temp.Contains("开户机构号"))
                    {
                        GetHeaderData(temp, ref acct_org, ref  acct_org_name);
                    }
                    // Lines with 序号 are excluded because the flow header contains 对方账号 and would
                    // otherwise be read as the account line.
                    if (temp.Contains("账号") && !temp.Contains("序号"))
                    {
                        GetHeaderData(temp, ref ACCT_NO, ref acct_name);
                    }
                    // Each field is taken from the first line that carries its label and is kept
                    // until the next account row is written. A line without the label yields an
                    // empty match, so the next line is tried.
                    if (string.IsNullOrEmpty(acct_cls))
                    {
                        // Groups[2] is the named group, because .NET numbers the unnamed
                        // alternation group first.
                        acct_cls = Regex.Match(temp, @"(种类:|储      种:)(?<储种>\w*)").Groups[2].Value;
                    }
                    if (string.IsNullOrEmpty(identity))
                    {
                        identity = Regex.Match(temp, @"(状  态:|状 态:|状态:)(?<状态>\w*)").Groups[2].Value;
                    }
                    if (string.IsNullOrEmpty(CSTM_NO))
                    {
                        CSTM_NO = Regex.Match(temp, @"(形态:|形 态:|形  态:)(?<形态>\w*)").Groups[2].Value;
                    }
                    if (string.IsNullOrEmpty(curr))
                    {
                        // This pattern has only the named group, so the value is in Groups[1].
                        curr = Regex.Match(temp, @"币      种:(?<币种>\w*)").Groups[1].Value;
                    }
                    // Spaces are removed only for this test, so a spaced-out header still counts.
                    if (FlowRule.All(T => temp.Replace(" ", "").Contains(T)) && !string.IsNullOrEmpty(ACCT_NO))
                    {
                        Index++;
                        var newrow = new List<object>();
                        newrow.Add(Index);
                        newrow.Add(ACCT_NO);
                        newrow.Add(acct_name);
                        newrow.Add(acct_org);
                        newrow.Add(acct_org_name);
                        newrow.Add(acct_cls);
                        newrow.Add(identity);
                        newrow.Add(curr);
                        newrow.Add(CSTM_NO);
                        dtAccount.Rows.Add(newrow.ToArray());

                        acct_cls = string.Empty;
                        identity = string.Empty;
                        CSTM_NO = string.Empty;
                        curr = string.Empty;
                        // With ACCT_NO cleared, a later flow header writes nothing until another
                        // account line has been read.
                        ACCT_NO = string.Empty;
                    }
                }
            }
            return dtAccount;
        }
        /// <summary>
        /// Walks the lines once and tracks the current account, the currency and whether it is
        /// inside a table body. The first flow header fixes the columns: the header cells plus four
        /// account fields. Each full row is held in prerow until a following line shows whether it
        /// continues; a line with a single non-empty piece is appended to the held row's cell, and
        /// the row is then added.
        /// </summary>
        public override DataTable GetFlowData(Dictionary<Int32, string> data)
        {
            DataTable dtFlow = new DataTable();
            Int32 FlowListIndex = 0;//开始索引
            Int32 EndtFlowListIndex = 0;//存储结束索引
            string ACCT_NO 		            = string.Empty;
            string acct_name 		   = string.Empty;
            string curr 		   = string.Empty;
            string direction = string.Empty;
            decimal preBalance = 0;
            List<string> prerow = new List<string>();
            for (Int32 i = 0; i < data.Count; i++)
            {
                string rowdata;
                if (data.TryGetValue(i, out rowdata))
                {
                    string temp = rowdata.Replace('：', ':').Replace("帐", "账");
                    if (temp.Contains("账号")&&!temp.Contains("序号"))
                    {
                        GetHeaderData(temp, ref ACCT_NO, ref acct_name);
                    }
                    if (temp.Replace(" ", "").Contains("币种"))
                    {
                        // The 币种 line's first 'label:value' goes to curr and its last goes to
                        // direction. direction is reassigned for each body row below.
                        GetHeaderData(temp, ref curr, ref direction);
                    }
                    if (FlowRule.All(T => temp.Replace(" ", "").Contains(T)))
                    {
                        preBalance = 0;
                        // The space-stripped header is split on '│' with empty pieces dropped, so
                        // the outer borders give no columns.
                        var dataArray = temp.Replace(" ", "").Split(new char[] { '│' }
                            , StringSplitOptions.RemoveEmptyEntries);
                        if (dtFlow.Columns.Count == 0)
                        {
                            for (int j = 0; j < dataArray.Length; j++)
                            {
                                dtFlow.Columns.Add(dataArray[j], Type.GetType("System.String"));
                            }
                            dtFlow.Columns.Add("账号", Type.GetType("System.String"));
                            dtFlow.Columns.Add("账户名称", Type.GetType("System.String"));
                            dtFlow.Columns.Add("币种", Type.GetType("System.String"));
                            dtFlow.Columns.Add("出入账标识", Type.GetType("System.String"));
                        }
                        // Body rows start two lines after the header, so the line right after the
                        // header is never read as data.
                        FlowListIndex = i + 2;
                    }
                    // A '└' line at or after the body start closes the table; 0 stops row parsing
                    // until the next header.
                    if (temp.Contains("└") && i >= FlowListIndex)
                    {
                        FlowListIndex = 0;
                    }
                    if (FlowListIndex > 0 && i >= FlowListIndex && EndtFlowListIndex == 0)
                    {
                        // Example: 9 header cells plus 4 account fields give 13 columns, and a
                        // full body row also ends up with 13 values. A held row with 14 values
                        // loses its value at index 7 before it is added.
                        if(prerow.Count == 14&& dtFlow.Columns.Count == 13)
                        {
                            prerow.RemoveAt(7);
                        }
                        List<string> row = new List<string>();
                        // Empty pieces are kept so positions line up with the header: '│a│b│'
                        // splits into '', 'a', 'b', ''. Indexes on row therefore run one ahead of
                        // the header and of prerow.
                        row = temp.Replace(" ", "").Split(new char[] { '│' }
                           , StringSplitOptions.None).ToList();

                        // Column 5 of the row above is its balance; it must parse as a decimal
                        // or this throws. That row is still held back unless a continuation
                        // line has stored it.
                        if (prerow.Count > 0)
                        {
                            preBalance = decimal.Parse(prerow[5]);
                        }
                        else if (dtFlow.Rows.Count>0)
                        {
                            preBalance = decimal.Parse(dtFlow.Rows[dtFlow.Rows.Count-1][5].ToString());
                        }
                        // The default is 贷. It becomes 借 when the summary (raw piece 4) contains
                        // an outDirection word, or when the previous balance minus the amount
                        // (piece 5) equals the new balance (piece 6). For example, 500 − 200 = 300
                        // gives 借.
                        direction = "贷";

                        if (outDirection.Any(T => row[4].Contains(T)))
                        {
                            direction = "借";
                        }
                        else if(!string.IsNullOrEmpty(row[5].ToString()))
                        {
                            if(preBalance - decimal.Parse(row[5].ToString()) == decimal.Parse(row[6].ToString()))
                            {
                                direction = "借";
                            }
                        }

                        if (row.Count(T => T != string.Empty) > 0)
                        {

                            // A line with exactly one non-empty piece is wrapped text that
                            // continues the held row.
                            if (row.Count(s => s!= string.Empty) == 1)
                            {
                                //多行摘要
                                if (row.Count==12&&dtFlow.Columns.Count == 13)
                                {
                                    // Removing piece 7 shifts the later pieces left before the
                                    // text position is found.
                                    row.RemoveAt(7);
                                }
                                if (prerow.Count>0)
                                {
                                    // index counts the raw leading empty piece, and the held row
                                    // has lost that piece, so index−1 is the same column. Text in
                                    // raw piece 4 is appended to prerow[3], the summary.
                                    Int32 index = row.IndexOf(row.First(T => !string.IsNullOrEmpty(T)));
                                    prerow[index-1] += row[index];
                                    // The joined row is added at once and prerow is cleared, so a
                                    // further continuation line finds nothing held and is dropped.
                                    dtFlow.Rows.Add(prerow.ToArray());
                                    prerow.Clear();
                                }
                               
                            }
                            else
                            {
                                // A new full row first flushes the held row, then takes its place.
                                if(prerow.Count >0)
                                {
                                    dtFlow.Rows.Add(prerow.ToArray());
                                }
                                // Dropping the first and last pieces removes the empty text
                                // outside the outer borders, leaving one value per header cell
                                // before the four account fields are appended.
                                row.RemoveAt(row.Count - 1);
                                row.RemoveAt(0);
                                row.Add(ACCT_NO);
                                row.Add(acct_name);
                                row.Add(curr);
                                row.Add(direction);
                                prerow.Clear();
                                prerow.AddRange(row);
                            }
                        
                        }
                    }
                }
            }
            // No later line flushes the last held row, so it is added here.
            if (prerow.Count > 0)
            {
                dtFlow.Rows.Add(prerow.ToArray());
            }
            return dtFlow;
        }
        /// <summary>
        /// Splits on spaces and takes the first and last pieces that contain ':', keeping the text
        /// after each piece's first ':'. Example: '账号:123 户名:ABC' sets s1 to 123 and s2 to ABC.
        /// With a single such piece both get the same value; with none, both refs stay unchanged; a
        /// space after the colon leaves that value empty.
        /// </summary>
        private void GetHeaderData(string rowdata, ref string s1, ref string s2)
        {
            var arraydata = rowdata.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (!arraydata.Any(T => T.Contains(":")))
            {
                return;
            }
            string data1 = arraydata.First(s => s.Contains(':'));
            string data2 = arraydata.Last(s => s.Contains(':'));
            s1 = data1.Substring(data1.IndexOf(':') + 1);
            s2 = data2.Substring(data2.IndexOf(':') + 1);
        }
    }

}
