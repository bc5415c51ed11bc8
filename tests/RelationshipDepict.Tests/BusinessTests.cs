/*
 * Runs the IRelationshipDepict service end to end against a live database. Each test resolves the
 * service through one shared container and creates its own rows under unique names or random
 * codes. It then checks what the read, list, import and analysis calls return, and removes its
 * rows in a finally block. Imports go through one helper that stamps every row with a fresh import
 * number and the task id, then calls Import, ImportCommit and HandleAfterImportCompleted in that
 * order. Many tests first create a survey archive, whose id serves as the task id for the data
 * imported under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The data jobs as the view models reach them: IRelationshipDepict from the program's
    /// container (RelationshipDepict.WCF over the managers of RelationshipDepict.Business), against MariaDB on 127.0.0.1.
    /// </summary>
    public class BusinessTests
    {
        /// <summary>
        /// Initialises the container on first use only, so every test in the process resolves from
        /// the same container; the null check keeps Init from running twice.
        /// </summary>
        private static IRelationshipDepict Service()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            return Container.Resolve<IRelationshipDepict>();
        }

        /// <summary>
        /// Names the archive with a dashless GUID so runs never clash with the unique-name rule
        /// tested below; the returned id is used as the task id for imports.
        /// </summary>
        private static string NewArchive(IRelationshipDepict service, string password = null)
        {
            return service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-1", Password = password });
        }

        [Fact]
        public void AttachedFileIsStoredReadBackAndFoundAgainByItsContent()
        {
            var service = Service();
            var content = System.Text.Encoding.UTF8.GetBytes("附件 " + Guid.NewGuid());
            // BitConverter renders the hash as dash-separated pairs such as 3F-A0-…; removing the
            // dashes leaves a 32-character uppercase hex string.
            var md5 = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(content)).Replace("-", "");
            var file = new FileInfoDTO { Name = "report", Extension = ".txt", Filesize = content.Length, Md5 = md5 };

            // A new hash is expected to report exist as false and return an id; the whole content
            // is then uploaded to that id as one chunk, from offset 0 through its full length.
            var id = service.CreateFile(file, out var exist);
            Assert.False(exist);
            Assert.True(service.UploadFileTrunk(id, content, 0, content.Length));
            Assert.Equal(content, service.GetFileContent(id));
            Assert.Equal("report", service.GetFileInfo(id).Name);

            // A second file with another name but the same hash is expected to get the first
            // file's id back with exist true, so the match is by hash, not by name.
            Assert.Equal(id, service.CreateFile(new FileInfoDTO { Name = "copy", Extension = ".txt", Filesize = content.Length, Md5 = md5 }, out exist));
            Assert.True(exist);
        }

        [Fact]
        public void ArchiveIsSavedListedOpenedAndDeleted()
        {
            var service = Service();
            var id = NewArchive(service);
            try
            {
                // Reads the first 1000 archives from offset 0; the new archive is expected among
                // them.
                Assert.Contains(service.GetSurveyArchiveList(0, 1000), a => a.Id == id);
                Assert.Equal("C-1", service.GetSurveyArchive(id).Code);
                Assert.True(service.UpdateOpenTime(id));
            }
            finally
            {
                // The delete sits in finally so the archive is removed even when an assertion
                // fails, and the delete is itself asserted to succeed.
                Assert.True(service.DeleteSurveyArchive(id));
            }
            Assert.DoesNotContain(service.GetSurveyArchiveList(0, 1000), a => a.Id == id);
        }

        /// <summary>
        /// Hands rows to the service as the import screen does: one batch, commit, then the work
        /// after the import.
        /// </summary>
        private static ImportState ImportRows(IRelationshipDepict service, string taskId, IEnumerable<ImportBase> rows)
        {
            ImportState after;
            // Discards the after-import state for callers that only need the commit counts.
            return ImportRows(service, taskId, rows, out after);
        }

        private static ImportState ImportRows(IRelationshipDepict service, string taskId, IEnumerable<ImportBase> rows, out ImportState after)
        {
            // One import number ties the whole batch together; Import, ImportCommit and
            // HandleAfterImportCompleted all take it.
            var importNo = Guid.NewGuid().ToString();
            var list = rows.ToList();
            foreach (var row in list)
            {
                // Keeps an id the caller already set and assigns one otherwise. The rows are
                // changed in place, so a caller can read row.Id after the import, as the
                // mirrored-bill test does.
                row.Id = row.Id ?? Guid.NewGuid().ToString();
                row.ImportNo = importNo;
                row.TaskId = taskId;
            }
            // Sends the rows protobuf-serialized as one batch. The commit must follow the upload,
            // and the after-import work runs last, on the committed import number.
            service.Import(importNo, SerializeHelp.ProtobufSerializer(list));
            var state = service.ImportCommit(importNo);
            after = service.HandleAfterImportCompleted(new List<string> { importNo });
            return state;
        }

        /// <summary>
        /// Gives account, card and master account the same number. TradeDirection is the inverse of
        /// inward, so an incoming bill carries false. Both hashes take the one value passed in.
        /// </summary>
        private static BankBillDataDto Bill(string account, string other, double money, bool inward, DateTime date, int hash)
        {
            return new BankBillDataDto
            {
                AccountNumber = account, BankCardNumber = account, MasterAccount = account, AccountName = "张三",
                OtherAccountNumber = other, OtherAccountName = "李四",
                TradeMoney = money, MoneyCNY = money, TradeDirection = !inward, InIdentifying = inward ? "进" : "出",
                TradeDate = date, EqualHash = hash, NoTimeEqualHash = hash, Currency = "CNY", CreateTime = DateTime.Now
            };
        }

        [Fact]
        public void BankBillsAreImportedReadBackAndAnalysed()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                var day = new DateTime(2024, 3, 1, 10, 0, 0);
                var bills = new List<ImportBase>
                {
                    Bill("6222000011112222", "6222000033334444", 1000, true, day, 11),
                    Bill("6222000011112222", "6222000077778888", 950, false, day.AddMinutes(30), 12),
                    Bill("6222000011112222", "6222000055556666", 50, true, day.AddDays(1), 13),
                };
                // The three bills carry distinct hashes, so all three are expected to be inserted.
                var state = ImportRows(service, taskId, bills);
                Assert.Equal(3, state.InsertCount);

                Assert.Equal(3, service.GetBankCardDetailsCount(taskId, "6222000011112222"));
                Assert.Equal(3, service.GetBankCardDetailsList(taskId, "6222000011112222").Count);
                Assert.Contains(service.GetTaskBankCardList(taskId), c => c.AccountNumber == "6222000011112222");
                // Each of the three bills goes to a different counterpart, which gives three other
                // numbers.
                Assert.Equal(3, service.GetOtherNumberTotalByAccountNumber(taskId, "6222000011112222"));

                // CacheBankCardUserInfoStartable draws the account-opening record out of the bills.
                var opened = service.GetBankAccountInfoByAccount("6222000011112222");
                Assert.Equal("张三", opened.AccountName);
                Assert.Equal(2, opened.Source);

                // Re-imports a row equal to the first bill, hash 11 included. The commit is
                // expected to insert nothing, so the statistics below still count three bills.
                var again = ImportRows(service, taskId, new List<ImportBase> { Bill("6222000011112222", "6222000033334444", 1000, true, day, 11) });
                Assert.Equal(0, again.InsertCount);

                var stat = service.GetBankCardInfoStatic(taskId, "6222000011112222");
                Assert.Equal(3, stat.TradeNumber);
                // Incoming total: the two inward bills give 1000 + 50 = 1050. The single outward
                // bill gives 950.
                Assert.Equal(1050m, stat.TrandInMoney);
                Assert.Equal(950m, stat.TrandOutMoney);

                // Only checks that the analysis returns at least one entry for this card.
                var fast = service.GetBankBillFastInOutAnalysis(taskId, new List<string> { "6222000011112222" }, 100m, 1, 0m);
                Assert.NotEmpty(fast);
            }
            finally
            {
                // The opening record is fetched by account alone, without the task id, so it is
                // deleted separately before the archive. The null check covers a failure that
                // happened before the record existed.
                var opened = service.GetBankAccountInfoByAccount("6222000011112222");
                if (opened != null) service.DeleteBankAccountInfo(opened.Id);
                service.DeleteSurveyArchive(taskId);
            }
        }

        [Fact]
        public void ArchivePasswordIsCheckedAndChanged()
        {
            var service = Service();
            var id = NewArchive(service, "old-pass");
            try
            {
                // Checks the old password, then a wrong one. After the change, only the new
                // password may pass.
                Assert.True(service.CheckPassword(id, "old-pass"));
                Assert.False(service.CheckPassword(id, "wrong"));
                Assert.True(service.UpdatePassword(id, "new-pass"));
                Assert.True(service.CheckPassword(id, "new-pass"));
                Assert.False(service.CheckPassword(id, "old-pass"));
            }
            finally
            {
                service.DeleteSurveyArchive(id);
            }
        }

        [Fact]
        public void ArchiveNameMustBeUnique()
        {
            var service = Service();
            var name = "档案 " + Guid.NewGuid().ToString("N");
            var id = service.SaveSurveyArchive(new SurveyArchiveDto { Name = name, Code = "C-2" });
            try
            {
                // A second archive with the same name but a different code is expected to throw;
                // any exception type is accepted.
                Assert.ThrowsAny<Exception>(() => service.SaveSurveyArchive(new SurveyArchiveDto { Name = name, Code = "C-3" }));
            }
            finally
            {
                service.DeleteSurveyArchive(id);
            }
        }

        [Fact]
        public void AreaCodesAreAddedListedAndDeleted()
        {
            var service = Service();
            // A 9 followed by six random digits makes a clash with existing codes unlikely. The
            // same code is then reused to check that a duplicate is rejected.
            var code = "9" + new Random().Next(100000, 999999);
            var id = service.SaveAreaCodeInfo(new AreaCodeDto { AreaCode = code, AreaName = "测试市", CodeType = 1 });
            try
            {
                Assert.Contains(service.GetAreaCodeInfoList(code, 0, 50, 1), a => a.Id == id && a.AreaName == "测试市");
                Assert.ThrowsAny<Exception>(() => service.SaveAreaCodeInfo(new AreaCodeDto { AreaCode = code, AreaName = "重复", CodeType = 1 }));
            }
            finally
            {
                // The delete is asserted inside finally, and the listing after it must no longer
                // hold the id.
                Assert.True(service.DeleteAreaCodeInfo(id));
            }
            Assert.DoesNotContain(service.GetAreaCodeInfoList(code, 0, 50, 1), a => a.Id == id);
        }

        [Fact]
        public void BankAndCallAttributionsAreAddedListedAndDeleted()
        {
            var service = Service();
            // Random prefixed numbers keep the bank and call rows apart from existing data, and
            // each listing is filtered by that number.
            var bin = "62" + new Random().Next(1000000, 9999999);
            var bankId = service.SaveBankAttribution(new BankAttributionDto { Attribution = bin, BankName = "测试银行", BankCardType = "借记卡", Province = "省", Region = "市" });
            var phone = "19" + new Random().Next(10000, 99999);
            var callId = service.SaveCallAttribution(new CallAttributionDto { ZT = phone, SF = "省", CS = "市", QH = "0999", SM = "移动" });
            try
            {
                Assert.Contains(service.GetBankAttributionList(bin, 0, 50).bankAttrListDto, b => b.Id == bankId && b.BankName == "测试银行");
                Assert.Contains(service.GetCallAttributionList(phone, 0, 50), c => c.Id == callId && c.CS == "市");
            }
            finally
            {
                Assert.True(service.DeleteBankAttribution(bankId));
                Assert.True(service.DeleteCallAttribution(callId));
            }
            Assert.DoesNotContain(service.GetBankAttributionList(bin, 0, 50).bankAttrListDto, b => b.Id == bankId);
        }

        [Fact]
        public void TagTitlesAreAddedListedAndDeleted()
        {
            var service = Service();
            var title = "标签 " + Guid.NewGuid().ToString("N");
            // The returned id is what the listing and the delete match on.
            var id = service.AddOrUpdateTagTitle(new TagTitleDto { Title = title, Color = "#FF0000", TitleType = 1 });
            try
            {
                Assert.Contains(service.GetTagTitleList(0), t => t.Id == id && t.Title == title);
            }
            finally
            {
                service.DelTagTitle(id);
            }
            Assert.DoesNotContain(service.GetTagTitleList(0), t => t.Id == id);
        }

        [Fact]
        public void TemplatesAreAddedReadAndDeleted()
        {
            var service = Service();
            // The caller supplies the template id, so the template can be read back and deleted
            // without a lookup.
            var template = new DataTemplateDto { Id = Guid.NewGuid().ToString(), Name = "模板 " + Guid.NewGuid().ToString("N"), TemplateType = 0, Creator = "tester", CreateTime = DateTime.Now };
            service.AddTemplate(template);
            try
            {
                Assert.Equal(template.Name, service.GetTemplate(template.Id).Name);
                Assert.Contains(service.GetAllTemplates(Dto.Enum.TemplateTypes.银行流水模板), t => t.Id == template.Id);
            }
            finally
            {
                service.DeleteTemplates(new List<string> { template.Id });
            }
            // After deletion, GetTemplate is expected to return null rather than throw.
            Assert.Null(service.GetTemplate(template.Id));
        }

        [Fact]
        public void ThinkingChartIsSavedAndLoaded()
        {
            // Called only to initialise the container; the chart manager is then resolved directly
            // rather than through the service.
            Service();
            var charts = Container.Resolve<Business.IThinkingChartManager>();
            var chart = new ThinkingChartDto { Id = Guid.NewGuid().ToString(), Name = "导图", DiagramData = "<diagram/>", Creatorid = "u1", Createtime = DateTime.Now, Modifytime = DateTime.Now, OpenTime = DateTime.Now };
            charts.AddChart(chart);
            try
            {
                var loaded = charts.GetChart(chart.Id);
                Assert.Equal("导图", loaded.Name);
                Assert.Equal("<diagram/>", loaded.DiagramData);
                // Renames the chart through RemaneChart, then rereads it to confirm the new name
                // was stored.
                charts.RemaneChart(chart.Id, "改名");
                Assert.Equal("改名", charts.GetChart(chart.Id).Name);
            }
            finally
            {
                charts.DeleteMasterChart(chart.Id);
            }
        }

        [Fact]
        public void PhoneBillsAreImportedReadBackAndAnalysed()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                var day = new DateTime(2024, 4, 1, 9, 0, 0);
                var calls = new List<ImportBase>
                {
                    new MobileDataDto { PhoneNO = "13800000001", OtherPhoneNO = "13900000002", CallDirection = "主叫", CallDate = day, TalkTime = 60, EqualHash = 21 },
                    new MobileDataDto { PhoneNO = "13800000001", OtherPhoneNO = "13900000002", CallDirection = "被叫", CallDate = day.AddHours(2), TalkTime = 30, EqualHash = 22 },
                };
                // The two calls carry different hashes, so both are expected to be inserted.
                Assert.Equal(2, ImportRows(service, taskId, calls).InsertCount);

                Assert.Equal(2, service.GetPhoneDetailsCount(taskId, "13800000001"));
                Assert.Equal(2, service.GetPhoneDetailsList(taskId, new List<string> { "13800000001" }).Count);
                var stat = service.GetPhoneDetailStatic(taskId, "13800000001");
                Assert.Equal(2, stat.CallTotalCount);
                // One of the two calls is 主叫, so its share is 1 / 2 = 0.5.
                Assert.Equal(0.5, stat.CallTypeStaticData["主叫"]);
                // The calls fall at 9:00 and 11:00, both inside the 6-to-12 bucket, so that bucket
                // holds the whole share, 1.0.
                Assert.Equal(1.0, stat.CallTimeStaticData["上午6-12点"]);
                var basic = service.GetPhoneDetailsBasic(taskId, "13800000001");
                Assert.Equal(2, basic.Count);
                // Talk times 60 + 30 give 90.
                Assert.Equal(90, basic.CallsTime);
                // Both calls go to the same other number, so it is counted once.
                Assert.Equal(1, service.GetOtherNoTotalByPhone(taskId, "13800000001"));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        [Fact]
        public void BaseStationCodesAndSpecialNumbersAreImportedAndListed()
        {
            var service = Service();
            var code = "J" + new Random().Next(100000, 999999);
            var number = "1" + new Random().Next(1000, 9999);
            // Both rows are imported with an empty task id. They are then found by listing on
            // their code or number, because the cleanup needs their stored ids.
            ImportRows(service, "", new List<ImportBase> { new BaseStationCodeDataDto { Code = code, Name = "测试基站", AreaCode = "0999", Longitude = "100.1", Latitude = "30.2" } });
            ImportRows(service, "", new List<ImportBase> { new TeFuHaoDataDto { Number = number, CompanyName = "测试公司", Type = "客服" } });
            var station = service.GetBaseStationCodeInfoList(code, 0, 50, 0).FirstOrDefault(s => s.Name == "测试基站");
            var special = service.GetTeFuHaoInfoList(number, 0, 50, 0).FirstOrDefault(t => t.CompanyName == "测试公司");
            try
            {
                Assert.NotNull(station);
                Assert.NotNull(special);
            }
            finally
            {
                // Each row is deleted only if the lookup found it.
                if (station != null) service.DeleteBaseStationCode(station.Id);
                if (special != null) service.DeleteTeFuHaoInfo(special.Id);
            }
        }

        [Fact]
        public void AccountOpeningPersonAndPhoneUserDataAreImportedAndReadBack()
        {
            var service = Service();
            var taskId = NewArchive(service);
            var account = "6217" + new Random().Next(10000000, 99999999);
            var phone = "137" + new Random().Next(10000000, 99999999);
            // A six-character GUID suffix makes the name unique, so the Single lookups below match
            // only this test's person and user.
            var name = "王五" + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                ImportRows(service, taskId, new List<ImportBase> { new OpenAccountDataDto { Account = account, BankCardNumber = account, AccountName = name, BankName = "测试银行", CardType = "身份证", CardNo = "110101199001011234", Source = 1, CreateDate = DateTime.Now, OpenAccountDate = new DateTime(2020, 1, 1), CloseAccountDate = new DateTime(2030, 1, 1) } });
                // The person row carries the account in Extend2 and the phone in Extend3; the
                // phone is later expected among the person's elements.
                ImportRows(service, taskId, new List<ImportBase> { new PersonDataDto { Name = name, IDCard = "110101199001011234", Passport = "", Extend1 = "", Extend2 = account, Extend3 = phone, IsFollow = 1 } });
                ImportRows(service, "", new List<ImportBase> { new PhoneUserInfoDataDto { Phone = phone, Name = name, CardNo = "110101199001011234", Source = 1, CreateTime = DateTime.Now, ModifyTime = DateTime.Now } });

                var opened = service.GetBankAccountInfoByAccount(account);
                Assert.Equal(name, opened.AccountName);

                var merged = service.GetMergePerson().Single(p => p.Name == name);
                // Hands SavePerson an empty icon list when the merged person has none.
                merged.DisplayIconList = merged.DisplayIconList ?? new List<AttachDto>();
                service.SavePerson(merged);
                var person = service.GetPersonList(taskId).Single(p => p.Name == name);
                // The saved person is looked up under the archive and is expected to hold the
                // phone as an element of type PHONE.
                Assert.Contains(service.GetPerson(person.Id).ElementList, e => e.EValue == phone && e.EType == "PHONE");

                var user = service.GetPhoneUserInfoList(phone, 0, 50).Single(u => u.Phone == phone);
                Assert.Equal(name, user.Name);
                // The phone-user and opening records are fetched by phone or account rather than
                // by the archive, so they are deleted here explicitly.
                Assert.True(service.DeletePhoneUserInfo(user.Id));
                Assert.True(service.DeleteBankAccountInfo(opened.Id));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        [Fact]
        public void MirroredBillOfAnotherCardIsReportedAsRepeat()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                var time = new DateTime(2024, 6, 1, 10, 0, 0);
                // The same transfer seen from both cards has the same hash without time; an
                // incoming bill (direction 0) pairs only with one at most 60 seconds away.
                var first = Bill("6222000000000001", "6222000000000002", 500, true, time, 31);
                // The mirror is the outward side of the same transfer, booked on the counterpart
                // card 30 seconds later.
                var mirrored = Bill("6222000000000002", "6222000000000001", 500, false, time.AddSeconds(30), 32);
                // A second outward bill 40 seconds later, also inside the window but sent to a
                // third card; the test expects it not to be reported.
                var other = Bill("6222000000000002", "6222000000000009", 500, false, time.AddSeconds(40), 33);
                // Bill gave each bill its own no-time hash (31, 32, 33); this line overrides all
                // three with one shared value.
                first.NoTimeEqualHash = mirrored.NoTimeEqualHash = other.NoTimeEqualHash = 30;
                // The first bill is committed in its own import, so the next batch is checked
                // against stored data.
                ImportRows(service, taskId, new List<ImportBase> { first });
                ImportState after;
                ImportRows(service, taskId, new List<ImportBase> { mirrored, other }, out after);
                // Exactly one repeat is expected, and it must be the mirror, whose id ImportRows
                // set on the object.
                Assert.Equal(mirrored.Id, Assert.Single(after.SameBillRepeatList).Id);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        [Fact]
        public void InitDeletesDraftsWithoutChartAndKeepsSavedCharts()
        {
            Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var orphan = Guid.NewGuid().ToString();
            var kept = new ThinkingChartDto { Id = Guid.NewGuid().ToString(), Name = "保留", Creatorid = "u1", Createtime = DateTime.Now, Modifytime = DateTime.Now, OpenTime = DateTime.Now };
            var charts = Container.Resolve<Business.IThinkingChartManager>();
            charts.AddChart(kept);
            // Inserts a draft straight into the table, with a DraftDiagramId that matches no
            // chart.
            db.SqlDapper.ExecuteCommand("insert into t_rs_thinking_draft (Id, DraftDiagramId) values (@Id, @DraftId)", new { Id = orphan, DraftId = Guid.NewGuid().ToString() });
            try
            {
                // Runs the start-up job directly; it is expected to delete the orphan draft and
                // leave the saved chart in place.
                Container.Resolve<Business.Starttable.Init>().Start();
                Assert.Equal(0, db.SqlDapper.GetValue<int>("select count(1) from t_rs_thinking_draft where Id=@Id", new { Id = orphan }));
                Assert.NotNull(charts.GetChart(kept.Id));
            }
            finally
            {
                charts.DeleteMasterChart(kept.Id);
            }
        }
    }
}
