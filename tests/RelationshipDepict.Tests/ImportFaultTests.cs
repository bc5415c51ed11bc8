using System;
using System.Data;
using System.IO;
using System.Linq;
using RelationshipDepict.Import;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// 011's rules and helpers fed straight with a table or a file, without the readers.
    /// </summary>
    public class ImportFaultTests
    {
        /// <summary>GDRCB statement: the account row puts the certificate type and number each in its own column.</summary>
        [Fact]
        public void GdrcbAccountRowKeepsCertificateTypeAndNumberInTheirColumns()
        {
            var flowHeader = new[] { "序号", "    账      号    ", "子户", " 日  期  时间 , 主机日 ", " 机          构      , 流水号          ", "渠道交易", " 摘  要 ", " 发  生  额 ", "币种", "      余     额  ", "        对方帐号, 对方户名, 代理人, 对方金融机构, 备注 " };
            var sheet = new DataTable();
            foreach (var _ in flowHeader)
            {
                sheet.Columns.Add();
            }
            string[] Row(string first) => new[] { first }.Concat(Enumerable.Repeat("", flowHeader.Length - 1)).ToArray();
            sheet.Rows.Add(Row("客账机构:0101 客户账号:6200001 客账类型:活期"));
            sheet.Rows.Add(Row("账户名:张三 开户日:20200101 销户日:无 客账状态:正常"));
            sheet.Rows.Add(Row("证件: 身份证 110101199001011234 电话:13800000000"));
            sheet.Rows.Add(flowHeader);

            var account = new GDRCBExcelRule().GetAccountData(sheet);

            var row = Assert.Single(account.Rows.Cast<DataRow>());
            Assert.Equal("6200001", row["客户账号"]);
            Assert.Equal("身份证", row["证件类型"]);
            Assert.Equal("110101199001011234", row["证件号"]);
            Assert.Equal("13800000000", row["电话号码"]);
        }

        /// <summary>An html statement: each transaction line gets the account's value from the summary table, found by the account.</summary>
        [Fact]
        public void HtmlFlowLinesCarryTheValueListedForTheirAccount()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(path, "<html><body><table><tbody>"
                + "<td>序号</td><td>账号</td><td>币种</td><td>证件号码</td><td>状态</td>"
                + "<td>6200001</td><td>cny</td><td>110101199001011234</td><td>正常</td>"
                + "</tbody></table>"
                + "<!--txtdetailbegin-->客户账号 6200001|客户姓名 张三|开户行 某行|余额 1|币种 cny|状态 正常|开户日期 20200101|最后交易日期 20240301<br>"
                + "交易日期|金额<br>20240301|100<br></body></html>");
            try
            {
                var rows = HtmlToExcelHelper.GetFlowCsv(path, out var accounts);

                Assert.Equal("账号,账户名称,交易证件号码,交易日期,金额", rows[0]);
                Assert.Equal("6200001,张三,110101199001011234,20240301,100", rows[1]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>PSBC box-drawn text statement: the last transaction of the file is kept too.</summary>
        [Fact]
        public void PsbcTextStatementKeepsItsLastTransaction()
        {
            var lines = new[]
            {
                "账号:6210001 户名:张三",
                "币种:人民币 钞汇:钞",
                "│序号│交易日期│交易渠道│摘要│交易金额│账户余额│对方账号/卡号/汇票号│交易机构名称│其他│",
                "├──┼────┼──┼──┼───┼───┼───┼───┼──┤",
                "│1│20240301│柜面│存入│100.00│100.00││││",
                "│2│20240302│ATM│取款│50.00│50.00││││",
                "└──┴────┴──┴──┴───┴───┴───┴───┴──┘",
            };
            var data = lines.Select((line, i) => (line, i)).ToDictionary(x => x.i, x => x.line);

            var flow = new PSBCCsvRule().GetFlowData(data);

            Assert.Equal(new[] { "存入", "取款" }, flow.Rows.Cast<DataRow>().Select(r => (string)r["摘要"]));
            Assert.Equal("借", flow.Rows[1]["出入账标识"]);
            Assert.Equal("6210001", flow.Rows[1]["账号"]);
        }

        /// <summary>HS statement: a transaction whose summary names an account (帐号：) is data, only a line with 户名 and 帐号 opens an account.</summary>
        [Fact]
        public void HsFlowRowMentioningAnAccountStaysATransaction()
        {
            var sheet = new DataTable();
            for (int i = 0; i < 8; i++)
            {
                sheet.Columns.Add();
            }
            sheet.Rows.Add("户名：张三", "帐号：6200001", "", "", "", "", "", "");
            sheet.Rows.Add("交易日期", "摘要", "交易金额", "帐户余额", "交易机构", "现/转", "对方户名", "对方账号");
            sheet.Rows.Add("20240301", "工资", "100", "100", "某行", "转", "李四", "6200002");
            sheet.Rows.Add("20240302", "退回帐号：6200003", "50", "150", "某行", "转", "王五", "6200003");
            sheet.Rows.Add("20240303", "取现", "20", "130", "某行", "现", "", "");

            var flow = new RelationshipDepict.Import.Models.Import.HSExcelRule().GetFlowData(sheet);

            Assert.Equal(new[] { "20240301", "20240302", "20240303" }, flow.Rows.Cast<DataRow>().Select(r => (string)r["交易日期"]));
            Assert.All(flow.Rows.Cast<DataRow>(), r => Assert.Equal("6200001", r["账号"]));
            Assert.All(flow.Rows.Cast<DataRow>(), r => Assert.Equal("张三", r["账户名称"]));
        }

        /// <summary>HBNS statement wider than its header (a blank leading column): each value stays under its own title.</summary>
        [Fact]
        public void HbnsFlowWithBlankLeadingColumnKeepsValuesUnderTheirTitles()
        {
            var titles = new[] { "交易日期", "交易金额", "余额", "交易行", "柜员号", "传票号", "对方账号", "对方账户名称", "对方开户行名称", "交易来源", "附言" };
            var sheet = new DataTable();
            for (int i = 0; i <= titles.Length; i++)
            {
                sheet.Columns.Add();
            }
            sheet.Rows.Add(new[] { "", "户名：张三", "账号：6200001" }.Concat(Enumerable.Repeat("", titles.Length - 2)).ToArray());
            sheet.Rows.Add(new[] { "" }.Concat(titles).ToArray());
            sheet.Rows.Add("", "20240301", "100", "100", "某行", "01", "02", "6200002", "李四", "某行", "柜面", "工资");

            var flow = new HBNSExcelRule().GetFlowData(sheet);

            var row = Assert.Single(flow.Rows.Cast<DataRow>());
            Assert.Equal("20240301", row["交易日期"]);
            Assert.Equal("工资", row["附言"]);
            Assert.Equal("6200001", row["账号"]);
        }

        /// <summary>ABC .dat statement: three empty fields in the middle of a line keep the later values in their columns.</summary>
        [Fact]
        public void AbcDatLineWithEmptyFieldsKeepsLaterColumns()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dat");
            var fields = Enumerable.Range(1, 20).Select(n => n >= 6 && n <= 8 ? "" : "f" + n);
            File.WriteAllText(path, string.Join("|!", fields) + Environment.NewLine);
            try
            {
                var row = ABCbatTocsvHelper.GetFlowDataTable(path).Rows[0];

                Assert.Equal("f5", row["传票号"]);
                Assert.Equal("f17", row["交易对手户名"]);
                Assert.Equal("f20", row["交易行名称"]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
