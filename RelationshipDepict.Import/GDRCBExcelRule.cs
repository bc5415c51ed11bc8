/*
 * Parses another bank's statement export. Account details sit in the first cell as space-separated
 * "label:value" runs, and some flow header cells pack several fields separated by commas. Check
 * requires a first-cell account line and an exact header row within the first 100 rows.
 * GetAccountData runs a small state machine: a line naming the account branch opens a block, later
 * lines fill fields, and the next flow header closes the block and emits one account row.
 * GetFlowData expands each header cell through ChangeHeader and splits data cells by the same
 * per-cell column counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class GDRCBExcelRule : BaseExcelRule, IExcelRule
    {
        private static List<string> AccountRule = new List<string> { "账户名", "开户日", "销户日", "客账状态" };
        /// <summary>
        /// Labels are compared exactly, so their inner spacing and comma groupings must match the
        /// cells character for character.
        /// </summary>
        private static List<string> FlowRule = new List<string> { "序号", "    账      号    ", "子户", " 日  期  时间 , 主机日 ", " 机          构      , 流水号          ", "渠道交易", " 摘  要 ", " 发  生  额 ", "币种", "      余     额  ", "        对方帐号, 对方户名, 代理人, 对方金融机构, 备注 " };

        public bool Check(DataTable dataTable)
        {
            var flag = false;
            var needcol = false;
            for (var i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                if (!flag)
                {
                    // All four labels must appear in the first cell of one row.
                    flag = AccountRule.All(T => { return dataTable.Rows[i].ItemArray.Any(a => a.ToString() != "") && dataTable.Rows[i].ItemArray[0].ToString().Contains(T); });
                }

                if (!needcol)
                {
                    needcol = FlowRule.All(T =>
                    {
                        return dataTable.Rows[i].ItemArray.Contains(T);
                    });
                }

                if (flag && needcol)
                {
                    return true;
                }
            }

            return flag && needcol;
        }

        public override DataTable GetAccountData(DataTable dataTable)
        {
            var result = new DataTable();
            result.Columns.Add("开户机构", System.Type.GetType("System.String"));
            result.Columns.Add("客户账号", System.Type.GetType("System.String"));
            result.Columns.Add("账户名", System.Type.GetType("System.String"));
            result.Columns.Add("开户日", System.Type.GetType("System.String"));
            result.Columns.Add("销户日", System.Type.GetType("System.String"));
            result.Columns.Add("客账状态", System.Type.GetType("System.String"));
            result.Columns.Add("余额", System.Type.GetType("System.String"));
            result.Columns.Add("可用余额", System.Type.GetType("System.String"));
            result.Columns.Add("账号类型", System.Type.GetType("System.String"));
            result.Columns.Add("客户号", System.Type.GetType("System.String"));
            result.Columns.Add("证件类型", System.Type.GetType("System.String"));
            result.Columns.Add("证件号", System.Type.GetType("System.String"));
            result.Columns.Add("电话号码", System.Type.GetType("System.String"));
            // Stays false until a line holding all R1 labels opens an account block. While it is
            // false, every other row is ignored, and a flow header row sets it back to false.
            var inAccountBlock = false;
            var R1 = new List<string>() { "客账机构", "客户账号", "客账类型" };
            var R2 = new List<string>() { "账户名", "开户日", "销户日", "客账状态" };
            var R3 = new List<string>() { "余额", "可用" };
            var R4 = new List<string>() { "子户机构", "产品", "开户金额", "子户状态" };
            var R5 = new List<string>() { "客户号", "客户名" };
            var R6 = new List<string>() { "证件", "电话" };

            // Field values are not reset between blocks. A block that lacks one of the R2–R6 lines
            // emits the previous block's value for those fields.
            var departone = string.Empty;
            var clientAccount = string.Empty;
            var accountName = string.Empty;
            var inAccountDate = string.Empty;
            var inAccountCacel = string.Empty;
            var clientAccountStatus = string.Empty;
            var amout = string.Empty;
            var avabileAmout = string.Empty;
            var accountType = string.Empty;
            var clientNum = string.Empty;
            var certType = string.Empty;
            var certNum = string.Empty;
            var phone = string.Empty;

            foreach (DataRow dr in dataTable.Rows)
            {
                if (!inAccountBlock)
                {
                    if (R1.All(T =>
                    {
                        return dr.ItemArray[0].ToString().Contains(T);
                    }))
                    {
                        inAccountBlock = true;
                        // Tokens are split on spaces with empty entries removed. The line must
                        // hold at least as many tokens as the indexes read below, or the indexer
                        // throws.
                        string[] strs = dr.ItemArray[0].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        departone = strs[0].Substring(strs[0].IndexOf(':') + 1);
                        clientAccount = strs[1].Substring(strs[1].IndexOf(':') + 1);
                    }
                }
                else if (R2.All(T =>
                {
                    return dr.ItemArray[0].ToString().Contains(T);
                }))
                {
                    string[] strs = dr.ItemArray[0].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    accountName = strs[0].Substring(strs[0].IndexOf(':') + 1);
                    inAccountDate = strs[1].Substring(strs[1].IndexOf(':') + 1);
                    inAccountCacel = strs[2].Substring(strs[2].IndexOf(':') + 1);
                    clientAccountStatus = strs[3].Substring(strs[3].IndexOf(':') + 1);
                }
                else if (R3.All(T =>
                {
                    return dr.ItemArray[0].ToString().Contains(T);
                }))
                {
                    string[] strs = dr.ItemArray[0].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // The amount is the third token and the available balance the fourth.
                    amout = strs[2].Substring(strs[2].IndexOf(':') + 1);
                    // Drops leading characters in the CJK range. For example, '人民币100.00' becomes
                    // '100.00'. If every character is in that range, the value stays whole.
                    for (int k = 0; k < amout.Length; k++)
                    {
                        if (!isChinese(amout[k]))
                        {
                            amout = amout.Substring(k);
                            break;
                        }
                    }
                    avabileAmout = strs[3].Substring(strs[3].IndexOf(':') + 1);
                }
                else if (R4.All(T =>
                {
                    return dr.ItemArray[0].ToString().Contains(T);
                }))
                {
                    string[] strs = dr.ItemArray[0].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only the second token is kept from this line.
                    accountType = strs[1].Substring(strs[1].IndexOf(':') + 1);
                }
                else if (R5.All(T =>
                {
                    return dr.ItemArray[0].ToString().Contains(T);
                }))
                {
                    string[] strs = dr.ItemArray[0].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only the first token, the customer number, is kept.
                    clientNum = strs[0].Substring(strs[0].IndexOf(':') + 1);
                }
                else if (R6.All(T =>
                {
                    return dr.ItemArray[0].ToString().Contains(T);
                }))
                {
                    string[] strs = dr.ItemArray[0].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // These two tokens are taken as they stand, without cutting at a colon.
                    certType = strs[1];
                    certNum = strs[2];
                    phone = strs[3].Substring(strs[3].IndexOf(':') + 1);
                }
                else if (FlowRule.All(T =>
                {
                    return dr.ItemArray.Contains(T);
                }))
                {
                    // The flow header ends the block. The values are added in the same order as
                    // the thirteen columns declared above.
                    inAccountBlock = false;
                    List<string> li = new List<string>();
                    li.Add(departone);
                    li.Add(clientAccount);
                    li.Add(accountName);
                    li.Add(inAccountDate);
                    li.Add(inAccountCacel);
                    li.Add(clientAccountStatus);
                    li.Add(amout);
                    li.Add(avabileAmout);
                    li.Add(accountType);
                    li.Add(clientNum);
                    li.Add(certType);
                    li.Add(certNum);
                    li.Add(phone);
                    result.Rows.Add(li.ToArray());
                }

            }

            return result;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            var result = new DataTable();
            // How many columns each header cell expands to; a data cell is split into as many.
            var cellColumns = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (FlowRule.All(T =>
                {
                    return dr.ItemArray.Contains(T);
                }))
                {
                    // Only the first header row defines columns. Later header rows still match
                    // FlowRule, so they are neither read again nor added as data.
                    if (result.Columns.Count == 0)
                    {
                        foreach (var item in dr.ItemArray)
                        {
                            var headers = ChangeHeader(item.ToString());
                            cellColumns.Add(headers.Count);
                            result.Columns.AddRange(headers.Select(T => new DataColumn(T.ToString())).ToArray());
                        }
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && dr.ItemArray[0].ToString() != "#" && result.Columns.Count > 0)
                {
                    List<string> st = new List<string>();
                    for (int j = 0; j < dr.ItemArray.Length; j++)
                    {
                        // Commas past the cell's last column stay in its last value; spaces inside a value are kept.
                        st.AddRange(dr.ItemArray[j].ToString().Split(new char[] { ',' }, cellColumns[j]).Select(T => T.Trim(' ')));
                    }
                    // Rows.Add fills columns in order, so values line up with the header only when
                    // each cell yields its expected count.
                    result.Rows.Add(st.ToArray());
                }
            }
            return result;
        }

        /// <summary>
        /// The bounds are exclusive, so U+4E00 and U+9FA5 themselves count as non-Chinese.
        /// </summary>
        private bool isChinese(char ch)
        {
            //汉字
            if (ch > 0x4E00 && ch < 0x9FA5)
                return true;
            return false;
        }

        /// <summary>
        /// Trims the outer spaces, splits on commas and removes all inner spaces: " 机 构 , 流水号 "
        /// gives ["机构", "流水号"].
        /// </summary>
        private List<string> ChangeHeader(string orgheader)
        {
            // A header with no comma becomes one column, and a blank cell gives a single empty
            // name.
            List<string> li = new List<string>();
            orgheader = orgheader.Trim(' ');
            if (orgheader.Contains(','))
            {
                foreach (var item in orgheader.Split(new char[] { ',' }))
                {
                    li.Add(item.Replace(" ", string.Empty));
                }
            }
            else
            {
                orgheader = orgheader.Replace(" ", string.Empty);
                li.Add(orgheader);
            }
            return li;
        }
    }
}
