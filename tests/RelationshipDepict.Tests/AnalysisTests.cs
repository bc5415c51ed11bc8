/*
 * Each test builds its own case with NewArchive, feeds rows through Import (stage, commit, then
 * after-import handling), then queries the service or drives a view model and checks the result
 * against numbers fixed by the imported rows. Every archive a test creates is deleted in its
 * finally block, so the fixed phone and card numbers can recur across tests without their data
 * meeting. The container is set up once per process and shared by all tests. Tests that run view
 * models also set SystemContext.ProxyFactory, and any test that swaps a NavigationService
 * registration puts the real view model back in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.Analysis;
using RelationshipDepict.Analysis.View;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The analysis screens (RelationshipDepict.Analysis): most tests run the service queries their view models call,
    /// through IRelationshipDepict from the program's container, on bills a test imported; the
    /// portraits' counterpart tabs run the view models themselves (SystemContext.ProxyFactory
    /// over the container), as the window's navigation would. Bank-bill
    /// imports side by side disturb each other's after-import work, so this class runs in
    /// BusinessTests' collection.
    /// </summary>
    [Collection("Test collection for RelationshipDepict.Tests.BusinessTests")]
    public class AnalysisTests
    {
        /// <summary>
        /// Fixed numbers shared by the tests; each test imports them into a fresh archive, so
        /// queries scoped to one taskId see only that test's rows.
        /// </summary>
        private const string PhoneA = "13811110001";
        private const string PhoneB = "13922220002";
        private const string PhoneC = "13733330003";
        private const string CardX = "6222111122223333";
        private const string CardY = "6222444455556666";
        private const string CardZ = "6222777788889999";

        /// <summary>
        /// Every date in the tests is an offset from this instant, so an expected value such as
        /// Day.AddDays(1) matches the stored date exactly.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 5, 6, 9, 0, 0);

        /// <summary>
        /// Initializes the container only when none exists yet, from the assembly that declares
        /// IRelationshipDepict, then resolves the service from it on every call.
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
        /// The Guid in "N" format adds 32 hex digits to the name, so archives from repeated or
        /// concurrent runs don't share a name; the returned id serves as the taskId.
        /// </summary>
        private static string NewArchive(IRelationshipDepict service)
        {
            return service.SaveSurveyArchive(new SurveyArchiveDto { Name = "分析 " + Guid.NewGuid().ToString("N"), Code = "A-1" });
        }

        private static void Import(IRelationshipDepict service, string taskId, IEnumerable<ImportBase> rows)
        {
            var importNo = Guid.NewGuid().ToString();
            // Materialized once, so the objects stamped below are the same ones serialized and
            // counted; a lazy sequence, such as the Select passed in the account-info test, would
            // otherwise build fresh rows without Id, ImportNo or TaskId on each enumeration.
            var list = rows.ToList();
            foreach (var row in list)
            {
                // Each row gets its own Id, while all rows of one call share the ImportNo that
                // ties them to this import and the taskId of the case.
                row.Id = Guid.NewGuid().ToString();
                row.ImportNo = importNo;
                row.TaskId = taskId;
            }
            // The whole list goes to the service as one protobuf payload under importNo; nothing
            // is stored until ImportCommit.
            service.Import(importNo, SerializeHelp.ProtobufSerializer(list));
            // The commit must insert every staged row; a row held back at commit fails the test
            // here instead of skewing a later count.
            Assert.Equal(list.Count, service.ImportCommit(importNo).InsertCount);
            // Runs the after-import work for this import only; the queries in the tests read data
            // as it stands after this step.
            service.HandleAfterImportCompleted(new List<string> { importNo });
        }

        /// <summary>
        /// All calls are outgoing with the same CallDirection value and a 60-second talk time; the
        /// hash becomes the EqualHash, given a distinct value per row within each test.
        /// </summary>
        private static MobileDataDto Call(string phone, string other, DateTime date, int hash)
        {
            return new MobileDataDto { PhoneNO = phone, OtherPhoneNO = other, CallDirection = "主叫", CallDate = date, TalkTime = 60, EqualHash = hash };
        }

        /// <summary>
        /// inward true gives TradeDirection false and InIdentifying "进", inward false the opposite;
        /// TradeMoney and MoneyCNY both take money, and EqualHash and NoTimeEqualHash both take
        /// hash.
        /// </summary>
        private static BankBillDataDto Bill(string account, string other, double money, bool inward, DateTime date, int hash)
        {
            return new BankBillDataDto
            {
                AccountNumber = account, BankCardNumber = account, MasterAccount = account, AccountName = "王五",
                OtherAccountNumber = other, OtherAccountName = "赵六",
                TradeMoney = money, MoneyCNY = money, TradeDirection = !inward, InIdentifying = inward ? "进" : "出",
                TradeDate = date, EqualHash = hash, NoTimeEqualHash = hash, Currency = "CNY", CreateTime = DateTime.Now
            };
        }

        /// <summary>
        /// Phone portrait and the link between two phones: the time spread of a number, the calls
        /// between two numbers in both directions and inside a date range, and deleting a number's
        /// calls.
        /// </summary>
        [Fact]
        public void PhoneCallsAreSpreadPairedFilteredAndDeleted()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                Import(service, taskId, new List<ImportBase>
                {
                    Call(PhoneA, PhoneB, Day, 41),
                    Call(PhoneA, PhoneB, Day.AddHours(2), 42),
                    Call(PhoneB, PhoneA, Day.AddDays(1), 43),
                    Call(PhoneA, PhoneC, Day.AddDays(3), 44),
                });

                // PhoneB appears on either side of three calls, at Day, Day+2h and Day+1d, so the
                // spread runs from Day to Day+1d.
                var spread = service.GetPhoneMinAndMaxCallDate(taskId, new List<string> { PhoneB });
                Assert.Equal(Day, spread.MinDateTime);
                Assert.Equal(Day.AddDays(1), spread.MaxDateTime);

                // Asked as (B, A), the pair still returns all three calls between the numbers,
                // whichever side placed them, ordered by date.
                var pair = service.GetPhoneDetailsListByPhoneMapping(taskId, PhoneB, PhoneA, null, null);
                Assert.Equal(new[] { Day, Day.AddHours(2), Day.AddDays(1) }, pair.Select(t => t.CallDate.Value));
                // A start of Day+1h drops the call at Day and leaves the ones at Day+2h and
                // Day+1d.
                Assert.Equal(2, service.GetPhoneDetailsListByPhoneMapping(taskId, PhoneA, PhoneB, Day.AddHours(1), null).Count);
                // PhoneB and PhoneC never called each other, so the list is empty, not null.
                Assert.Empty(service.GetPhoneDetailsListByPhoneMapping(taskId, PhoneB, PhoneC, null, null));

                // Removes the only call involving PhoneC, the one at Day+3d, so PhoneA keeps three
                // calls and its latest date falls back to Day+1d.
                service.DeletePhoneCallList(taskId, PhoneC);
                Assert.Equal(3, service.GetPhoneDetailsCount(taskId, PhoneA));
                Assert.Equal(Day.AddDays(1), service.GetPhoneMinAndMaxCallDate(taskId, new List<string> { PhoneA }).MaxDateTime);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// Account portrait and the bills between two sets of accounts: the time spread of an
        /// account, the date and money filters, an empty side, and deleting a counterpart's bills.
        /// </summary>
        [Fact]
        public void BankBillsAreSpreadPairedFilteredAndDeleted()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                Import(service, taskId, new List<ImportBase>
                {
                    Bill(CardX, CardY, 1000, true, Day, 51),
                    Bill(CardX, CardY, 950, false, Day.AddMinutes(30), 52),
                    Bill(CardX, CardZ, 50, true, Day.AddDays(1), 53),
                });

                // CardY is the counterpart only of the bills at Day and Day+30min; the CardZ bill
                // at Day+1d does not widen its spread.
                var spread = service.GetBankCardMinAndMaxCallDate(taskId, new List<string> { CardY });
                Assert.Equal(Day, spread.MinDateTime);
                Assert.Equal(Day.AddMinutes(30), spread.MaxDateTime);

                var one = new List<string> { CardX };
                var two = new List<string> { CardY, CardZ };
                // The two account sets give the same three bills in either order.
                Assert.Equal(3, service.GetBankCardDetailsListByPersonBankCardRelation(taskId, one, two, null, null, null, null).Count);
                Assert.Equal(3, service.GetBankCardDetailsListByPersonBankCardRelation(taskId, two, one, null, null, null, null).Count);
                // A lowest amount of 100 drops the 50 bill; 1000 and 950 remain in date order.
                Assert.Equal(new[] { 1000d, 950d }, service.GetBankCardDetailsListByPersonBankCardRelation(taskId, one, two, null, null, 100m, null).Select(t => t.TradeMoney));
                // A highest amount of 990 drops the 1000 bill and leaves 950 and 50.
                Assert.Equal(new[] { 950d, 50d }, service.GetBankCardDetailsListByPersonBankCardRelation(taskId, one, two, null, null, null, 990m).Select(t => t.TradeMoney));
                // An end date of Day+1h drops the bill at Day+1d, leaving two.
                Assert.Equal(2, service.GetBankCardDetailsListByPersonBankCardRelation(taskId, one, two, null, Day.AddHours(1), null, null).Count);
                // An empty second side yields null rather than an empty list.
                Assert.Null(service.GetBankCardDetailsListByPersonBankCardRelation(taskId, one, new List<string>(), null, null, null, null));

                // Deleting CardZ's bills removes the 50 bill, so CardX keeps two.
                service.DeleteBankBillByNumber(taskId, CardZ);
                Assert.Equal(2, service.GetBankCardDetailsCount(taskId, CardX));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// The account portrait lists the other cases that hold the same account, never the open one.
        /// </summary>
        [Fact]
        public void OtherCasesHoldingTheSameAccountOrPhoneAreListed()
        {
            var service = Service();
            var first = NewArchive(service);
            var second = NewArchive(service);
            try
            {
                foreach (var taskId in new[] { first, second })
                {
                    // The same bill, hash included, goes into both archives, and Import's
                    // insert-count check confirms each archive accepts it.
                    Import(service, taskId, new List<ImportBase> { Bill(CardX, CardY, 10, true, Day, 62) });
                    // With no IMPORTCREATEPERSONBYPHONE setting, phones are recorded as by default.
                    Import(service, taskId, new List<ImportBase> { Call(PhoneC, PhoneB, Day, 63) });
                }

                // Asked from the second archive, the list for CardX must contain the first archive
                // and leave out the one being asked from.
                var byAccount = service.GetSurveyarchiveByAccountNo(second, CardX);
                Assert.Contains(byAccount, a => a.Id == first);
                Assert.DoesNotContain(byAccount, a => a.Id == second);
                var byPhone = service.GetSurveyarchiveByPhoneNo(second, PhoneC);
                Assert.Contains(byPhone, a => a.Id == first);
                Assert.DoesNotContain(byPhone, a => a.Id == second);
            }
            finally
            {
                service.DeleteSurveyArchive(first);
                service.DeleteSurveyArchive(second);
            }
        }

        /// <summary>
        /// Counterpart rows of an account (rival and filter views): each row carries the bills
        /// behind it and its largest bill, and the direction and total-money filters narrow both.
        /// </summary>
        [Fact]
        public void CounterpartRowsCarryTheirBillsAndFollowDirectionAndMoney()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                Import(service, taskId, new List<ImportBase>
                {
                    Bill(CardX, CardY, 1000, true, Day, 71),
                    Bill(CardX, CardY, 950, false, Day.AddMinutes(30), 72),
                    Bill(CardX, CardZ, 50, true, Day.AddDays(1), 73),
                });

                var search = new BankRelationSearchDto { TaskId = taskId, BankCodeList = new List<string> { CardX } };
                // CardY's row is built from the 1000 inward and 950 outward bills; its largest
                // bill is the 1000.
                var withY = service.GetBankCardStatistics(search).Single(t => t.AccountNumber == CardY);
                Assert.Equal(new[] { 1000d, 950d }, withY.Children.Select(t => t.TradeMoney));
                Assert.Equal(1000m, withY.MaxTrandMoney);

                // With Direction 1 only the outgoing 950 bill remains, so CardY alone is left,
                // holding that one bill; CardZ's only bill is inward.
                search.Direction = 1;
                var outOfX = service.GetBankCardStatistics(search);
                Assert.Equal(950d, outOfX.Single().Children.Single().TradeMoney);

                search.Direction = -1;
                // With Direction -1 and a total of at least 100, the CardZ row, whose only bill is
                // 50, falls out.
                search.MoneyTotalStart = 100;
                Assert.DoesNotContain(service.GetBankCardStatistics(search), t => t.AccountNumber == CardZ);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// Target cards and phones are listed under their users: a number linked to a person stands
        /// under that person as actually used, another number under its possible user or the
        /// unnamed entry.
        /// </summary>
        [Fact]
        public void TargetNumbersAreGroupedUnderTheirUsers()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                Import(service, taskId, new List<ImportBase> { Bill(CardX, CardY, 1000, true, Day, 81) });
                Import(service, taskId, new List<ImportBase> { Call(PhoneA, PhoneB, Day, 82) });
                var personId = Guid.NewGuid().ToString();
                // The person is linked to CardX and PhoneA, which should put both under this
                // person as actually used.
                service.SavePerson(new PersonDto
                {
                    Id = personId, TaskId = taskId, Name = "钱二", IDCard = "110101199202021234", DisplayIconList = new List<AttachDto>(),
                    ElementList = new List<ElementDto> { new ElementDto { EType = "ACCOUNT", EValue = CardX }, new ElementDto { EType = "PHONE", EValue = PhoneA } }
                });
                // CardY is made a target too but is linked to no person, so it must stand under an
                // entry other than the person's.
                foreach (var card in new[] { CardX, CardY })
                {
                    service.SetToTargetBankAccount(taskId, card);
                }
                service.SetToTargetPhone(taskId, PhoneA);
                service.SetToTargetPhone(taskId, PhoneB);

                var cardUsers = service.GetBankCardUsers(taskId);
                var owner = cardUsers.Single(t => t.PersonName == "钱二");
                Assert.Equal(personId, owner.PersonId);
                Assert.True(owner.CardList.Single(t => t.Number == CardX).IsActualUser);
                // Searches every entry except the person's for CardY and expects it not to be
                // marked as actually used.
                Assert.False(cardUsers.Where(t => t.PersonName != "钱二").SelectMany(t => t.CardList).Single(t => t.Number == CardY).IsActualUser);

                var phoneUsers = service.GetPhoneUsers(taskId);
                Assert.True(phoneUsers.Single(t => t.PersonId == personId).CardList.Single().IsActualUser);
                // PhoneB, linked to nobody, stands under the entry whose PersonId is null.
                Assert.False(phoneUsers.Single(t => t.PersonId == null).CardList.Single(t => t.Number == PhoneB).IsActualUser);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// Target cards and phones are listed when their bills lack a number: a cash bill with no
        /// card or counterpart number imported into a case that already has bills, and a call with
        /// no other number.
        /// </summary>
        [Fact]
        public void TargetUsersAreListedFromBillsAndCallsLackingANumber()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                // This first import ensures the case already holds bills when the cash bill
                // arrives.
                Import(service, taskId, new List<ImportBase> { Bill(CardX, CardY, 1000, true, Day, 85) });
                var cash = Bill(CardZ, null, 300, false, Day.AddDays(1), 86);
                // The cash bill has no card number, no counterpart number and no counterpart name;
                // only AccountNumber, MasterAccount and CardZ itself identify it.
                cash.BankCardNumber = null;
                cash.OtherAccountName = null;
                Import(service, taskId, new List<ImportBase> { cash });
                var call = Call(PhoneC, null, Day, 87);
                Import(service, taskId, new List<ImportBase> { call });
                // Only CardZ is set as a target here; PhoneC is expected among the phone users
                // from its call alone, with no other number on it.
                service.SetToTargetBankAccount(taskId, CardZ);

                Assert.Contains(service.GetBankCardUsers(taskId).SelectMany(t => t.CardList), t => t.Number == CardZ);
                Assert.Contains(service.GetPhoneUsers(taskId).SelectMany(t => t.CardList), t => t.Number == PhoneC);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// A target phone with no linked person stands under the name of its newest user record.
        /// </summary>
        [Fact]
        public void TargetPhoneStandsUnderItsNewestUserName()
        {
            var service = Service();
            var taskId = NewArchive(service);
            // Next's upper bound is exclusive, so this adds eight digits and gives an 11-digit
            // number; a random one keeps this test's user records apart from rows left by other
            // runs.
            var phone = "135" + new Random().Next(10000000, 99999999);
            // The user records are written straight to the table with SQL, not through the
            // service.
            var db = Container.Resolve<Data.IMysqlDb>();
            try
            {
                Import(service, taskId, new List<ImportBase> { Call(phone, PhoneB, Day, 88) });
                foreach (var user in new[] { new { Name = "Aold", Time = Day }, new { Name = "Bnew", Time = Day.AddDays(1) } })
                {
                    // Two user records for the number, with Bnew modified one day after Aold.
                    db.SqlDapper.ExecuteCommand("insert into t_rs_phoneuserinfo (Id, Phone, Name, Modifytime) values (@Id, @Phone, @Name, @Time)",
                        new { Id = Guid.NewGuid().ToString(), Phone = phone, user.Name, user.Time });
                }

                // The phone must be listed under Bnew, the record with the later Modifytime.
                Assert.Contains(service.GetPhoneUsers(taskId).Single(t => t.PersonName == "Bnew").CardList, t => t.Number == phone);
            }
            finally
            {
                // Removes the rows this test wrote straight to the table, along with deleting the
                // archive.
                db.SqlDapper.ExecuteCommand("delete from t_rs_phoneuserinfo where Phone = @Phone", new { Phone = phone });
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// A target person's card rows (target person export): cash paid in and drawn, and the
        /// balance after the card's last bill.
        /// </summary>
        [Fact]
        public void PersonCardRowsShowCashAndLastBalance()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                var paidIn = Bill(CardX, CardY, 1000, true, Day, 91);
                paidIn.Balance = 1000;
                var drawn = Bill(CardX, "", 300, false, Day.AddDays(1), 92);
                drawn.CashIdentifying = "取现";
                drawn.Balance = 700;
                // The drawn bill is listed first but dated a day later; the expected balance of
                // 700 comes from the later bill by date, not by list order.
                Import(service, taskId, new List<ImportBase> { drawn, paidIn });
                service.SavePerson(new PersonDto
                {
                    Id = Guid.NewGuid().ToString(), TaskId = taskId, Name = "孙三", IDCard = "110101199303031234", DisplayIconList = new List<AttachDto>(),
                    ElementList = new List<ElementDto> { new ElementDto { EType = "ACCOUNT", EValue = CardX } }
                });

                var card = service.GetPersonStatic(taskId, new List<string> { "孙三" }).Single().Children.Single();
                // Only the bill marked 取现 counts as cash, so cash out is 300; the 1000 paid in
                // carries no cash mark, so cash in stays 0.
                Assert.Equal(300m, card.TotalCashOutlMoney);
                Assert.Equal(0m, card.TotalCashInlMoney);
                Assert.Equal(700m, card.Balance);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// A target person's row (target person list and export) counts the person's trades in a
        /// foreign currency, not the person's cards.
        /// </summary>
        [Fact]
        public void PersonRowCountsForeignCurrencyTrades()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                var dollarsIn = Bill(CardX, CardY, 100, true, Day, 131);
                dollarsIn.Currency = "USD";
                dollarsIn.MoneyUSA = 100;
                var dollarsOut = Bill(CardX, CardY, 50, false, Day.AddDays(1), 132);
                dollarsOut.Currency = "USD";
                dollarsOut.MoneyUSA = 50;
                // Two USD bills plus one CNY bill, all on CardX.
                Import(service, taskId, new List<ImportBase> { dollarsIn, dollarsOut, Bill(CardX, CardY, 800, true, Day.AddDays(2), 133) });
                service.SavePerson(new PersonDto
                {
                    Id = Guid.NewGuid().ToString(), TaskId = taskId, Name = "周四", IDCard = "110101199404041234", DisplayIconList = new List<AttachDto>(),
                    ElementList = new List<ElementDto> { new ElementDto { EType = "ACCOUNT", EValue = CardX } }
                });

                // MapTo turns the service's row into the view's model, where CardNumber and
                // CurrencyCount are read.
                var person = service.GetPersonStatic(taskId, new List<string> { "周四" }).Single().MapTo<PersonStaticModel>();
                // One card, yet CurrencyCount is 2, the number of USD trades, not the number of
                // cards.
                Assert.Equal(1, person.CardNumber);
                Assert.Equal(2, person.CurrencyCount);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// Target person counterparts grouped by account number: grouping the same selection
        /// again still lists the counterpart whose row has the person's card on its other side.
        /// </summary>
        [Fact]
        public void TargetPersonCounterpartsStayWhenRegrouped()
        {
            // Runs on the view model alone; no service or archive is used.
            var page = new TargetPersonViewModel();
            page.PersonAssetsStaticList = new ObservableCollection<PersonStaticModel>
            {
                new PersonStaticModel { Children = new ObservableCollection<BankCardStaticDto> { new BankCardStaticDto { ThisNo = CardX } } }
            };
            // The private field RivalCardNumberStatics is read by reflection and its list filled
            // in place, so the regrouping below works on this row.
            var rivals = (List<BankCardStaticModel>)typeof(TargetPersonViewModel).GetField("RivalCardNumberStatics", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            // The row has the person's card CardX as AccountNumber and the counterpart CardY as
            // ThisNo, the reverse of the usual sides.
            rivals.Add(new BankCardStaticModel { ThisNo = CardY, ThisName = "赵六", AccountNumber = CardX, TradeNumber = 1, Children = new ObservableCollection<BankCardFormDetailsModel>() });

            // Set twice, so the grouping by account number runs a second time on the same
            // selection.
            page.IsRivalNameStatic = false;
            page.IsRivalNameStatic = false;

            var row = Assert.Single(page.PersonRivalStaticList);
            Assert.Equal(CardY, row.AccountNumber);
            Assert.Equal(1, row.TradeNumber);
        }

        /// <summary>
        /// Phone counterparts (phone rival view) narrowed to a time of day on every date.
        /// </summary>
        [Fact]
        public void PhoneCounterpartsFollowTheTimeOfDay()
        {
            var service = Service();
            var taskId = NewArchive(service);
            try
            {
                Import(service, taskId, new List<ImportBase>
                {
                    Call(PhoneA, PhoneB, Day, 101),
                    Call(PhoneA, PhoneC, Day.AddDays(1).AddHours(12), 102),
                });

                var search = new PhoneRelationSearchDto { TaskId = taskId, PhoneList = new List<string> { PhoneA } };
                Assert.Equal(2, service.GetPhoneStatistics(search).Count);
                // StartTime is 20:00 on Day's date: the call at 09:00 on Day drops, while the one
                // at 21:00 on Day+1 stays, since the time of day is compared on every date.
                search.StartTime = Day.Date.AddHours(20);
                Assert.Equal(PhoneC, service.GetPhoneStatistics(search).Single().PhoneNo);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// The account portrait's counterpart tab: 查询 with a lowest amount narrows the list, 重置
        /// brings every counterpart back. The query writes its dates into the SQL in the current
        /// culture, so the test runs in the Chinese culture the program is made for.
        /// </summary>
        [Fact]
        public void CounterpartTabSearchNarrowsAndResetRestores()
        {
            var service = Service();
            // View models reach the service through this proxy factory, which resolves from the
            // container set up by Service().
            SystemContext.ProxyFactory = new ProxyFactory();
            var taskId = NewArchive(service);
            // The current culture is saved here and restored in finally, so other tests on this
            // thread keep their own.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            try
            {
                Import(service, taskId, new List<ImportBase>
                {
                    Bill(CardX, CardY, 1000, true, Day, 111),
                    Bill(CardX, CardZ, 50, true, Day.AddDays(1), 112),
                });
                var rival = new AccountportaitRivalViewModel();
                // InitParm supplies the case and account; Initialized then loads the counterpart
                // list for them.
                rival.InitParm(new Dictionary<string, object> { { "taskid", taskId }, { "accountnumber", CardX } });
                rival.Initialized();
                Assert.Equal(new[] { CardY, CardZ }, rival.BankCardInfoModelList.Select(t => t.AccountNumber).OrderBy(t => t));

                // A lowest amount of 100 removes CardZ, whose only bill is 50.
                rival.BillMoneyStart = 100;
                rival.SearchBillAccountObjectCommand.Execute(null);
                Assert.Equal(new[] { CardY }, rival.BankCardInfoModelList.Select(t => t.AccountNumber));

                // Reset clears the lowest amount and reloads both counterparts.
                rival.ResetBillAccountObjectCommand.Execute(null);
                Assert.Null(rival.BillMoneyStart);
                Assert.Equal(new[] { CardY, CardZ }, rival.BankCardInfoModelList.Select(t => t.AccountNumber).OrderBy(t => t));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// 交易明细 on the account portrait's info page opens the detail window on all the account's
        /// bills. The page's constructor freezes chart brushes, which Mono can't: the page is loaded
        /// as navigation loads it and its command's handler run as the command runs it.
        /// </summary>
        [Fact]
        public void AccountInfoPageDetailsListTheAccountsBills()
        {
            var service = Service();
            SystemContext.ProxyFactory = new ProxyFactory();
            // The probe takes the detail window's name, so the command's navigation builds the
            // probe and records it in Opened; Opened is cleared first so a stale window from
            // another test can't pass.
            NavigationService.RegisterModel("ShowBankCardDetailsViewModel", typeof(BankCardDetailsProbe));
            BankCardDetailsProbe.Opened = null;
            var taskId = NewArchive(service);
            try
            {
                // Six bills with money 100 to 105, an hour apart, inward at even i; hashes 131 to
                // 136 need only be distinct within this archive.
                Import(service, taskId, Enumerable.Range(0, 6).Select(i => (ImportBase)Bill(CardX, CardY, 100 + i, i % 2 == 0, Day.AddHours(i), 131 + i)));
                // The instance is made without running its constructor, so its fields start at
                // defaults and only InitParm fills the case and account.
                var info = (AccountportaitInfoViewModel)FormatterServices.GetUninitializedObject(typeof(AccountportaitInfoViewModel));
                info.InitParm(new Dictionary<string, object> { { "taskid", taskId }, { "accountnumber", CardX } });
                Assert.True(info.CanShowPhoneDetails);

                // Calls the command's private handler directly, with the null parameter the
                // command would pass.
                typeof(AccountportaitInfoViewModel).GetMethod("ShowBankCardDetailsCommandExecute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(info, new object[] { null });
                // Initialized on the opened window loads the bills, which must be all six in time
                // order.
                BankCardDetailsProbe.Opened.Initialized();
                Assert.Equal(new[] { 100d, 101d, 102d, 103d, 104d, 105d }, BankCardDetailsProbe.Opened.BankCardDetailsList.Select(t => t.TradeMoney));
            }
            finally
            {
                // The real detail view model is registered again so later tests navigate to it.
                NavigationService.RegisterModel("ShowBankCardDetailsViewModel", typeof(ShowBankCardDetailsViewModel));
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// 扩展到画布 on the phone portrait: its counterpart tab opened, one counterpart ticked, the
        /// button hands that counterpart's phone to the callback the diagram sets.
        /// </summary>
        [Fact]
        public void ExtendToCanvasHandsTheTickedCounterpartsToTheDiagram()
        {
            var service = Service();
            SystemContext.ProxyFactory = new ProxyFactory();
            // Registers the counterpart tab under its own name so the portrait's navigation can
            // build it.
            NavigationService.RegisterModel(nameof(PhoneportaitRivalViewModel), typeof(PhoneportaitRivalViewModel));
            var taskId = NewArchive(service);
            try
            {
                Import(service, taskId, new List<ImportBase> { Call(PhoneA, PhoneB, Day, 121), Call(PhoneA, PhoneC, Day, 122) });
                var portrait = new PhonePortraitViewModel();
                // Gives the portrait's navigation service the portrait as its model, which the
                // navigation below needs to place the tab in ClientContent.
                portrait.NavigationService.SetModel(portrait);
                portrait.InitParm(new Dictionary<string, object> { { "taskid", taskId }, { "canedit", "true" }, { "phoneno", PhoneA } });
                // Opens the counterpart tab, which shows the extend button and sets the tab as the
                // portrait's content.
                portrait.NaviAccountportaitRivalCommand.Execute(null);
                Assert.True(portrait.IsShowExtendToDiagrimButton);
                var rival = Assert.IsType<PhoneportaitRivalViewModel>(portrait.ClientContent);
                // Only PhoneC is ticked, so only PhoneC should reach the diagram.
                rival.PhoneInfoModelList.Single(t => t.PhoneNO == PhoneC).IsChecked = true;

                List<PhonePortraitInfoModel> extended = null;
                // Captures the list the portrait hands over, standing in for the diagram's
                // callback.
                portrait.ExtendToDiagrimComplated = list => extended = list;
                portrait.ConfirmCommand.Execute(null);

                Assert.Equal(new[] { PhoneC }, extended.Select(t => t.PhoneNO));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }
    }
}
