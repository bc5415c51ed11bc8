/*
 * Drives the import pipeline end to end without a window. Each import test writes a small workbook
 * to the temp folder and opens it through the program's reader with a header rule. It converts the
 * rows with the handler the factory returns for a template type, then stores them through Import
 * and Commit under one import number. Workbook paths collect in a per-instance list that Dispose
 * deletes, and each case archive a test creates is deleted in a finally block, so a failed
 * assertion still cleans up. The remaining tests call the service or TradeTimeConverter directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using NPOI.XSSF.UserModel;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using RelationshipDepict.Import.ImportHandlers;
using RelationshipDepict.Import.View;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The import jobs of RelationshipDepict.Import without a window, against the service (RelationshipDepict.WCF over RelationshipDepict.Business, MariaDB). A
    /// workbook made here is read by the program's own reader (FileReaderFactory / ExcelReader), its
    /// header found by the rule, its rows mapped by a template and converted by the import handlers,
    /// then handed to the service by the handler as the import screen does: batch, commit. Under
    /// Mono the plain WPF stand-in (stubs/WPF) lets the readers' scan of the program load its types.
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// Paths of the workbooks written by Workbook. xUnit builds a new instance for each test,
        /// so the list only ever holds that test's files, and Dispose removes them afterwards.
        /// </summary>
        private readonly List<string> files = new List<string>();

        public void Dispose()
        {
            foreach (var file in files)
            {
                File.Delete(file);
            }
        }

        /// <summary>Writes an .xlsx with a title line above the header, as statements often have.</summary>
        private string Workbook(params string[][] rows)
        {
            // A fresh GUID in "N" form (32 hex digits, no hyphens) keeps concurrently running
            // tests from writing to the same file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            // Row 0 holds only a title cell, so the header lands on row 1. The reader must find
            // the header by the rule rather than assume the first row, which the person test
            // checks through HeaderIndex.RowIndex.
            sheet.CreateRow(0).CreateCell(0).SetCellValue("导出数据");
            for (int r = 0; r < rows.Length; r++)
            {
                // Array r goes to sheet row r+1. The header array lands on row 1 and data starts
                // on row 2; with three data rows, they occupy rows 2 to 4.
                var row = sheet.CreateRow(r + 1);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // Every cell is written as a string, so amounts, dates, times and coordinates
                    // reach the handlers as text and their own parsing is exercised.
                    row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            // The stream is closed before the path is returned, so the reader opens a complete
            // file.
            using (var stream = File.Create(path))
            {
                book.Write(stream);
            }
            // The path is recorded only once the write has succeeded, so Dispose deletes only
            // files that exist.
            files.Add(path);
            return path;
        }

        /// <summary>A template mapping each key to the column of the same display name.</summary>
        private static MapTemplate Template(Dto.Enum.TemplateTypes type, params (string key, string column)[] maps)
        {
            // MapCellName and DisplayName both take the column text, so a map pairs a handler key
            // with the header cell of that exact text. The Id is new on each call, so stored
            // templates from different tests do not share one.
            return new MapTemplate
            {
                Id = Guid.NewGuid().ToString(),
                Name = "测试模板",
                TemplateType = (int)type,
                Maps = maps.Select(m => new TableHeaderMap { MapCellName = m.column, Header = new TableHeader { key = m.key, DisplayName = m.column } }).ToList()
            };
        }

        /// <summary>The file entry as ImportViewModel.CreateFile builds it.</summary>
        private static ImportFileViewModel OpenFile(string path, string headerRule, MapTemplate template)
        {
            EntryAssembly.Ensure();
            var reader = FileReaderFactory.CreatFileReader(path, false);
            // Single throws unless the reader reports exactly one header for the one-sheet
            // workbook, so a rule that matches the title row as well, or nothing at all, fails
            // here.
            var header = reader.GetTableHeader(new TableHeaderExtractRule { Rule = headerRule, MatchCount = 2 }).Single();
            // The sheet name comes from the detected header, and TemplateType is copied from the
            // template, so the handler finds both on the file entry.
            return new ImportFileViewModel
            {
                FilePath = path,
                FileName = Path.GetFileName(path),
                ComFileReader = reader,
                HeaderIndex = header,
                Sheet = header.SheetName,
                Template = template,
                TemplateType = template.TemplateType
            };
        }

        private static IRelationshipDepict Service()
        {
            // The container is static and shared by all tests; it is initialised from the
            // interface assembly only the first time, and later calls resolve from the same
            // container.
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            return Container.Resolve<IRelationshipDepict>();
        }

        /// <summary>Drops the account records an import draws out of its rows.</summary>
        private static void DeleteAccounts(IRelationshipDepict service, params string[] accounts)
        {
            foreach (var account in accounts)
            {
                // The account is looked up by number and deleted by its Id, and only when a record
                // exists. An account the import never created is simply skipped.
                var opened = service.GetBankAccountInfoByAccount(account);
                if (opened != null) service.DeleteBankAccountInfo(opened.Id);
            }
        }

        /// <summary>The service as the screens, readers and handlers reach it: SystemContext.ProxyFactory over the container.</summary>
        private static IRelationshipDepict ScreenService()
        {
            var service = Service();
            // A new ProxyFactory replaces whatever the static property held. Every test that
            // converts rows calls this before asking the factory for a handler.
            SystemContext.ProxyFactory = new ProxyFactory();
            return service;
        }

        /// <summary>
        /// Template management as the preview and template screens do it: a template with its
        /// column maps and in/out rule is converted by ImportHelper and saved, read back for the
        /// import list, a second one of the same name is refused, it is renamed and deleted.
        /// </summary>
        [Fact]
        public void TemplateIsSavedReadBackRenamedAndDeleted()
        {
            var service = Service();
            var template = Template(Dto.Enum.TemplateTypes.银行流水模板, ("TradeDate", "交易日期"), ("TradeMoney", "交易金额"), ("AccountNumber", "账号"));
            // A unique name means ExistsTemplate is false at first, even if earlier runs left
            // templates behind.
            template.Name = "模板 " + Guid.NewGuid().ToString("N");
            template.CreateTime = DateTime.Now;
            // The in/out rule compares the 借贷标志 column with equality. The test only checks that
            // the OutMap rule text survives the round trip through storage.
            template.Extend = new BankFlowMapExtend
            {
                InMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "贷,C" },
                OutMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "借,D" }
            };
            // ImportHelper turns the screen-side MapTemplate into the service's DTO. The same
            // converter is used for both the existence check and the save.
            var dto = ImportHelper.DataTemplateConverter(template);
            Assert.False(service.ExistsTemplate(dto));
            service.AddTemplate(dto);
            try
            {
                // Single on the new Id fails if the template is missing from the bank-statement
                // list or appears twice.
                var stored = service.GetAllTemplates(Dto.Enum.TemplateTypes.银行流水模板).Single(t => t.Id == template.Id);
                var back = ImportHelper.MapTemplateConverter(stored);
                // Column names come back in the order they were added, and the third map still
                // carries its AccountNumber key.
                Assert.Equal(new[] { "交易日期", "交易金额", "账号" }, back.Maps.Select(m => m.MapCellName));
                Assert.Equal("AccountNumber", back.Maps[2].Header.key);
                Assert.Equal("借,D", ((BankFlowMapExtend)back.Extend).OutMap.Rule);

                // This template has a different Id but the same name and type. ExistsTemplate
                // reporting true shows that a matching name is enough, whatever the Id.
                var sameName = ImportHelper.DataTemplateConverter(new MapTemplate { Id = Guid.NewGuid().ToString(), Name = template.Name, TemplateType = template.TemplateType, Maps = template.Maps });
                Assert.True(service.ExistsTemplate(sameName));

                // The template read back is renamed and saved with UpdateTemplate. Reading it
                // again by its original Id must return the new name.
                back.Name = template.Name + " 改";
                service.UpdateTemplate(ImportHelper.DataTemplateConverter(back));
                Assert.Equal(back.Name, service.GetTemplate(template.Id).Name);
            }
            finally
            {
                // Deletion sits in finally, so a failed assertion still removes the stored
                // template. The list is checked afterwards, outside the try.
                service.DeleteTemplates(new List<string> { template.Id });
            }
            Assert.DoesNotContain(service.GetAllTemplates(Dto.Enum.TemplateTypes.银行流水模板), t => t.Id == template.Id);
        }

        [Fact]
        public void PersonWorkbookIsReadMappedAndStoredInTheCase()
        {
            // The third data row has only an ID number, with no name, gender or type.
            var path = Workbook(
                new[] { "姓名", "性别", "身份证号", "人员类型", "状态" },
                new[] { "张三", "男", "110101199001011234", "嫌疑人", "在逃" },
                new[] { "李四", "女", "110101199202022345", "证人", "" },
                new[] { "", "", "110101199303033456", "", "" });
            var template = Template(Dto.Enum.TemplateTypes.人员模板, ("Name", "姓名"), ("Gender", "性别"), ("IDCard", "身份证号"), ("PersonType", "人员类型"), ("State", "状态"));
            var file = OpenFile(path, "(姓名)|(身份证号)", template);
            // The header is found on row 1, below the title row written by Workbook.
            Assert.Equal(1, file.HeaderIndex.RowIndex);

            var service = ScreenService();
            // The archive Id returned here is the case the handler stores rows into; the finally
            // block deletes it again.
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "导入 " + Guid.NewGuid().ToString("N"), Code = "I-1" });
            try
            {
                var handler = ImportHandlerFactory.GetImportHandler(taskId, Dto.Enum.TemplateTypes.人员模板);
                var importNo = Guid.NewGuid().ToString();
                var log = new StringBuilder();
                // Convert fills the log passed by reference and returns the rows that passed its
                // checks. They are cast to the person DTO.
                var rows = handler.Convert(file, importNo, ref log).Cast<PersonDataDto>().ToList();

                // TotalCount is 3 because it counts every data row read, while only two rows come
                // back. The row without a name is left out by Convert.
                Assert.Equal(3, file.TotalCount);
                Assert.Equal(new[] { "张三", "李四" }, rows.Select(p => p.Name));
                // The sheet text is turned into numbers: 男 becomes Gender 2 and 在逃 becomes State
                // 2.
                Assert.Equal(2, rows[0].Gender);
                Assert.Equal(2, rows[0].State);
                // Person types come back as fixed id strings rather than the sheet's text.
                Assert.Equal("7C010C43-935A-464E-A633-C11B7935077B", rows[0].PersonType);
                Assert.Equal("91CED76F-3E41-4C38-9A21-CC197E7EE6AE", rows[1].PersonType);

                // Import stages the rows under importNo, and Commit with the same number stores
                // them. InsertCount reports the two rows written.
                handler.Import(importNo, rows.Cast<ImportBase>().ToList());
                Assert.Equal(2, handler.Commit(importNo).InsertCount);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// A bank statement: direction from the 借贷 column by the template's rule, rows stored in
        /// the case, and the same statement imported again is found as repeats.
        /// </summary>
        [Fact]
        public void BankStatementIsImportedAndItsRepeatsAreFound()
        {
            // The first row uses a thousands separator in its amount, the second has a time that
            // lost its leading zero, and the third has an amount of 0.
            var path = Workbook(
                new[] { "账号", "户名", "交易日期", "交易时间", "交易金额", "借贷标志", "对方账号" },
                new[] { "6222000011112222", "张三", "20240301", "103000", "1,000.00", "借", "6222000033334444" },
                new[] { "6222000011112222", "张三", "20240302", "93015", "250", "贷", "6222000055556666" },
                new[] { "6222000011112222", "张三", "20240303", "120000", "0", "借", "6222000055556666" });
            // TradeDate is mapped twice, to the date column and the time column, and the handler
            // joins them. For example, 20240302 and 93015 become 2024-03-02 09:30:15, as the
            // assertion below checks.
            var template = Template(Dto.Enum.TemplateTypes.银行流水模板, ("AccountNumber", "账号"), ("AccountName", "户名"), ("TradeDate", "交易日期"), ("TradeDate", "交易时间"), ("TradeMoney", "交易金额"), ("OtherAccountNumber", "对方账号"));
            // The direction column 借贷标志 is not in Maps; it is read only through the InMap and
            // OutMap rules.
            template.Extend = new BankFlowMapExtend
            {
                InMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "贷" },
                OutMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "借" }
            };
            var service = ScreenService();
            var file = OpenFile(path, "(交易日期)|(交易金额)|(账号)", template);
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "导入 " + Guid.NewGuid().ToString("N"), Code = "I-2" });
            try
            {
                var handler = ImportHandlerFactory.GetImportHandler(taskId, Dto.Enum.TemplateTypes.银行流水模板);
                var importNo = Guid.NewGuid().ToString();
                var log = new StringBuilder();
                // Rows are sorted by TradeDate so the assertions do not depend on the order
                // Convert returns them in.
                var rows = handler.Convert(file, importNo, ref log).Cast<BankBillDataDto>().OrderBy(b => b.TradeDate).ToList();

                // 1,000.00 is read as 1000, and the zero-amount row is missing; its rejection
                // shows up in the log checked below.
                Assert.Equal(new[] { 1000d, 250d }, rows.Select(b => b.TradeMoney));
                // 借 matches OutMap and gives true; 贷 matches InMap and gives false.
                Assert.Equal(new[] { true, false }, rows.Select(b => b.TradeDirection));
                Assert.Equal(new DateTime(2024, 3, 2, 9, 30, 15), rows[1].TradeDate);
                Assert.Contains("交易金额不能为0", log.ToString());
                handler.Import(importNo, rows.Cast<ImportBase>().ToList());
                Assert.Equal(2, handler.Commit(importNo).InsertCount);

                // The same file is converted again under a new import number. Commit then reports
                // no inserts and two repeats, because both rows are already stored in the case.
                var again = Guid.NewGuid().ToString();
                var log2 = new StringBuilder();
                handler.Import(again, handler.Convert(file, again, ref log2));
                var state = handler.Commit(again);
                Assert.Equal(0, state.InsertCount);
                Assert.Equal(2, state.RepeatCount);
            }
            finally
            {
                // Accounts drawn out of the rows are removed, along with the archive, so a later
                // run does not find them as existing records.
                DeleteAccounts(service, "6222000011112222");
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>A bank row with date and amount but no own account is logged as failing and left out of the rows handed on.</summary>
        [Fact]
        public void BankRowWithoutOwnAccountIsLeftOut()
        {
            // The second data row has a date, an amount and a direction but an empty 账号 cell.
            var path = Workbook(
                new[] { "账号", "户名", "交易日期", "交易金额", "借贷标志", "对方账号" },
                new[] { "6222000011112222", "张三", "20240301", "100", "借", "6222000033334444" },
                new[] { "", "李四", "20240302", "200", "借", "6222000055556666" });
            var template = Template(Dto.Enum.TemplateTypes.银行流水模板, ("AccountNumber", "账号"), ("AccountName", "户名"), ("TradeDate", "交易日期"), ("TradeMoney", "交易金额"), ("OtherAccountNumber", "对方账号"));
            template.Extend = new BankFlowMapExtend
            {
                InMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "贷" },
                OutMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "借" }
            };
            var service = ScreenService();
            var file = OpenFile(path, "(交易日期)|(交易金额)|(账号)", template);
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "导入 " + Guid.NewGuid().ToString("N"), Code = "I-7" });
            try
            {
                var handler = ImportHandlerFactory.GetImportHandler(taskId, Dto.Enum.TemplateTypes.银行流水模板);
                var log = new StringBuilder();
                // Only Convert is called; nothing is imported or committed, so cleanup only
                // deletes the archive.
                var rows = handler.Convert(file, Guid.NewGuid().ToString(), ref log).Cast<BankBillDataDto>().ToList();

                Assert.Equal(new[] { "6222000011112222" }, rows.Select(b => b.AccountNumber));
                Assert.Contains("校验不通过", log.ToString());
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// The default column maps each import type starts from, as the service hands them out:
        /// readable as a Template, with the rule groups the settings screens split them into
        /// (bank 4, account opening 5, call list 4, phone users 2) and the keys the handlers read.
        /// </summary>
        [Fact]
        public void DefaultTemplatesFitTheSettingsScreensAndHandlers()
        {
            var service = Service();
            // For each import type, this gives the expected number of header-rule groups and one
            // key the default maps must mark as required.
            var groups = new Dictionary<Dto.Enum.TemplateTypes, (int groups, string must)>
            {
                { Dto.Enum.TemplateTypes.银行流水模板, (4, "TradeMoney") },
                { Dto.Enum.TemplateTypes.开户信息模板, (5, "AccountName") },
                { Dto.Enum.TemplateTypes.话单清单模板, (4, "OtherPhoneNO") },
                { Dto.Enum.TemplateTypes.手机资料模板, (2, "Phone") },
            };
            foreach (var item in groups)
            {
                // GetDefaultMaps returns XML, which is deserialized into the same Template type
                // the settings screens read.
                var template = service.GetDefaultMaps(item.Key).XmlDeSerialize<Template>();
                // Groups are counted by splitting on ")|(". For example, "(a)|(b)|(c)|(d)" splits
                // into 4 pieces, which matches the bank entry's 4.
                Assert.Equal(item.Value.groups, template.TableHeaderExtractRule.Rule.Split(new[] { ")|(" }, StringSplitOptions.None).Length);
                // Single also fails if the required key appears in more than one map.
                Assert.True(template.TableHeaderMaps.Single(m => m.Header.key == item.Value.must).Header.IsMust);
                // Counting keys against distinct keys rejects any default template that maps one
                // key twice.
                Assert.Equal(template.TableHeaderMaps.Count, template.TableHeaderMaps.Select(m => m.Header.key).Distinct().Count());
            }
        }

        /// <summary>
        /// The date forms statements and call lists come in, one column or date and time apart
        /// (a time that lost its leading zero included), all read by TradeTimeConverter.
        /// </summary>
        [Fact]
        public void StatementDateFormsAreRead()
        {
            var expected = new DateTime(2024, 3, 1, 10, 30, 0);
            // These are five layouts of the same moment: separators, a compact digit run, Chinese
            // date units, dots, and a trailing fraction of seconds.
            foreach (var text in new[] { "2024-03-01 10:30:00", "20240301103000", "2024年3月1日 10时30分", "2024.03.01 10.30.00", "2024-03-01-10.30.00.000000" })
            {
                Assert.Equal(expected, TradeTimeConverter.ConverDateTime(text));
            }
            // Text after the date digits that cannot be read as a time leaves only the date, at
            // midnight.
            Assert.Equal(new DateTime(2024, 3, 1), TradeTimeConverter.ConverDateTime("20240301ABC"));
            // Text with no date at all yields DateTime.MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, TradeTimeConverter.ConverDateTime("无"));
            // When date and time come in separate columns, a five-digit time is read as H mmss:
            // 93015 becomes 09:30:15.
            Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 15), TradeTimeConverter.ConverCallTime("20240301", "93015"));
        }

        [Fact]
        public void BaseStationRowsWithoutCodeAndNameAreRejectedAndLogged()
        {
            // A code no earlier run has stored, as base-station codes are base data, kept across cases.
            var code = DateTime.Now.Ticks.ToString().Substring(10);
            var path = Workbook(
                new[] { "基站码", "基站名称", "经度", "纬度" },
                new[] { code, "东门站", "116.1", "39.9" },
                new[] { "", "", "116.2", "39.8" });
            var template = Template(Dto.Enum.TemplateTypes.基站码模板, ("Code", "基站码"), ("Name", "基站名称"), ("Longitude", "经度"), ("Latitude", "纬度"));
            // The return value is discarded; the call is made only so SystemContext.ProxyFactory
            // is set before the file is read and the handler is built.
            ScreenService();
            var file = OpenFile(path, "(基站码)|(基站名称)", template);

            // Base-station codes are not tied to a case, so the handler is obtained with a null
            // task id and no archive is created or deleted.
            var handler = ImportHandlerFactory.GetImportHandler(null, Dto.Enum.TemplateTypes.基站码模板);
            var importNo = Guid.NewGuid().ToString();
            var log = new StringBuilder();
            var rows = handler.Convert(file, importNo, ref log).Cast<BaseStationCodeDataDto>().ToList();

            var row = Assert.Single(rows);
            Assert.Equal(code, row.Code);
            // Coordinates are kept as the sheet's text rather than converted to numbers.
            Assert.Equal("116.1", row.Longitude);
            Assert.Contains("基站码和名称为空", log.ToString());
            handler.Import(importNo, rows.Cast<ImportBase>().ToList());
            // Nothing deletes this row afterwards, which is why the code must differ on every run.
            Assert.Equal(1, handler.Commit(importNo).InsertCount);
        }

        [Fact]
        public void PhoneBillRowsAreCheckedAndTalkTimeIsRead()
        {
            // The first row gives talk time as 2分30秒 with hex cell ids, the second as plain
            // seconds. The third has a non-numeric other number, and the fourth has a talk time
            // the handler cannot read.
            var path = Workbook(
                new[] { "本机号码", "对方号码", "通话时间", "通话时长", "LAC", "CID" },
                new[] { "13800000001", "13900000002", "2024-03-01 10:00:00", "2分30秒", "1A2B", "00FF" },
                new[] { "13800000001", "13900000003", "2024-03-01 11:00:00", "45", "1A2B", "0100" },
                new[] { "13800000001", "abc", "2024-03-01 12:00:00", "45", "", "" },
                new[] { "13800000001", "13900000004", "2024-03-01 13:00:00", "半分钟", "", "" });
            var template = Template(Dto.Enum.TemplateTypes.话单清单模板, ("PhoneNO", "本机号码"), ("OtherPhoneNO", "对方号码"), ("CallDate", "通话时间"), ("TalkTime", "通话时长"), ("LAC", "LAC"), ("CID", "CID"));
            // HEX makes the handler read LAC and CID as hexadecimal and store them in decimal. For
            // example, 1A2B is 4096 + 2560 + 32 + 11 = 6699, and 00FF is 255.
            template.Extend = new AutoIdentificationLAC { NumericType = NumericType.HEX };
            var service = ScreenService();
            var file = OpenFile(path, "(本机号码)|(对方号码)", template);
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "导入 " + Guid.NewGuid().ToString("N"), Code = "I-3" });
            try
            {
                var handler = ImportHandlerFactory.GetImportHandler(taskId, Dto.Enum.TemplateTypes.话单清单模板);
                var importNo = Guid.NewGuid().ToString();
                var log = new StringBuilder();
                var rows = handler.Convert(file, importNo, ref log).Cast<MobileDataDto>().OrderBy(r => r.CallDate).ToList();

                // 2分30秒 is 2 × 60 + 30 = 150 seconds, and 45 stays 45. The two bad rows are
                // absent.
                Assert.Equal(new[] { 150, 45 }, rows.Select(r => r.TalkTime));
                Assert.Equal("6699", rows[0].LAC);
                Assert.Equal("255", rows[0].CID);
                Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), rows[0].CallDate);
                // Each rejected row leaves its own message: one for the malformed other number,
                // one for the unreadable talk time.
                Assert.Contains("对方号码格式不正确", log.ToString());
                Assert.Contains("通话时长格式不正确", log.ToString());
                handler.Import(importNo, rows.Cast<ImportBase>().ToList());
                Assert.Equal(2, handler.Commit(importNo).InsertCount);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// An account-opening list: the open-account type is told from the name when the sheet
        /// has none, a row without account and card is refused, the rest are stored in the case.
        /// </summary>
        [Fact]
        public void AccountOpeningListIsImportedIntoTheCase()
        {
            // Accounts no other test has stored, so neither is taken for an earlier record.
            var stamp = DateTime.Now.Ticks.ToString().Substring(6);
            // Account numbers share the stamp but differ in prefix, so sorting by Account puts
            // 6222 (the person) before 6223 (the company).
            var path = Workbook(
                new[] { "账号", "户名", "开户日期", "开户行" },
                new[] { "6222" + stamp, "张三", "2020-01-02", "工商银行" },
                new[] { "6223" + stamp, "某某贸易有限公司", "2021-05-06", "建设银行" },
                new[] { "", "李四", "2022-01-01", "农业银行" });
            // No type column is mapped, so OpenAccountType has to come from the handler's reading
            // of the name.
            var template = Template(Dto.Enum.TemplateTypes.开户信息模板, ("Account", "账号"), ("AccountName", "户名"), ("OpenAccountDate", "开户日期"), ("BankName", "开户行"));
            var service = ScreenService();
            var file = OpenFile(path, "(账号)|(户名)", template);
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "导入 " + Guid.NewGuid().ToString("N"), Code = "I-4" });
            try
            {
                var handler = ImportHandlerFactory.GetImportHandler(taskId, Dto.Enum.TemplateTypes.开户信息模板);
                var importNo = Guid.NewGuid().ToString();
                var log = new StringBuilder();
                var rows = handler.Convert(file, importNo, ref log).Cast<OpenAccountDataDto>().OrderBy(r => r.Account).ToList();

                // 张三 is taken as 个人 and the company name as 单位.
                Assert.Equal(new[] { "个人", "单位" }, rows.Select(r => r.OpenAccountType));
                Assert.Equal(new DateTime(2021, 5, 6), rows[1].OpenAccountDate);
                // The third row has no account, and no card column is mapped, so it is refused
                // with this message.
                Assert.Contains("账号和卡号为空", log.ToString());
                handler.Import(importNo, rows.Cast<ImportBase>().ToList());
                Assert.Equal(2, handler.Commit(importNo).InsertCount);
            }
            finally
            {
                // The account records the import created are deleted before the archive, matching
                // the cleanup in the bank test.
                DeleteAccounts(service, "6222" + stamp, "6223" + stamp);
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// A WeChat bill: direction from the 借贷 column (true for money out, as for bank
        /// statements), a row without money refused and logged by its line in the sheet, the rest
        /// stored and counted for the account as the WeChat screens count it.
        /// </summary>
        [Fact]
        public void WeChatBillWorkbookIsImportedIntoTheCase()
        {
            var path = Workbook(
                new[] { "交易账号", "借贷类型", "交易金额", "交易时间", "对方账号" },
                new[] { "wxid_import01", "出", "88.5", "2024-06-01 10:00:00", "wxid_import02" },
                new[] { "wxid_import01", "入", "20", "2024-06-02 11:00:00", "wxid_import03" },
                new[] { "wxid_import01", "入", "0", "2024-06-03 12:00:00", "wxid_import03" });
            // The time column is mapped to OrginalTradeDate, spelled as the handler's key.
            var template = Template(Dto.Enum.TemplateTypes.微信流水模板, ("AccountId", "交易账号"), ("TradeMoney", "交易金额"), ("OrginalTradeDate", "交易时间"), ("OtherAccountNumber", "对方账号"));
            template.Extend = new BankFlowMapExtend
            {
                InMap = new BankFlowDirectionMap { Header = "借贷类型", Operate = OperatorTypes.等于.ToString(), Rule = "入" },
                OutMap = new BankFlowDirectionMap { Header = "借贷类型", Operate = OperatorTypes.等于.ToString(), Rule = "出" }
            };
            var service = ScreenService();
            var file = OpenFile(path, "(交易账号)|(交易金额)", template);
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "导入 " + Guid.NewGuid().ToString("N"), Code = "I-5" });
            try
            {
                var handler = ImportHandlerFactory.GetImportHandler(taskId, Dto.Enum.TemplateTypes.微信流水模板);
                var importNo = Guid.NewGuid().ToString();
                var log = new StringBuilder();
                var rows = handler.Convert(file, importNo, ref log).Cast<WXBillDto>().OrderBy(r => r.TradeDate).ToList();

                // 出 matches OutMap and gives true; 入 matches InMap and gives false.
                Assert.Equal(new[] { true, false }, rows.Select(r => r.TradeDirection));
                Assert.Equal(88.5, rows[0].TradeMoney);
                // The zero-amount row is the third data row, at sheet row index 4 after the title
                // and header. The log names it 数据行5, one more than that index.
                Assert.Contains("数据行5无交易金额", log.ToString());
                handler.Import(importNo, rows.Cast<ImportBase>().ToList());
                Assert.Equal(2, handler.Commit(importNo).InsertCount);
                // After the commit, the service counts two bills for this account in the case, the
                // same count the WeChat screens show.
                Assert.Equal(2, service.GetWXBillsCount(taskId, "wxid_import01"));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }
    }
}
