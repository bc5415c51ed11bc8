using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows.Proxy;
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
    /// Faults of the analysis screens (RelationshipDepict.Analysis) found on a case made for the purpose: the counterpart
    /// and fund source/destination rows, the WeChat portrait, and tags saved from the phone-details
    /// window, through the service and the tag client as those screens call them. Bank-bill imports
    /// side by side disturb each other's after-import work, so this class runs in BusinessTests'
    /// collection.
    /// </summary>
    [Collection("Test collection for RelationshipDepict.Tests.BusinessTests")]
    public class AnalysisFaultTests
    {
        private const string A = "6222300011112222", B = "6222300033334444";
        private static readonly DateTime Day = new DateTime(2024, 8, 1, 10, 0, 0);

        private static IRelationshipDepict Service()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            return Container.Resolve<IRelationshipDepict>();
        }

        private static void Import(IRelationshipDepict service, string taskId, List<ImportBase> rows)
        {
            var importNo = Guid.NewGuid().ToString();
            rows.ForEach(r => { r.Id = Guid.NewGuid().ToString(); r.ImportNo = importNo; r.TaskId = taskId; });
            service.Import(importNo, SerializeHelp.ProtobufSerializer(rows));
            service.ImportCommit(importNo);
            service.HandleAfterImportCompleted(new List<string> { importNo });
        }

        private static BankBillDataDto Bill(string account, string other, double money, bool inward, DateTime date, int hash)
        {
            return new BankBillDataDto
            {
                CashIdentifying = "转账", AccountNumber = account, BankCardNumber = account, MasterAccount = account, AccountName = "甲",
                OtherAccountNumber = other, OtherAccountName = "乙", TradeMoney = money, MoneyCNY = money, TradeDirection = !inward,
                InIdentifying = inward ? "进" : "出", TradeDate = date, EqualHash = hash, NoTimeEqualHash = hash, Currency = "CNY", CreateTime = DateTime.Now
            };
        }

        /// <summary>
        /// A transfer imported from both cards is paired on import and one record marked a repeat:
        /// the counterpart row and the fund source/destination row count it once, as the bills
        /// listed under them do.
        /// </summary>
        [Fact]
        public void TransferImportedFromBothCardsIsCountedOnce()
        {
            var service = Service();
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "重复 " + Guid.NewGuid().ToString("N"), Code = "F-1" });
            try
            {
                Import(service, taskId, new List<ImportBase> { Bill(A, B, 500, false, Day, 5101) });
                var mirrored = Bill(B, A, 500, true, Day.AddSeconds(30), 5102);
                mirrored.NoTimeEqualHash = 5101;
                Import(service, taskId, new List<ImportBase> { mirrored });

                var row = service.GetBankCardStatistics(new BankRelationSearchDto { TaskId = taskId, BankCodeList = new List<string> { B } }).Single(r => r.AccountNumber == A);
                Assert.Single(row.Children);
                Assert.Equal(1, row.TradeNumber);
                Assert.Equal(500m, row.TrandInMoney);
                var source = service.GetAccountNumberInAndOutStatics(new OtherStaticsByAccountSearchDto { TaskId = taskId, AccountList = new List<string> { A } }).Single(r => r.AccountNumber == B);
                Assert.Equal(1, source.TradeNumber);
                Assert.Equal(500m, source.TrandOutMoney);
            }
            finally
            {
                foreach (var account in new[] { A, B })
                {
                    var opened = service.GetBankAccountInfoByAccount(account);
                    if (opened != null) service.DeleteBankAccountInfo(opened.Id);
                }
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// The WeChat portrait of an account counts its own record of a transfer once, not again
        /// the other account's record of the same transfer.
        /// </summary>
        [Fact]
        public void WeChatPortraitSkipsTheOtherAccountsRecordOfTheSameTransfer()
        {
            var service = Service();
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "微信 " + Guid.NewGuid().ToString("N"), Code = "F-2" });
            WXBillDto Wx(string account, string other, double money, bool income, int hours, int hash) => new WXBillDto
            {
                AccountId = account, AccountNumber = account, AccountName = "微信", OtherAccountNumber = other, TradeMoney = money,
                TradeDirection = !income, InIdentifying = income ? "入" : "出", TradeWay = "转账", TradeDate = Day.AddHours(hours), OrginalTradeDate = Day.AddHours(hours), EqualHash = hash
            };
            try
            {
                Import(service, taskId, new List<ImportBase>
                {
                    Wx("wxid_fa01", "wxid_fb02", 500, false, 0, 5201),
                    Wx("wxid_fa01", "wxid_fc03", 120, true, 1, 5202),
                    Wx("wxid_fa01", "wxid_fc03", 60, false, 2, 5203),
                    Wx("wxid_fb02", "wxid_fa01", 500, true, 0, 5204),
                });

                var stat = service.GetWXAccountStatic(taskId, "wxid_fa01");
                Assert.Equal(3, stat.TradeNumber);
                Assert.Equal(120m, stat.TrandInMoney);
                Assert.Equal(560m, stat.TrandOutMoney);
            }
            finally
            {
                service.DeleteSurveyArchive(taskId);
            }
        }

        /// <summary>
        /// The phone-details window tags call records under its own title type (BigBlackList, 8)
        /// through the tag client; the tag is saved and applied to the record.
        /// </summary>
        [Fact]
        public void TagFromThePhoneDetailsWindowIsSaved()
        {
            var service = Service();
            SystemContext.ProxyFactory = new ProxyFactory();
            var taskId = Guid.NewGuid().ToString();
            var record = Guid.NewGuid().ToString();
            var title = "话单 " + Guid.NewGuid().ToString("N");
            var apply = new ModifyApplyCustomTagModel { TagValue = record, TitleNames = new List<string> { title }, TitleType = "8", ObjectType = 9 };

            CustomTagClient.Instance.CreateOrUpdateTags(new List<ModifyApplyCustomTagModel> { apply }, taskId);

            var applied = service.GetTitleApliesByTagValue(taskId, new List<string> { record }).Single();
            Assert.Equal(title, service.GetTagTitleList(0, new List<string> { applied.Titleid }).Single().Title);
            service.DelTagAndGetApply(new List<string> { applied.Titleid });
        }

        /// <summary>
        /// On the phone portrait's counterpart tab, the 出账 chip ticked, the bank-card details
        /// open on outgoing trades (direction 1).
        /// </summary>
        [Fact]
        public void PhoneCounterpartsOutChipGivesTheDetailsItsDirection()
        {
            Service();
            SystemContext.ProxyFactory = new ProxyFactory();
            NavigationService.RegisterModel("ShowBankCardDetailsViewModel", typeof(BankCardDetailsProbe));
            BankCardDetailsProbe.Opened = null;
            try
            {
                var rival = new PhoneportaitRivalViewModel { TaskID = Guid.NewGuid().ToString() };
                rival.TagFlagTypeSelectedCommand.Execute(new TagFlag { IsChecked = true, Name = "出账", TypeName = TagFlagType.出入账 });
                rival.ShowBankCardDetailsCommand.Execute(null);
                var direction = typeof(ShowBankCardDetailsViewModel).GetProperty("Direction", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(1, direction.GetValue(BankCardDetailsProbe.Opened));
            }
            finally
            {
                NavigationService.RegisterModel("ShowBankCardDetailsViewModel", typeof(ShowBankCardDetailsViewModel));
            }
        }
    }
}
