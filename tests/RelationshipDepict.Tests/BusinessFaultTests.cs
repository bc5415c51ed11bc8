/*
 * Integration tests that drive the business layer through the container-resolved service and its
 * cache and repeat classes against a live database. Each test seeds its own rows under fresh
 * GUID-based keys and removes them in a finally block, so runs do not collide. The ImportRows
 * helper runs the fixed import order: stage with Import, then ImportCommit, then
 * HandleAfterImportCompleted. Some tests set private fields or read static state by reflection, or
 * write raw SQL, to build cases the service calls cannot reach. Cache classes persist across tests
 * through the shared container, so tests that seed holder rows call Update again after cleanup.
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
    /// Rules of the managers and startables of RelationshipDepict.Business that were once wrong, each checked
    /// against MariaDB on 127.0.0.1 through the program's container.
    /// </summary>
    public class BusinessFaultTests
    {
        /// <summary>
        /// Initialises the container on first use and returns the resolved service. Tests that only
        /// need other container types call it just for this setup.
        /// </summary>
        private static IRelationshipDepict Service()
        {
            // Init runs only while no container exists, so every test after the first reuses the
            // same container and whatever it has already resolved.
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            return Container.Resolve<IRelationshipDepict>();
        }

        /// <summary>
        /// Stamps every row with one new import number and the given task id, and fills an Id only
        /// where none is set. The whole list is sent as one protobuf payload, committed, and then
        /// passed to after-import handling. The returned state comes from the commit, before the
        /// after-import step runs.
        /// </summary>
        private static ImportState ImportRows(IRelationshipDepict service, string taskId, IEnumerable<ImportBase> rows)
        {
            var importNo = Guid.NewGuid().ToString();
            var list = rows.ToList();
            foreach (var row in list)
            {
                // The null-coalescing keeps an Id the caller set beforehand, so a row can keep a
                // known identity through the import.
                row.Id = row.Id ?? Guid.NewGuid().ToString();
                // The row objects are changed in place. Callers can therefore read ImportNo back
                // afterwards, as the handler test does with its finished bill.
                row.ImportNo = importNo;
                row.TaskId = taskId;
            }
            service.Import(importNo, SerializeHelp.ProtobufSerializer(list));
            // Commit must follow Import for the same number. Its counts are captured here, before
            // the after-import handling below.
            var state = service.ImportCommit(importNo);
            service.HandleAfterImportCompleted(new List<string> { importNo });
            return state;
        }

        [Fact]
        public void BaseStationRowsCountedAsRepeatsAreNotStored()
        {
            var service = Service();
            // "J" plus the first 10 hex characters of a new GUID gives a code unique to this run,
            // so older stored stations cannot raise the counts.
            var code = "J" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // A factory rather than one shared instance, because ImportRows writes Id into each
            // row. Two references to one object would share a single Id and would not be two rows.
            Func<BaseStationCodeDataDto> row = () => new BaseStationCodeDataDto { Code = code, Name = "重复基站", AreaCode = "0999", Longitude = "100.1", Latitude = "30.2" };
            try
            {
                // An empty task id imports the stations with no task attached.
                var first = ImportRows(service, "", new List<ImportBase> { row(), row() });
                Assert.Equal(1, first.InsertCount);
                Assert.Equal(1, first.RepeatCount);
                var again = ImportRows(service, "", new List<ImportBase> { row() });
                Assert.Equal(0, again.InsertCount);
                Assert.Single(service.GetBaseStationCodeInfoList(code, 0, 50, 0));
            }
            finally
            {
                // Deletes every station found for the code, so cleanup still works if an assertion
                // failed after extra rows were stored.
                foreach (var station in service.GetBaseStationCodeInfoList(code, 0, 50, 0))
                {
                    service.DeleteBaseStationCode(station.Id);
                }
            }
        }

        [Fact]
        public void ImportStillOpenKeepsItsRowsWhenBankAndPhoneImportsFinish()
        {
            var service = Service();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-8" });
            // Random.Next excludes its upper bound, so this yields a nine-digit number from
            // 910000000 to 999999998.
            var number = "9" + new Random().Next(10000000, 99999999);
            var open = Guid.NewGuid().ToString();
            // Staged only. Its commit is deferred until after the bank and phone imports have
            // finished below.
            service.Import(open, SerializeHelp.ProtobufSerializer(new List<ImportBase>
            {
                new TeFuHaoDataDto { Id = Guid.NewGuid().ToString(), ImportNo = open, TaskId = "", Number = number, CompanyName = "测试公司", Type = "客服" }
            }));
            try
            {
                // A fixed timestamp keeps the rows independent of the clock running the test.
                var day = new DateTime(2024, 5, 1, 9, 0, 0);
                ImportRows(service, task, new List<ImportBase> { new BankBillDataDto { AccountNumber = "6222000011118888", BankCardNumber = "6222000011118888", MasterAccount = "6222000011118888",
                    OtherAccountNumber = "6222000033338888", TradeMoney = 100, MoneyCNY = 100, InIdentifying = "进", TradeDate = day, EqualHash = 31, NoTimeEqualHash = 31, Currency = "CNY" } });
                ImportRows(service, task, new List<ImportBase> { new MobileDataDto { PhoneNO = "13800000088", OtherPhoneNO = "13900000088", CallDirection = "主叫", CallDate = day, TalkTime = 60, EqualHash = 32 } });
                // The assertion is made after both other imports completed, so their after-import
                // handling has already run while this import was still open.
                Assert.Equal(1, service.ImportCommit(open).InsertCount);
            }
            finally
            {
                // Cleanup finds the special-number rows by the random number and deletes each one,
                // then the archive.
                foreach (var special in service.GetTeFuHaoInfoList(number, 0, 50, 0))
                {
                    service.DeleteTeFuHaoInfo(special.Id);
                }
                service.DeleteSurveyArchive(task);
            }
        }

        [Fact]
        public void BankImportsStagedTogetherEachCommitTheirOwnRows()
        {
            var service = Service();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-11" });
            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
            // Builds one bill per hash, with TradeMoney, MoneyCNY and both hashes set to that
            // value, so every staged bill differs. The cast makes the list a List<ImportBase> like
            // the helper's payload.
            Action<string, int[]> stage = (importNo, hashes) => service.Import(importNo, SerializeHelp.ProtobufSerializer(hashes.Select(hash => (ImportBase)new BankBillDataDto
            {
                Id = Guid.NewGuid().ToString(), ImportNo = importNo, TaskId = task, AccountNumber = "6222000011117777", BankCardNumber = "6222000011117777", MasterAccount = "6222000011117777",
                OtherAccountNumber = "6222000033337777", TradeMoney = hash, MoneyCNY = hash, InIdentifying = "进", TradeDate = new DateTime(2024, 5, 1, 9, 0, 0), EqualHash = hash, NoTimeEqualHash = hash, Currency = "CNY"
            }).ToList()));
            try
            {
                stage(first, new[] { 41, 42 });
                stage(second, new[] { 43 });
                Assert.Equal(2, service.ImportCommit(first).InsertCount);
                Assert.Equal(1, service.ImportCommit(second).InsertCount);
                // After-import handling runs once for both numbers, after both commits.
                service.HandleAfterImportCompleted(new List<string> { first, second });
            }
            finally
            {
                service.DeleteSurveyArchive(task);
            }
        }

        [Fact]
        public void ImportHandlerIsReleasedWhenItsImportIsCancelledOrFinished()
        {
            var service = Service();
            // The cast to the non-generic IDictionary lets Contains be used without knowing the
            // map's generic key and value types.
            var handlers = (System.Collections.IDictionary)typeof(Business.ImportProcessFactory).GetField("Handlers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-12" });
            Func<BankBillDataDto> bill = () => new BankBillDataDto { AccountNumber = "6222000011116666", BankCardNumber = "6222000011116666", MasterAccount = "6222000011116666",
                OtherAccountNumber = "6222000033336666", TradeMoney = 100, MoneyCNY = 100, InIdentifying = "进", TradeDate = new DateTime(2024, 5, 1, 9, 0, 0), EqualHash = 51, NoTimeEqualHash = 51, Currency = "CNY" };
            // The finished bill gets its Id, ImportNo and TaskId from ImportRows. The cancelled
            // bill bypasses the helper, so they are set by hand here.
            var finished = bill();
            var cancelled = bill();
            cancelled.Id = Guid.NewGuid().ToString();
            cancelled.ImportNo = Guid.NewGuid().ToString();
            cancelled.TaskId = task;
            try
            {
                ImportRows(service, task, new List<ImportBase> { finished });
                // finished.ImportNo holds the number the helper wrote into the object during the
                // import.
                Assert.False(handlers.Contains(finished.ImportNo));
                service.Import(cancelled.ImportNo, SerializeHelp.ProtobufSerializer(new List<ImportBase> { cancelled }));
                // Rollback replaces commit, so the cancelled import never reaches ImportCommit or
                // after-import handling.
                service.ImportRollback(cancelled.ImportNo);
                Assert.False(handlers.Contains(cancelled.ImportNo));
            }
            finally
            {
                service.DeleteSurveyArchive(task);
            }
        }

        /// <summary>
        /// Builds an in-memory bank bill, never stored, whose master and own account are the same.
        /// Each bill has task "t", amount 1000, the given direction and the given date. Repeat
        /// tests pair a bill with a mirror whose accounts are swapped and whose direction is
        /// flipped.
        /// </summary>
        private static BankCardDetailsDto Bill(string master, string other, int direction, DateTime date)
        {
            return new BankCardDetailsDto
            {
                Id = Guid.NewGuid().ToString(), TaskId = "t", MasterAccount = master, AccountNumber = master, OtherAccountNumber = other,
                TradeDirection = direction, TradeMoney = 1000, TradeDate = date
            };
        }

        [Fact]
        public void RepeatPairingRejectsAnEarlierBillOutsideTheWindow()
        {
            // Called only so the container exists before Resolve.
            Service();
            var repeat = Container.Resolve<Business.BillRepeatStarable>();
            // A window of one hour, as BillRepeatHandle(taskId, importNos) would set it from the
            // setting.
            typeof(Business.BillRepeatStarable).GetField("timeSecondOffset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(repeat, 3600.0);
            var at = new DateTime(2024, 5, 1, 12, 0, 0);
            var imported = Bill("A", "B", 1, at);
            // The earlier mirror, 50 minutes before the import, is nearer than the later one and
            // within the window, so it is paired.
            var near = Bill("B", "A", 0, at.AddMinutes(-50));
            var later = Bill("B", "A", 0, at.AddMinutes(55));
            // In seconds, the near mirror lies 3000 before the import and the later one 3300
            // after, both under 3600. Exactly one pair comes back, and its TargetId is the near
            // bill. The imported bill also appears in the candidate list but is not paired with
            // itself.
            Assert.Equal(near.Id, Assert.Single(repeat.BillRepeatHandle(new List<BankCardDetailsDto> { imported }, new List<BankCardDetailsDto> { imported, near, later })).TargetId);

            // With imports three hours either side, the task range covers bills 70 minutes before
            // and 80 minutes after the middle import; both lie outside its one-hour window.
            var fresh = Container.Resolve<Business.BillRepeatStarable>();
            // The window is set again on the instance this Resolve returns, so this case does not
            // depend on the state of the previous one.
            typeof(Business.BillRepeatStarable).GetField("timeSecondOffset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(fresh, 3600.0);
            // The outer imports run C to D with no D to C bill among the candidates, so they have
            // nothing to pair with. Imports at 09:00, 12:00 and 15:00 span six hours.
            var imports = new List<BankCardDetailsDto> { Bill("C", "D", 1, at.AddHours(-3)), imported, Bill("C", "D", 1, at.AddHours(3)) };
            var far = Bill("B", "A", 0, at.AddMinutes(-70));
            var farther = Bill("B", "A", 0, at.AddMinutes(80));
            // The far mirror is 4200 seconds before 12:00 and the farther one 4800 seconds after,
            // both over 3600, so no pair is returned.
            Assert.Empty(fresh.BillRepeatHandle(imports, imports.Concat(new[] { far, farther }).ToList()));
        }

        [Fact]
        public void TagStartableTitlesAccountsByHolderNameAndOwnAccountsFirst()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var tags = Container.Resolve<Business.CacheTagsStartable>();
            var task = Guid.NewGuid().ToString();
            // Every bill has own account "A" and the same holder name. Only the counterpart
            // varies: a company-like name, a person's name, no name, ten Latin letters, and the
            // own account "A" itself.
            Func<string, string, BankCardDetailsDto> bill = (other, otherName) => new BankCardDetailsDto
            {
                AccountNumber = "A", BankCardNumber = "A", AccountName = "财付通支付科技有限公司", OtherAccountNumber = other, OtherAccountName = otherName
            };
            try
            {
                // An empty bill list gives 0 and the five bills give 1. The tests pin only these
                // return values.
                Assert.Equal(0, tags.AddTagHandle(1, task, "", new List<BankCardDetailsDto>()));
                Assert.Equal(1, tags.AddTagHandle(1, task, "", new List<BankCardDetailsDto>
                {
                    bill("B", "某某贸易有限公司"), bill("C", "李四"), bill("D", null), bill("E", "ABCDEFGHIJ"), bill("A", "李四")
                }));
                // A keyword beats "公司"; a counterpart that is also an own account keeps the own title.
                Assert.Equal(new[] { "A" }, service.GetBusTagValueByTitle(task, "8f3cadd8-d35e-4e36-8b54-6fe254c3daba"));
                // The title ids are passed as they stand. B, C, D and E each land under a
                // different title, so a null name and a Latin-letter name are not filed with the
                // person's name.
                Assert.Equal(new[] { "B" }, service.GetBusTagValueByTitle(task, "2e7919e7-064c-421f-a27d-b68f61a00da0"));
                Assert.Equal(new[] { "C" }, service.GetBusTagValueByTitle(task, "200859ec-d3cd-11eb-89dd-6c4b901b54b2"));
                Assert.Equal(new[] { "D" }, service.GetBusTagValueByTitle(task, "c1669aed-ea8c-11eb-902b-002324eecd67"));
                Assert.Equal(new[] { "E" }, service.GetBusTagValueByTitle(task, "fcea0ff9-d3cc-11eb-89dd-6c4b901b54b2"));
            }
            finally
            {
                // Removes the tag rows written for the random task id.
                db.SqlDapper.ExecuteCommand("delete from t_rs_tag_aply where Taskid=@Task", new { Task = task });
            }
        }

        [Fact]
        public void AccountHolderCacheLooksUpCardNumberThenAccountThenIdCardAndPrefersANamedRow()
        {
            Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var holders = Container.Resolve<Business.CacheBankCardUserInfoStartable>();
            // Twelve hex characters shared by three prefixed keys, so the account, card and id
            // card values never equal each other or older rows.
            var key = Guid.NewGuid().ToString("N").Substring(0, 12);
            string account = "ACC" + key, card = "CARD" + key, idCard = "ID" + key;
            Action<string, string, string, string> row = (acc, cardNumber, name, cardNo) => db.SqlDapper.ExecuteCommand(
                "insert into t_rs_bankcarduserinfo (Id, Account, Bankcardnumber, Accountname, Cardno, Source) values (@Id, @Acc, @Card, @Name, @CardNo, 2)",
                new { Id = Guid.NewGuid().ToString(), Acc = acc, Card = cardNumber, Name = name, CardNo = cardNo });
            try
            {
                row(account, card, "张三", idCard);
                // This row's Account equals the first row's card number and names a different
                // holder. Looking up the card must still return the first row, so the card-number
                // match is taken before the account match.
                row(card, "", "李四", null);
                // A second row for the same account with no name. Both rows are listed by account,
                // but the single lookup must return the named one.
                row(account, "", null, null);
                // The rows were written past the cache, so Update reloads it before any lookup.
                holders.Update();

                Assert.Equal("张三", holders.GetBankCardUserInfoDto(card).AccountName);
                Assert.Equal(2, holders.GetBankCardUserInfoDtoList(account).Count);
                Assert.Equal("张三", holders.GetBankCardUserInfoDto(account).AccountName);
                Assert.Null(holders.GetBankCardUserInfoDto("NONE" + key));
                // With no card or account match, the second argument is matched against Cardno and
                // finds the first row.
                Assert.Equal("张三", holders.GetBankCardUserInfoDto("NONE" + key, idCard).AccountName);
            }
            finally
            {
                // Every seeded row has Account equal to either the account or the card key, so
                // this deletes all three. Update then drops them from the cache for later tests.
                db.SqlDapper.ExecuteCommand("delete from t_rs_bankcarduserinfo where Account in @Keys", new { Keys = new[] { account, card } });
                holders.Update();
            }
        }

        [Fact]
        public void BillCacheMergesByIdAndSeparatesRepeatedAndDeletedBills()
        {
            Service();
            var bills = Container.Resolve<Business.CacheBillStartable>();
            var task = Guid.NewGuid().ToString();
            var first = new BankCardDetailsDto { Id = Guid.NewGuid().ToString(), TaskId = task, MasterAccount = "A", Remark = "old" };
            var second = new BankCardDetailsDto { Id = Guid.NewGuid().ToString(), TaskId = task, MasterAccount = "A" };
            try
            {
                // Assert.Empty throws on null, so an unknown task must yield an empty collection,
                // not null.
                Assert.Empty(bills.GetTaskAllBANKBills(task));
                bills.UpdateBankBills(task, new List<BankCardDetailsDto> { first, second });
                // A bill with an Id already cached replaces the cached bill instead of being
                // added. The count stays 2 and the Remark becomes "new".
                bills.UpdateBankBills(task, new List<BankCardDetailsDto> { new BankCardDetailsDto { Id = first.Id, TaskId = task, MasterAccount = "A", Remark = "new" } });
                Assert.Equal(2, bills.GetTaskAllBANKBills(task).Count);
                Assert.Equal("new", bills.GetTaskAllBANKBills(task).Single(b => b.Id == first.Id).Remark);

                // Flagging the second bill as repeated with value 1 moves it out of the all-bills
                // list and into the repeat list.
                bills.UpdateBankBillIsReapt(task, new List<string> { second.Id }, 1);
                Assert.Equal(first.Id, Assert.Single(bills.GetTaskAllBANKBills(task)).Id);
                Assert.Equal(second.Id, Assert.Single(bills.GetTaskAllRepeatBills(task)).Id);

                bills.DeleteBankBills(task, new List<string> { first.Id });
                Assert.Empty(bills.GetTaskAllBANKBills(task));
            }
            finally
            {
                // Cleanup call for the task, made with an empty id list.
                bills.DeleteBankBills(task, new List<string>());
            }
        }

        [Fact]
        public void FirstPageTotalsOfBankAndPhoneDataCountOnlyTheTask()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            string task = Guid.NewGuid().ToString(), other = Guid.NewGuid().ToString();
            // The table name is joined from the fixed literals below. Only the values are bound as
            // parameters.
            Action<string, string> row = (table, taskId) => db.SqlDapper.ExecuteCommand(
                "insert into " + table + " (Id, Taskid) values (@Id, @Task)", new { Id = Guid.NewGuid().ToString(), Task = taskId });
            try
            {
                row("t_rs_bankcarddetails", task);
                row("t_rs_bankcarddetails", task);
                row("t_rs_bankcarddetails", other);
                row("t_rs_phonedetails", task);
                row("t_rs_phonedetails", other);
                Assert.Equal(2, service.GetAllBankData(task, null).Count);
                Assert.Equal(1, service.GetAllPhoneData(task).Count);
            }
            finally
            {
                db.SqlDapper.ExecuteCommand("delete from t_rs_bankcarddetails where Taskid in @Tasks", new { Tasks = new[] { task, other } });
                db.SqlDapper.ExecuteCommand("delete from t_rs_phonedetails where Taskid in @Tasks", new { Tasks = new[] { task, other } });
            }
        }

        [Fact]
        public void AccountHolderIsListedByItsFieldAndLeavesTheCacheWhenDeletedAlone()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var holders = Container.Resolve<Business.CacheBankCardUserInfoStartable>();
            var account = "ACC" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var id = Guid.NewGuid().ToString();
            db.SqlDapper.ExecuteCommand("insert into t_rs_bankcarduserinfo (Id, Account, Bankcardnumber, Accountname, Source, Createtime) values (@Id, @Acc, '', '张三', 1, now())",
                new { Id = id, Acc = account });
            try
            {
                holders.Update();
                Assert.Equal(id, Assert.Single(service.GetBankAccountInfoList(account, "Account", 0, 50)).Id);
                Assert.Empty(service.GetBankAccountInfoList(account, "Cardno", 0, 50));
                Assert.NotNull(service.GetBankAccountInfoByAccount(account));
                // DeleteBankAccountInfo returns true for the existing id. The null lookup that
                // follows shows the cache dropped the entry itself.
                Assert.True(service.DeleteBankAccountInfo(id));
                Assert.Null(service.GetBankAccountInfoByAccount(account));
            }
            finally
            {
                db.SqlDapper.ExecuteCommand("delete from t_rs_bankcarduserinfo where Account=@Acc", new { Acc = account });
                holders.Update();
            }
        }

        [Fact]
        public void AccountHoldersAreDrawnFromBillsWithoutACounterpart()
        {
            Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var holders = Container.Resolve<Business.CacheBankCardUserInfoStartable>();
            var account = "ACC" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var bill = new BankCardDetailsDto { Id = Guid.NewGuid().ToString(), TaskId = "t", MasterAccount = account, AccountNumber = account, AccountName = "张三" };
            try
            {
                holders.BankCardUserInfoExtrationHandle("t", new List<BankCardDetailsDto> { bill, new BankCardDetailsDto { Id = Guid.NewGuid().ToString(), TaskId = "t", OtherAccountNumber = account } });
                Assert.Equal("张三", holders.GetBankCardUserInfoDto(account).AccountName);
            }
            finally
            {
                // Removes the holder rows extraction stored for the account and reloads the cache.
                db.SqlDapper.ExecuteCommand("delete from t_rs_bankcarduserinfo where Account=@Acc", new { Acc = account });
                holders.Update();
            }
        }

        [Fact]
        public void AccountOpeningRowWithACardReplacesTheRecordsItSupersedesAndKeepsTheOneItRewrites()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var holders = Container.Resolve<Business.CacheBankCardUserInfoStartable>();
            var key = Guid.NewGuid().ToString("N").Substring(0, 12);
            string account = "ACC" + key, card = "CARD" + key;
            Func<string, string, string, OpenAccountDataDto> open = (acc, cardNumber, name) => new OpenAccountDataDto { Account = acc, BankCardNumber = cardNumber, AccountName = name, Source = 1, CreateDate = DateTime.Now };
            Func<string, List<string>> names = acc => db.SqlDapper.GetModelList<string>("select Accountname from t_rs_bankcarduserinfo where Account=@Acc", new { Acc = acc });
            try
            {
                // Two rows for one account in one import, one without a card and one with it,
                // leave a single stored row for the account.
                ImportRows(service, "", new List<ImportBase> { open(account, "", "Abe"), open(account, card, "Abe") });
                Assert.Single(names(account));

                // Seeds a record keyed by the card number, in both Account and Bankcardnumber, and
                // reloads the cache before the next import uses that card.
                db.SqlDapper.ExecuteCommand("insert into t_rs_bankcarduserinfo (Id, Account, Bankcardnumber, Accountname, Source) values (@Id, @Card, @Card, 'Zed', 1)", new { Id = Guid.NewGuid().ToString(), Card = card });
                holders.Update();
                ImportRows(service, "", new List<ImportBase> { open(account, card, "Zoe") });
                // After importing the card again with a new name, the account's rows include that
                // name.
                Assert.Contains("Zoe", names(account));
            }
            finally
            {
                // Deletes the rows under both keys, including the one seeded by the card number,
                // and reloads the cache.
                db.SqlDapper.ExecuteCommand("delete from t_rs_bankcarduserinfo where Account in @Keys", new { Keys = new[] { account, card } });
                holders.Update();
            }
        }

        [Fact]
        public void PersonInACompanysOrganisationCannotBeDeleted()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            string task = Guid.NewGuid().ToString(), member = Guid.NewGuid().ToString();
            db.SqlDapper.ExecuteCommand("insert into t_rs_company_organize (Id, Taskid, Companyid, Personid) values (@Id, @Task, @Company, @Person)",
                new { Id = Guid.NewGuid().ToString(), Task = task, Company = Guid.NewGuid().ToString(), Person = member });
            try
            {
                Assert.False(service.GetPersoneCanDelete(task, member));
                Assert.True(service.GetPersoneCanDelete(task, Guid.NewGuid().ToString()));
            }
            finally
            {
                db.SqlDapper.ExecuteCommand("delete from t_rs_company_organize where Taskid=@Task", new { Task = task });
            }
        }

        [Fact]
        public void ArchiveSavedUnderAnUnstoredIdIsAddedAndHasNoPasswordToMatch()
        {
            var service = Service();
            var id = Guid.NewGuid().ToString();
            try
            {
                Assert.Equal(id, service.SaveSurveyArchive(new SurveyArchiveDto { Id = id, Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-10" }));
                Assert.NotNull(service.GetSurveyArchive(id));
                Assert.False(service.CheckPassword(id, "any-pass"));
            }
            finally
            {
                service.DeleteSurveyArchive(id);
            }
        }

        [Fact]
        public void TemplateRequestTakesItsBaselineFromSharedTemplatesOfItsOwnType()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var id = Guid.NewGuid().ToString();
            var newest = new DateTime(2099, 1, 1);
            db.SqlDapper.ExecuteCommand("insert into t_rs_importdatatemplate (Id, Templatetype, Name, Source, Cloudversiontime) values (@Id, @Type, @Name, '云端共享', @Time)",
                new { Id = id, Type = (int)Dto.Enum.TemplateTypes.微信财付通注册模板, Name = "共享 " + id, Time = newest });
            try
            {
                // MaxCloudTime is a string, so it is compared with the default ToString form of
                // the seeded time.
                Assert.NotEqual(newest.ToString(), service.GetTemplateRequestData((int)Dto.Enum.TemplateTypes.支付宝注册模板).MaxCloudTime);
            }
            finally
            {
                service.DeleteTemplates(new List<string> { id });
            }
        }

        [Fact]
        public void CompanySavedWithTheDiagramKeepsItsIdAcrossSaves()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-9" });
            // AddRelationshipChart returns the new chart's id, used below as DiagramId and in
            // cleanup.
            var chart = service.AddRelationshipChart(new RelationshipChartDto { TaskId = task, Name = "关系图", DiagramData = "{\"Nodes\":[]}" });
            var company = new CompanyDto { Id = Guid.NewGuid().ToString(), TaskId = task, Name = "某某公司" };
            var update = new UpdateDiagramDto
            {
                TaskId = task, DiagramId = chart, DiagramData = "{\"Nodes\":[]}",
                UpdateObject = new List<RelationshipDtoBase> { company }, ObjectIds = new List<string> { company.Id }, DeleteObjectIds = new List<string>()
            };
            try
            {
                service.UpdateRSChartDiagram(update);
                service.UpdateRSChartDiagram(update);
                Assert.Equal(company.Id, Assert.Single(service.GetCompanyList(task)).Id);
                Assert.Equal("某某公司", service.GetCompany(company.Id).Name);
            }
            finally
            {
                // Company rows and the relation rows held under the chart id in Objectone are
                // deleted by SQL before the chart and the archive are removed.
                db.SqlDapper.ExecuteCommand("delete from t_rs_company where Taskid=@Task", new { Task = task });
                db.SqlDapper.ExecuteCommand("delete from t_rs_object_relation where Objectone=@Chart", new { Chart = chart });
                service.DeleteRSChart(chart);
                service.DeleteSurveyArchive(task);
            }
        }

        [Fact]
        public void ManualRelationshipDeletedFromAChartIsRemovedUnlessAnotherChartHoldsIt()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-10" });
            var chart = service.AddRelationshipChart(new RelationshipChartDto { TaskId = task, Name = "关系图", DiagramData = "{\"Nodes\":[]}" });
            var other = service.AddRelationshipChart(new RelationshipChartDto { TaskId = task, Name = "关系图二", DiagramData = "{\"Nodes\":[]}" });
            Func<ManualRelationshipDto> link = () => new ManualRelationshipDto { Id = Guid.NewGuid().ToString(), TaskId = task, Type = "手工", CreateTime = DateTime.Now, ModifyTime = DateTime.Now };
            var unlinked = link();
            var shared = link();
            Func<string, List<RelationshipDtoBase>, List<string>, List<string>, UpdateDiagramDto> update = (id, updates, ids, deletes) => new UpdateDiagramDto
            {
                TaskId = task, DiagramId = id, DiagramData = "{\"Nodes\":[]}", UpdateObject = updates, ObjectIds = ids, DeleteObjectIds = deletes
            };
            try
            {
                // one link no chart relates to, one that the other chart holds
                db.Add(new Data.t_rs_manualrelationship { Id = unlinked.Id, Taskid = task, Type = "手工", Createtime = DateTime.Now, Modifytime = DateTime.Now });
                // The other chart's update stores the shared link and lists its id in ObjectIds,
                // which relates it to that chart.
                service.UpdateRSChartDiagram(update(other, new List<RelationshipDtoBase> { shared }, new List<string> { shared.Id }, new List<string>()));
                // The first chart asks to delete both links. Only the unlinked one may go.
                service.UpdateRSChartDiagram(update(chart, new List<RelationshipDtoBase>(), new List<string>(), new List<string> { unlinked.Id, shared.Id }));
                var left = db.SqlDapper.GetModelList<Data.t_rs_manualrelationship>("select * from t_rs_manualrelationship where Taskid=@Task", new { Task = task });
                Assert.Equal(shared.Id, Assert.Single(left).Id);
            }
            finally
            {
                db.SqlDapper.ExecuteCommand("delete from t_rs_manualrelationship where Taskid=@Task", new { Task = task });
                // Relation rows for both charts are cleared before the charts and the archive are
                // deleted.
                db.SqlDapper.ExecuteCommand("delete from t_rs_object_relation where Objectone in (@Chart, @Other)", new { Chart = chart, Other = other });
                service.DeleteRSChart(chart);
                service.DeleteRSChart(other);
                service.DeleteSurveyArchive(task);
            }
        }

        [Fact]
        public void PhoneAndCardListsGiveEachNumberOnlyItsOwnPersons()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var task = Guid.NewGuid().ToString();
            // Three inserts go as one command: the number row, marked followed, a person with the
            // given Pkey, and an element linking them by PHONE or ACCOUNT type. It returns the
            // number row's id.
            Func<string, string, string, string> number = (table, hm, pkey) =>
            {
                var id = Guid.NewGuid().ToString();
                var column = table == "t_rs_phone" ? "Hm" : "Accountnumber";
                db.SqlDapper.ExecuteCommand("insert into " + table + " (Id, Taskid, Isfollow, " + column + ") values (@Id, @Task, 1, @Hm); insert into t_rs_person (Id, Taskid, Pkey) values (@Person, @Task, @Pkey);"
                    + "insert into t_rs_person_element (Id, Taskid, Personid, Elementtype, Elementid) values (@Element, @Task, @Person, @Type, @Id)",
                    new { Id = id, Task = task, Hm = hm, Person = Guid.NewGuid().ToString(), Pkey = pkey, Element = Guid.NewGuid().ToString(), Type = table == "t_rs_phone" ? "PHONE" : "ACCOUNT" });
                return id;
            };
            try
            {
                // Only the phone row ids are kept, because GetPhoneList takes those ids. Card rows
                // are found through the task.
                var ids = new List<string> { number("t_rs_phone", "13800000071", "张三"), number("t_rs_phone", "13800000072", "李四") };
                number("t_rs_bankcard", "6222000011110071", "张三");
                number("t_rs_bankcard", "6222000011110072", "李四");
                // Results are sorted before comparing, so the order the service returns does not
                // matter.
                Assert.Equal(new[] { "13800000071 张三", "13800000072 李四" }, service.GetPhoneList(task, ids).Select(p => p.PhoneNo + " " + p.PhoneUser).OrderBy(p => p));
                Assert.Equal(new[] { "13800000071 张三", "13800000072 李四" },
                    service.GetPhoneListByPhons(task, new List<string> { "13800000071", "13800000072" }).Select(p => p.PhoneNo + " " + p.PhoneUser).OrderBy(p => p));
                Assert.Equal(new[] { "6222000011110071 张三", "6222000011110072 李四" }, service.GetTargetObject(task).BankCards.Select(c => c.AccountNumber + " " + c.BankCardUser).OrderBy(c => c));
            }
            finally
            {
                // Deletes every seeded table by the random task id.
                foreach (var table in new[] { "t_rs_phone", "t_rs_bankcard", "t_rs_person", "t_rs_person_element" })
                {
                    db.SqlDapper.ExecuteCommand("delete from " + table + " where Taskid=@Task", new { Task = task });
                }
            }
        }

        [Fact]
        public void BaseDataEditsKeepTheStoredCreationTime()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            // A seven-digit code from 9100000 to 9999998, shared by all five rows.
            var code = "9" + new Random().Next(100000, 999999);
            var saves = new Dictionary<string, Func<string, string>>
            {
                { "t_rs_tfh", id => service.SaveTeFuHaoInfo(new TeFuHaoInfoDto { Id = id, Number = code, CompanyName = "测试公司" }) },
                { "t_rs_ctqh", id => service.SaveAreaCodeInfo(new AreaCodeDto { Id = id, AreaCode = code, AreaName = "测试市", CodeType = 1 }) },
                { "t_rs_jzm", id => service.SaveBaseStationCode(new JZMDto { Id = id, Code = code, Name = "测试基站" }) },
                { "t_rs_sjzt", id => service.SaveCallAttribution(new CallAttributionDto { Id = id, ZT = code, SM = "移动" }) },
                { "t_rs_bankcardattribution", id => service.SaveBankAttribution(new BankAttributionDto { Id = id, Attribution = code, BankName = "测试银行" }) }
            };
            // Each save runs once with a null Id, which creates a row. The returned value is used
            // as that row's id.
            var ids = saves.ToDictionary(s => s.Key, s => s.Value(null));
            try
            {
                var created = new DateTime(2020, 1, 2, 3, 4, 5);
                foreach (var row in ids)
                {
                    // Backdates the row to a known time so that any overwrite on the following
                    // save would show.
                    db.SqlDapper.ExecuteCommand("update " + row.Key + " set Createtime=@Created where Id=@Id", new { Created = created, Id = row.Value });
                    saves[row.Key](row.Value);
                }
                // Assert.All checks every table and reports each one that fails.
                Assert.All(ids, row => Assert.Equal(created, db.SqlDapper.GetValue<DateTime>("select Createtime from " + row.Key + " where Id=@Id", new { Id = row.Value })));
            }
            finally
            {
                foreach (var row in ids)
                {
                    db.SqlDapper.ExecuteCommand("delete from " + row.Key + " where Id=@Id", new { Id = row.Value });
                }
            }
        }

        [Fact]
        public void FollowedCardIsListedOnceWithItsNamedHolder()
        {
            var service = Service();
            var db = Container.Resolve<Data.IMysqlDb>();
            var task = Guid.NewGuid().ToString();
            var account = "ACC" + Guid.NewGuid().ToString("N").Substring(0, 12);
            db.SqlDapper.ExecuteCommand("insert into t_rs_bankcard (Id, Taskid, Isfollow, Accountnumber) values (@Id, @Task, 1, @Acc);"
                + "insert into t_rs_bankcarduserinfo (Id, Account, Bankcardnumber, Accountname) values (@Named, @Acc, '', '张三'), (@Other, @Acc, 'CARD', null)",
                new { Id = Guid.NewGuid().ToString(), Task = task, Acc = account, Named = Guid.NewGuid().ToString(), Other = Guid.NewGuid().ToString() });
            try
            {
                Assert.Equal("张三", Assert.Single(service.GetTargetObject(task).BankCards).AccountName);
            }
            finally
            {
                // One command removes both the card row and the account's holder rows.
                db.SqlDapper.ExecuteCommand("delete from t_rs_bankcard where Taskid=@Task; delete from t_rs_bankcarduserinfo where Account=@Acc", new { Task = task, Acc = account });
            }
        }
    }
}
