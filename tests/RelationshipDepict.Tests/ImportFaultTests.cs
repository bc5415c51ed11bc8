using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using iText.Kernel.Pdf.Canvas.Parser.Data;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RelationshipDepict.Import;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// RelationshipDepict.Import's rules and helpers fed straight with a table or a file, without the readers.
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

        /// <summary>GDRCB statement: a transaction cell is split only into the columns its header cell names, and keeps its inner spaces.</summary>
        [Fact]
        public void GdrcbFlowCellKeepsItsCommasAndSpacesWithinItsColumns()
        {
            var flowHeader = new[] { "序号", "    账      号    ", "子户", " 日  期  时间 , 主机日 ", " 机          构      , 流水号          ", "渠道交易", " 摘  要 ", " 发  生  额 ", "币种", "      余     额  ", "        对方帐号, 对方户名, 代理人, 对方金融机构, 备注 " };
            var sheet = new DataTable();
            foreach (var _ in flowHeader)
            {
                sheet.Columns.Add();
            }
            sheet.Rows.Add(flowHeader);
            sheet.Rows.Add("1", "6200001", "1", "20240301 101010, 20240301", "0101, 000123", "柜面", "工资,奖金", "100.00", "CNY", "100.00", "6200002, ZHANG SAN, , 某行, ");

            var row = Assert.Single(new GDRCBExcelRule().GetFlowData(sheet).Rows.Cast<DataRow>());

            Assert.Equal("工资,奖金", row["摘要"]);
            Assert.Equal("ZHANG SAN", row["对方户名"]);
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

        /// <summary>A sheet of string cells, as the readers hand it to a rule.</summary>
        private static DataTable Sheet(int width, params string[][] rows)
        {
            var sheet = new DataTable();
            for (int i = 0; i < width; i++)
            {
                sheet.Columns.Add();
            }
            foreach (var row in rows)
            {
                sheet.Rows.Add(row.Concat(Enumerable.Repeat("", width - row.Length)).ToArray());
            }
            return sheet;
        }

        /// <summary>PSBC workbook: the account row puts storage type, status, currency and fund form each in its own column.</summary>
        [Fact]
        public void PsbcAccountRowKeepsStatusCurrencyAndFundFormInTheirColumns()
        {
            var flowHeader = new[] { "序号", "交易日期  ", "交易渠道  ", "摘要      ", "交易金额                ", "账户余额                ", "对方账号/卡号/汇票号", "交易机构名称                    ", "其他                " };
            var sheet = Sheet(flowHeader.Length,
                new[] { "开户机构号:11001\u00A0开户机构名称:某支行" },
                new[] { "账号:6210001\u00A0户名:张三" },
                new[] { "储种:活期储蓄存款\u00A0账户状态:正常\u00A0开户日期:2017-12-27\u00A0资金形态:定率定额险托管\u00A0币种:人民币" },
                flowHeader);

            var account = new PSBCExcelRule().GetAccountData(sheet);

            var row = Assert.Single(account.Rows.Cast<DataRow>());
            Assert.Equal("6210001", row["账号"]);
            Assert.Equal("活期储蓄存款", row["储种"]);
            Assert.Equal("正常", row["账户状态"]);
            Assert.Equal("人民币", row["币种"]);
            Assert.Equal("定率定额险托管", row["资金形态"]);
        }

        /// <summary>NY statement with two account sections: each transaction carries the holder name of its own section.</summary>
        [Fact]
        public void NyTransactionsCarryTheHolderNameOfTheirSection()
        {
            var flowHeader = new[] { "帐号", "子账号", "卡号", "交易流水号", "交易序号", "交易机构", "发生日期", "交易时间", "凭证名", "凭证号码", "摘要", "对方账号", "对方户名", "对方开户行", "借方金额", "贷方金额" };
            var sheet = Sheet(flowHeader.Length,
                new[] { "户名：张三" },
                flowHeader,
                new[] { "6200001", "", "", "T1", "1", "某行", "20240301", "090000", "", "", "存入", "", "", "", "", "100" },
                new[] { "户名：李四" },
                flowHeader,
                new[] { "6200002", "", "", "T2", "1", "某行", "20240302", "090000", "", "", "存入", "", "", "", "", "50" });

            var flow = new NYExcelRule().GetFlowData(sheet);

            var rows = flow.Rows.Cast<DataRow>().ToDictionary(r => r["交易流水号"].ToString());
            Assert.Equal("张三", rows["T1"]["账户名称"]);
            Assert.Equal("李四", rows["T2"]["账户名称"]);
        }

        /// <summary>BJZX statement read with a trailing empty column: the rows keep the account and name of the holder line.</summary>
        [Fact]
        public void BjzxRowsKeepTheirAccountWhenTheSheetHasATrailingEmptyColumn()
        {
            var flowHeader = new[] { "交易日期", "交易中文说明", "交易摘要码", "收方发生额", "付方发生额", "账号余额", "柜员交易号", "交易金额", "交易码", "借贷标识", "对方帐号", "对方账户名称", "对方账户开户行", "交易时间" };
            var sheet = Sheet(flowHeader.Length + 1,
                new[] { "客户名: 张三", "账号: 6200001" },
                flowHeader,
                new[] { "20240301", "存入", "01", "100", "0", "100", "1", "100", "C1", "贷", "6200002", "李四", "某行", "090000" });

            var flow = new RelationshipDepict.Import.Models.Import.BJZXExcelRule().GetFlowData(sheet);

            var row = Assert.Single(flow.Rows.Cast<DataRow>());
            Assert.Equal("6200001", row["账号"]);
            Assert.Equal("张三", row["账户名称"]);
            Assert.Equal("090000", row["交易时间"]);
        }

        /// <summary>XY bank workbook with two account blocks: each block's transactions carry their own account.</summary>
        [Fact]
        public void XyBankTransactionsKeepTheAccountOfTheirBlock()
        {
            var flowHeader = new[] { "交易日期", "交易时间", "交易金额", "账户余额", "借贷", "现转", "对方账号", "对方户名", "对方行名", "柜员流水号", "交易机构", "摘要说明", "用途", "备注" };
            string[] Flow(string date) => new[] { date, "090000", "100", "100", "贷", "转", "6200009", "王五", "某行", "1", "某行", "存入", "", "" };
            var sheet = Sheet(flowHeader.Length,
                new[] { "账户代号", "A1" },
                new[] { "账户名称", "张三" },
                flowHeader,
                Flow("20240301"),
                new[] { "账户代号", "A2" },
                new[] { "账户名称", "李四" },
                flowHeader,
                Flow("20240302"));

            var flow = new XYBankExcelRule().GetFlowData(sheet);

            var rows = flow.Rows.Cast<DataRow>().ToDictionary(r => r["交易日期"].ToString());
            Assert.Equal("A1", rows["20240301"]["账户代号"]);
            Assert.Equal("A2", rows["20240302"]["账户代号"]);
            Assert.Equal("张三", rows["20240301"]["账户名称"]);
            Assert.Equal("李四", rows["20240302"]["账户名称"]);
        }

        /// <summary>CQABC workbook with two holder blocks: only transactions are rows, each with the holder of its own block.</summary>
        [Fact]
        public void CqabcTransactionsCarryTheHolderOfTheirBlock()
        {
            var holderHeader = new[] { "户名", "账号", "卡号", "开户证件名称", "证件号码" };
            var flowHeader = new[] { "账号", "交易日期", "收方发生额", "付方发生额", "交易对手帐号", "交易对手名称" };
            var sheet = Sheet(flowHeader.Length,
                holderHeader,
                new[] { "张三", "6228001", "6228001", "身份证", "110101199001011234" },
                flowHeader,
                new[] { "6228001", "20240301", "100", "0", "6228009", "王五" },
                holderHeader,
                new[] { "李四", "6228002", "6228002", "身份证", "110101199202021234" },
                flowHeader,
                new[] { "6228002", "20240302", "50", "0", "6228009", "王五" });

            var flow = new CQABCExcelRule().GetFlowData(sheet);

            Assert.Equal(new[] { "20240301", "20240302" }, flow.Rows.Cast<DataRow>().Select(r => r["交易日期"].ToString()));
            Assert.Equal(new[] { "张三", "李四" }, flow.Rows.Cast<DataRow>().Select(r => r["账户名称"].ToString()));
            Assert.Equal("110101199001011234", flow.Rows[0]["证件号码"]);
        }

        /// <summary>PSBC box-drawn text statement: a row whose summary names no outgoing kind is 借 when the balance of the row above falls by its amount.</summary>
        [Fact]
        public void PsbcTextRowDirectionFollowsTheBalanceOfTheRowAbove()
        {
            var lines = new[]
            {
                "账号:6210001 户名:张三",
                "│序号│交易日期│交易渠道│摘要│交易金额│账户余额│对方账号/卡号/汇票号│交易机构名称│其他│",
                "├──┼────┼──┼──┼───┼───┼───┼───┼──┤",
                "│1│20240301│柜面│存入│100.00│100.00││││",
                "│2│20240302│柜面│代付│30.00│70.00││││",
                "└──┴────┴──┴──┴───┴───┴───┴───┴──┘",
            };
            var data = lines.Select((line, i) => (line, i)).ToDictionary(x => x.i, x => x.line);

            var flow = new PSBCCsvRule().GetFlowData(data);

            Assert.Equal(new[] { "贷", "借" }, flow.Rows.Cast<DataRow>().Select(r => (string)r["出入账标识"]));
        }

        /// <summary>PSBC box-drawn text statement: an account table with no transactions ends at its border, and the next account's transactions are read.</summary>
        [Fact]
        public void PsbcTextAccountWithoutTransactionsEndsAtItsBorder()
        {
            var lines = new[]
            {
                "账号:6210001 户名:张三",
                "│序号│交易日期│交易渠道│摘要│交易金额│账户余额│对方账号/卡号/汇票号│交易机构名称│其他│",
                "├──┼────┼──┼──┼───┼───┼───┼───┼──┤",
                "└──┴────┴──┴──┴───┴───┴───┴───┴──┘",
                "账号:6210002 户名:李四",
                "│序号│交易日期│交易渠道│摘要│交易金额│账户余额│对方账号/卡号/汇票号│交易机构名称│其他│",
                "├──┼────┼──┼──┼───┼───┼───┼───┼──┤",
                "│1│20240301│柜面│存入│100.00│100.00││││",
                "└──┴────┴──┴──┴───┴───┴───┴───┴──┘",
            };
            var data = lines.Select((line, i) => (line, i)).ToDictionary(x => x.i, x => x.line);

            var flow = new PSBCCsvRule().GetFlowData(data);

            Assert.Equal("6210002", Assert.Single(flow.Rows.Cast<DataRow>())["账号"]);
        }

        /// <summary>PSBC box-drawn text statement whose header writes 帐 and spaces its labels: the account and its transactions are read, as Check takes the file.</summary>
        [Fact]
        public void PsbcTextHeaderWithSpacedLabelsGivesAccountAndTransactions()
        {
            var lines = new[]
            {
                "账号:6210001 户名:张三",
                "│序  号│交易日期│交易渠道│摘  要│交易金额│账户余额│对方帐号/卡号/汇票号│交易机构名称│其  他│",
                "├──┼────┼──┼──┼───┼───┼───┼───┼──┤",
                "│1│20240301│柜面│存入│100.00│100.00││││",
                "└──┴────┴──┴──┴───┴───┴───┴───┴──┘",
            };
            var data = lines.Select((line, i) => (line, i)).ToDictionary(x => x.i, x => x.line);
            var rule = new PSBCCsvRule();

            Assert.True(rule.Check(data));
            Assert.Equal("6210001", Assert.Single(rule.GetAccountData(data).Rows.Cast<DataRow>())["账号"]);
            Assert.Equal("存入", Assert.Single(rule.GetFlowData(data).Rows.Cast<DataRow>())["摘要"]);
        }

        /// <summary>CQNS PDF statement with the customer name and account number on one line: each is read on its own.</summary>
        [Fact]
        public void CqnsPdfNameAndAccountOnOneLineAreBothRead()
        {
            var strategy = new CQNS_PDFReader.PDFExtractionStategy();
            foreach (var (text, x) in new[] { ("客户名称:", 50f), ("张三", 110f), ("卡/折/账号:", 200f), ("6217001", 280f) })
            {
                strategy.RenderText(PdfText(text, x, 700f));
            }

            Assert.Equal("6217001,张三", strategy.GetResultantText().Trim());
        }

        /// <summary>A text chunk as the PDF stand-in (stubs/iText) hands it to a strategy, 10 points a character.</summary>
        private static TextRenderInfo PdfText(string text, float x, float y)
        {
            var chunk = Activator.CreateInstance(typeof(TextRenderInfo).Assembly.GetType("iText.PdfPigBridge.TextChunk"), true);
            foreach (var (field, value) in new (string, object)[] { ("Text", text), ("StartX", x), ("EndX", x + 10f * text.Length), ("BaselineY", y) })
            {
                chunk.GetType().GetField(field).SetValue(chunk, value);
            }
            return (TextRenderInfo)Activator.CreateInstance(typeof(TextRenderInfo), BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { chunk }, null);
        }

        /// <summary>A negative amount written in scientific notation keeps its value.</summary>
        [Fact]
        public void NegativeAmountInScientificNotationKeepsItsValue()
        {
            Assert.Equal("-1500", ScientificHelp.ValueScientificNotationConvert("-1.5E3"));
        }

        /// <summary>A 1x1 PNG, as a picture in a cell.</summary>
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        /// <summary>Writes an .xlsx: each sheet is a header 姓名/照片 and one row with the name, and a picture in row 1 at the given column (none when negative).</summary>
        private static string PictureWorkbook(params (string name, int pictureColumn)[] sheets)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new XSSFWorkbook();
            int picture = book.AddPicture(Png, PictureType.PNG);
            foreach (var (name, pictureColumn) in sheets)
            {
                var sheet = book.CreateSheet(name);
                var header = sheet.CreateRow(0);
                header.CreateCell(0).SetCellValue("姓名");
                header.CreateCell(1).SetCellValue("照片");
                sheet.CreateRow(1).CreateCell(0).SetCellValue(name);
                if (pictureColumn >= 0)
                {
                    var drawing = sheet.CreateDrawingPatriarch();
                    drawing.CreatePicture(new XSSFClientAnchor(0, 0, 0, 0, pictureColumn, 1, pictureColumn + 1, 2), picture);
                }
            }
            using (var stream = File.Create(path))
            {
                book.Write(stream);
            }
            return path;
        }

        /// <summary>The NPOI reader's rules read their default maps through the service, as on the import screen.</summary>
        private static void ScreenService()
        {
            EntryAssembly.Ensure();
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = new ProxyFactory();
        }

        /// <summary>Workbook with a picture in the column right of the last data column: the sheet reads, the picture stays out.</summary>
        [Fact]
        public void PictureRightOfTheLastColumnIsLeftOut()
        {
            ScreenService();
            var path = PictureWorkbook(("张三", 2));
            try
            {
                using (var reader = new NPOIExcelReader(path))
                {
                    var table = reader.GetDataTable("张三");

                    var row = Assert.Single(table.Rows.Cast<DataRow>());
                    Assert.Equal("张三", row["姓名"]);
                    Assert.IsNotType<PictureInfoModel>(row["照片"]);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Workbook with a picture on its second sheet only: the first sheet's rows get none, the second sheet's row gets it.</summary>
        [Fact]
        public void PictureStaysOnItsOwnSheet()
        {
            ScreenService();
            var path = PictureWorkbook(("张三", -1), ("李四", 1));
            try
            {
                using (var reader = new NPOIExcelReader(path))
                {
                    Assert.IsNotType<PictureInfoModel>(reader.GetDataTable("张三").Rows[0]["照片"]);
                    Assert.IsType<PictureInfoModel>(reader.GetDataTable("李四").Rows[0]["照片"]);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
