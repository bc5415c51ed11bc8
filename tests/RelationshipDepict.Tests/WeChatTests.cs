/*
 * Imports WeChat bills into a new case through the container-resolved IRelationshipDepict and
 * reads them back through its filter, count, account, statistics, target and delete calls. Each
 * test makes its own case and deletes it in finally. The detail page and the bill page are driven
 * through InitParm and Initialized as navigation would drive them. The class shares BusinessTests'
 * collection, so these tests do not run in parallel with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.Analysis.View;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// WeChat bills as the import (RelationshipDepict.Import) hands them to the service, read back the way the WeChat
    /// portrait and bill screens (RelationshipDepict.Analysis) read them.
    /// </summary>
    [Collection("Test collection for RelationshipDepict.Tests.BusinessTests")]
    public class WeChatTests
    {
        /// <summary>
        /// Every bill in the first test is recorded by WxA; WxB and WxC appear only as counterparts
        /// there.
        /// </summary>
        private const string WxA = "wxid_aaaa0001";
        private const string WxB = "wxid_bbbb0002";
        private const string WxC = "wxid_cccc0003";
        /// <summary>
        /// Base time for all bills; Bill adds whole days to it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 6, 1, 10, 0, 0);

        /// <summary>
        /// TradeDirection is the opposite of income, paired with the 入/出 marker. Rows with the same
        /// hash and fields are counted once by the import: the two hash-73 rows give RepeatCount 1.
        /// </summary>
        private static WXBillDto Bill(string account, string other, double money, bool income, string way, int days, int hash)
        {
            return new WXBillDto
            {
                AccountId = account, AccountNumber = account, AccountName = "微信甲", OtherAccountNumber = other,
                TradeMoney = money, TradeDirection = !income, InIdentifying = income ? "入" : "出", TradeWay = way,
                TradeDate = Day.AddDays(days), OrginalTradeDate = Day.AddDays(days), EqualHash = hash
            };
        }

        [Fact]
        public void WeChatBillsAreImportedFilteredCountedSummedAndDeleted()
        {
            // Another test in the collection may already have initialised the container, so it is
            // set up only once per process.
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            var service = Container.Resolve<IRelationshipDepict>();
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "微信 " + Guid.NewGuid().ToString("N"), Code = "W-1" });
            try
            {
                var importNo = Guid.NewGuid().ToString();
                var rows = new List<ImportBase>
                {
                    Bill(WxA, WxB, 100, true, "转账", 0, 71),
                    Bill(WxA, WxB, 30, false, "转账", 1, 72),
                    Bill(WxA, WxC, 50, false, "提现", 2, 73),
                    Bill(WxA, WxC, 50, false, "提现", 2, 73),
                };
                // Each row needs its own Id plus the shared ImportNo and TaskId before it is
                // serialized.
                rows.ForEach(t => { t.Id = Guid.NewGuid().ToString(); t.ImportNo = importNo; t.TaskId = taskId; });
                service.Import(importNo, SerializeHelp.ProtobufSerializer(rows));
                // Four rows with one duplicate give 3 inserted and 1 repeat.
                var state = service.ImportCommit(importNo);
                Assert.Equal(3, state.InsertCount);
                Assert.Equal(1, state.RepeatCount);
                service.HandleAfterImportCompleted(new List<string> { importNo });

                // The query names WxB as the account and WxA as the counterpart, yet it returns
                // the bills WxA recorded (100 and 30), so the filter matches either side. The 100
                // row keeps the TradeDirection false it was imported with.
                var pair = service.GetWXBillListByFilter(new WXBillSearchDto
                {
                    TaskId = taskId, AccountList = new List<string> { WxB }, OtherNumberList = new List<string> { WxA }
                });
                Assert.Equal(new[] { 100d, 30d }, pair.Select(t => t.TradeMoney));
                Assert.False(pair[0].TradeDirection);
                // The window from day+1 to one hour later holds only the 30 row.
                Assert.Single(service.GetWXBillListByFilter(new WXBillSearchDto
                {
                    TaskId = taskId, AccountList = new List<string> { WxA }, BeginDate = Day.AddDays(1), EndDate = Day.AddDays(1).AddHours(1)
                }));
                Assert.Equal(3, service.GetWXBillsCount(taskId, WxA));

                var account = service.GetWXAccountByAccount(taskId, WxA);
                Assert.Equal("微信甲", account.AccountName);
                Assert.Equal(account.Id, service.GetWXAccountArchives(taskId, new List<string> { WxA, WxB }).Single().Id);

                // Worked totals: in 100; out 30+50=80; balance 20; withdrawals are the single 提现
                // row, 50; transfers 100+30=130; three trades; the last trade on day+2.
                var stat = service.GetWXAccountStatic(taskId, WxA);
                Assert.Equal(3, stat.TradeNumber);
                Assert.Equal(100m, stat.TrandInMoney);
                Assert.Equal(80m, stat.TrandOutMoney);
                Assert.Equal(20m, stat.TrandBalance);
                Assert.Equal(50m, stat.TotalWithDrawMoney);
                Assert.Equal(130m, stat.TotalTransferMoney);
                Assert.Equal(Day.AddDays(2), stat.LastTradeDate);

                Assert.True(service.SetToTargetWXAccount(taskId, WxA));
                Assert.Equal(WxA, service.GetWXAccountUsers(taskId).Single().CardList.Single().Number);

                // Removing the WxC bills drops the 50 withdrawal, so the count falls from 3 to 2.
                service.DeleteWXBillsByNumber(taskId, new List<string> { WxC });
                Assert.Equal(2, service.GetWXBillsCount(taskId, WxA));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// The WeChat detail page opened on two accounts with a direction lists only the bills in
        /// which the first account pays (1) or receives (0), whichever account recorded them.
        /// </summary>
        [Fact]
        public void WeChatDetailPageKeepsTheDirectionItIsOpenedWith()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = new ProxyFactory();
            EntryAssembly.Ensure();
            var service = Container.Resolve<IRelationshipDepict>();
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "微信 " + Guid.NewGuid().ToString("N"), Code = "W-2" });
            try
            {
                var importNo = Guid.NewGuid().ToString();
                // WxA pays WxB 100, WxA receives 30 from WxB, and WxB pays WxA 7, the last
                // recorded by WxB.
                var rows = new List<ImportBase> { Bill(WxA, WxB, 100, false, "转账", 0, 81), Bill(WxA, WxB, 30, true, "转账", 1, 82), Bill(WxB, WxA, 7, false, "转账", 2, 83) };
                rows.ForEach(t => { t.Id = Guid.NewGuid().ToString(); t.ImportNo = importNo; t.TaskId = taskId; });
                service.Import(importNo, SerializeHelp.ProtobufSerializer(rows));
                service.ImportCommit(importNo);

                // Opens a fresh detail page on WxA and WxB with the given direction and returns
                // the listed amounts in order.
                List<double> Opened(int direction)
                {
                    var page = new WeChatPortaitDetailViewModel();
                    page.InitParm(new Dictionary<string, object> { { "type", "3" }, { "taskid", taskId }, { "bankcard0", WxA }, { "bankcard1", WxB }, { "direction", direction } });
                    page.Initialized();
                    return page.WXBillList.Select(t => t.TradeMoney).ToList();
                }
                Assert.Equal(new[] { 100d }, Opened(1));
                // The 7 that WxB recorded as a payment counts here as money WxA receives.
                Assert.Equal(new[] { 30d, 7d }, Opened(0));
                Assert.Equal(new[] { 100d, 30d, 7d }, Opened(-1));
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// The WeChat bill page, once disposed, no longer answers the data-change message: it
        /// starts no reload of its account tree.
        /// </summary>
        [Fact]
        public async Task DisposedWeChatBillPageIgnoresDataChanges()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = new ProxyFactory();
            var page = new TargetWXBillViewModel(Guid.NewGuid().ToString());
            // This private field holds the task of the account-tree load and is read by
            // reflection.
            var load = typeof(TargetWXBillViewModel).GetField("InitTargetWXAccountTask", BindingFlags.NonPublic | BindingFlags.Instance);
            // Waits for the load started at construction to finish, so that later changes to the
            // field can only come from the message.
            await (Task)load.GetValue(page);
            page.Dispose();
            var before = load.GetValue(page);
            MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromDataChanged, this, new MessageEventArgs { Argument = new DiagramSaveArg() });
            // The same task instance means no new load was started.
            Assert.Same(before, load.GetValue(page));
        }
    }
}
