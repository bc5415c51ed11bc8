/*
 * Drives the service behind the analysis screens end to end: each test makes its own survey
 * archive, imports bills for it through Import, then runs the screens' queries and checks counts
 * and sums worked out by hand from the imported rows. The service comes from one process-wide
 * container that Service sets up on first use. Queries only see rows after the three import calls
 * in Import have run. Each test deletes what it made in a finally block, so a failed assertion
 * still leaves the database without the test's archive.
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
    /// The analysis screens' (RelationshipDepict.Analysis) queries on IRelationshipDepict, on bills the test imports, against
    /// MariaDB on 127.0.0.1. Bank-bill imports running side by side disturb each other's after-import
    /// work, so this class runs in BusinessTests' collection, one test at a time with it.
    /// </summary>
    [Collection("Test collection for RelationshipDepict.Tests.BusinessTests")]
    public class AnalysisServiceTests
    {
        /// <summary>
        /// A is the main card. B pays into both A and D, and C receives A's outgoing transfer. D is
        /// the second card chosen in the two-account queries.
        /// </summary>
        private const string A = "6222100011112222", B = "6222100033334444", C = "6222100055556666", D = "6222100077778888";

        /// <summary>
        /// Container.Current is shared by every test in the process, so only the first call
        /// initialises it and later tests reuse it.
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
        /// Every row gets a fresh Id, the shared import number and the task. The serialized rows
        /// are then imported, committed and put through after-import handling, in that order.
        /// </summary>
        private static void Import(IRelationshipDepict service, string taskId, List<ImportBase> rows)
        {
            var importNo = Guid.NewGuid().ToString();
            rows.ForEach(r => { r.Id = Guid.NewGuid().ToString(); r.ImportNo = importNo; r.TaskId = taskId; });
            service.Import(importNo, SerializeHelp.ProtobufSerializer(rows));
            service.ImportCommit(importNo);
            service.HandleAfterImportCompleted(new List<string> { importNo });
        }

        /// <summary>
        /// An inward bill gets TradeDirection false and InIdentifying 进. The one hash is used as
        /// both EqualHash and NoTimeEqualHash, so each call passes its own value to keep the rows
        /// apart.
        /// </summary>
        private static BankBillDataDto Bill(string account, string other, double money, bool inward, DateTime date, int hash, string cash = "转账")
        {
            return new BankBillDataDto
            {
                CashIdentifying = cash,
                AccountNumber = account, BankCardNumber = account, MasterAccount = account, AccountName = "赵一",
                OtherAccountNumber = other, OtherAccountName = "钱二",
                TradeMoney = money, MoneyCNY = money, TradeDirection = !inward, InIdentifying = inward ? "进" : "出",
                TradeDate = date, EqualHash = hash, NoTimeEqualHash = hash, Currency = "CNY", CreateTime = DateTime.Now
            };
        }

        [Fact]
        public void BankBillsAreFilteredAndCounterpartsCounted()
        {
            var service = Service();
            // The Guid in the name gives each run its own archive.
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-2" });
            try
            {
                var day = new DateTime(2024, 5, 1, 10, 0, 0);
                // A has four bills: 1000 in from B, 950 out to C half an hour later, 50 in from B
                // the next day, and a 200 cash withdrawal with no counterpart. D has only 10 in
                // from B.
                Import(service, taskId, new List<ImportBase>
                {
                    Bill(A, B, 1000, true, day, 4101),
                    Bill(A, C, 950, false, day.AddMinutes(30), 4102),
                    Bill(A, B, 50, true, day.AddDays(1), 4103),
                    Bill(D, B, 10, true, day.AddDays(2), 4104),
                    Bill(A, "", 200, false, day.AddDays(3), 4105, "取现"),
                });

                // "none" was never imported, so only A's archive comes back.
                Assert.Equal(A, service.GetBankCardArchives(taskId, new List<string> { A, "none" }).Single().AccountNumber);

                var search = new BankCardDetailsSearchDto { TaskId = taskId, AccountList = new List<string> { A } };
                // All four of A's bills are returned, and the cash withdrawal is the only one the
                // cash flow list returns.
                Assert.Equal(4, service.GetBankCardDetailsByFilter(search).Count);
                Assert.Equal(200, service.GetCashInOutBankFlowList(search).Single().TradeMoney);
                search.OtherNumberList = new List<string> { B };
                // Limiting the counterpart to B leaves the 1000 and the 50.
                Assert.Equal(2, service.GetBankCardDetailsByFilter(search).Count);
                search.StartMoney = 100;
                // A floor of 100 drops the 50.
                Assert.Equal(1000, service.GetBankCardDetailsByFilter(search).Single().TradeMoney);
                search.StartMoney = null;
                // StartMoney is cleared first so only the date filter applies. Starting at 11:00
                // on day drops the 1000 made at 10:00 and keeps the 50 from the next day.
                search.BeginDate = day.AddHours(1);
                Assert.Equal(50, service.GetBankCardDetailsByFilter(search).Single().TradeMoney);

                var counterparts = service.GetBankCardStatistics(new BankRelationSearchDto { TaskId = taskId, BankCodeList = new List<string> { A } });
                var withB = counterparts.Single(c => c.AccountNumber == B);
                // Two trades from B: 1000 + 50 = 1050.
                Assert.Equal(2, withB.TradeNumber);
                Assert.Equal(1050m, withB.TrandInMoney);
                Assert.Equal(950m, counterparts.Single(c => c.AccountNumber == C).TrandOutMoney);

                // B traded with both chosen accounts: one row per pair, one merged row for the
                // source-and-destination view.
                var both = new OtherStaticsByAccountSearchDto { TaskId = taskId, AccountList = new List<string> { A, D } };
                Assert.Equal(2, service.GetOtherStaticsByAccount(both).Count(c => c.AccountNumber == B));
                var merged = service.GetAccountNumberInAndOutStatics(both).Single(c => c.AccountNumber == B);
                // The merged row adds D's bill: 1000 + 50 + 10 = 1060 over three trades.
                Assert.Equal(3, merged.TradeNumber);
                Assert.Equal(1060m, merged.TrandInMoney);

                var personId = Guid.NewGuid().ToString();
                // The person is linked to card A and one phone through the element list, which the
                // counts below follow.
                service.SavePerson(new PersonDto
                {
                    Id = personId, TaskId = taskId, Name = "赵一", IDCard = "110101199001011234", DisplayIconList = new List<AttachDto>(),
                    ElementList = new List<ElementDto> { new ElementDto { EType = "ACCOUNT", EValue = A }, new ElementDto { EType = "PHONE", EValue = "13800001111" } }
                });
                Assert.Equal(personId, service.GetPersonArchives(taskId, new List<string> { "赵一" }).Single().Id);
                var person = service.GetPersonStatic(taskId, new List<string> { "赵一" }).Single();
                Assert.Equal(1, person.CardNumber);
                Assert.Equal(1, person.PhoneNumber);
                // A's four bills. Net money is in 1050 minus out 950 + 200 = 1150, giving -100.
                Assert.Equal(4, person.TradeAllCount);
                Assert.Equal(-100m, person.TradeInOutMoney);
                Assert.Equal(A, person.Children.Single().ThisNo);

                // All of A's bills fall in May, so one row comes back with Month 5. TradeMoneySum
                // counts both directions: 1000 + 950 + 50 + 200 = 2200.
                var months = service.GetBillTrendStatistics(new BillTrendSearchDto { TaskId = taskId, Cards = new List<string> { A }, Type = 2 });
                Assert.Equal(5, months.Single().Month);
                Assert.Equal(1050m, months.Single().TradeInMoney);
                Assert.Equal(2200m, months.Single().TradeMoneySum);

                // 1000 in from B, 950 out to C half an hour later: 5% apart.
                var fast = new FastInOutSearcherDto { taskId = taskId, cardNos = new List<string> { A }, inOutblance = 10, inOutTimeSpan = 1, lowFilterMoney = 100 };
                // The 950 left half an hour after the 1000 came in: (1000 - 950) / 1000 = 5%. That
                // is within a balance of 10, so the pair is found.
                var found = service.GetBankBillFastInOutAnalysisForTactics(fast);
                // Both sides of the pair are listed. Childs is keyed by account, and C's entry
                // holds the 950 outgoing bill.
                Assert.Equal(new[] { B, C }, found.StaticList.Select(c => c.AccountNumber).OrderBy(c => c));
                Assert.Equal(950, found.Childs[C].Single().TradeMoney);
                // A balance of 1 is below the 5% gap, so nothing is found.
                fast.inOutblance = 1;
                Assert.Empty(service.GetBankBillFastInOutAnalysisForTactics(fast).StaticList);

                // The account screen deletes the ticked cards' bills in one call.
                service.DeleteBankBillByNumber(taskId, new List<string> { A, D });
                // After the delete, neither card has any bills left.
                Assert.Empty(service.GetBankCardDetailsByFilter(new BankCardDetailsSearchDto { TaskId = taskId, AccountList = new List<string> { A, D } }));
            }
            finally
            {
                // Account records found for the two cards that own bills are removed before the
                // archive itself.
                foreach (var account in new[] { A, D })
                {
                    var opened = service.GetBankAccountInfoByAccount(account);
                    if (opened != null) service.DeleteBankAccountInfo(opened.Id);
                }
                service.DeleteSurveyArchive(taskId);
            }
        }

        [Fact]
        public void CallsOfAPhoneAreCountedByBaseStation()
        {
            var service = Service();
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-3" });
            try
            {
                var day = new DateTime(2024, 7, 1, 9, 0, 0);
                // One phone has two calls at LAC 1, CID 2 (60 and 20 seconds, two hours apart) and
                // one 20-second call at LAC 1, CID 3 the next day.
                Import(service, taskId, new List<ImportBase>
                {
                    new MobileDataDto { PhoneNO = "13800002222", OtherPhoneNO = "13900003333", CallDirection = "主叫", CallDate = day, TalkTime = 60, LAC = "1", CID = "2", EqualHash = 4201 },
                    new MobileDataDto { PhoneNO = "13800002222", OtherPhoneNO = "13900003333", CallDirection = "被叫", CallDate = day.AddHours(2), TalkTime = 20, LAC = "1", CID = "2", EqualHash = 4202 },
                    new MobileDataDto { PhoneNO = "13800002222", OtherPhoneNO = "13900004444", CallDirection = "主叫", CallDate = day.AddDays(1), TalkTime = 20, LAC = "1", CID = "3", EqualHash = 4203 },
                });

                var stations = service.GetJzAnalysis(new JzAnalysisSearchDto { TaskId = taskId, Phone = "13800002222" });
                // Jzm joins LAC and CID with a hyphen.
                Assert.Equal(new[] { "1-2", "1-3" }, stations.Select(j => j.Jzm));
                // Two of the three calls are at 1-2, giving 66.67 at two places. Its talk time is
                // (60 + 20) / 100 of the total, which is 80.
                Assert.Equal(66.67, stations[0].CallNumberPer);
                Assert.Equal(80, stations[0].CallTimePer);
                // The children are the two calls made at 1-2.
                Assert.Equal(2, stations[0].Children.Count);
                // Starting twelve hours after the first call leaves only the next day's call, so a
                // single station comes back.
                Assert.Single(service.GetJzAnalysis(new JzAnalysisSearchDto { TaskId = taskId, Phone = "13800002222", StartDateTime = day.AddHours(12) }));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }
    }
}
