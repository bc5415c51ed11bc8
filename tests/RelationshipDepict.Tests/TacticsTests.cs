using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Miverio.IA.Client.Common;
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
    /// The opening-information window as navigation makes it from its URL, kept for the test.
    /// </summary>
    public class OpenAccountProbe : ShowOpenAccountViewModel
    {
        public static OpenAccountProbe Opened;

        public override void InitParm(Dictionary<string, object> param = null)
        {
            Opened = this;
            base.InitParm(param);
        }
    }

    /// <summary>
    /// The detail window as navigation makes it from its URL, kept for the test.
    /// </summary>
    public class BankCardDetailsProbe : ShowBankCardDetailsViewModel
    {
        public static BankCardDetailsProbe Opened;

        public override void InitParm(Dictionary<string, object> param = null)
        {
            Opened = this;
            base.InitParm(param);
        }
    }

    /// <summary>
    /// The tactics screens and the windows written for them (RelationshipDepict.Analysis), through their view models'
    /// own methods with the service reached as the screens reach it (SystemContext.ProxyFactory
    /// over the container). Windows themselves don't open under Mono, so a test does what the
    /// opening command does around the window. Bank-bill imports run in BusinessTests' collection.
    /// </summary>
    [Collection("Test collection for RelationshipDepict.Tests.BusinessTests")]
    public class TacticsTests
    {
        private const string A = "6222300011112222", B = "6222300033334444", C = "6222300055556666";

        private static IRelationshipDepict Service()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = new ProxyFactory();
            return Container.Resolve<IRelationshipDepict>();
        }

        private static BankBillDataDto Bill(string account, string other, double money, bool inward, DateTime date, int hash)
        {
            return new BankBillDataDto
            {
                AccountNumber = account, BankCardNumber = account, MasterAccount = account, AccountName = "周八",
                OtherAccountNumber = other, OtherAccountName = "吴九",
                TradeMoney = money, MoneyCNY = money, TradeDirection = !inward, InIdentifying = inward ? "进" : "出",
                TradeDate = date, EqualHash = hash, NoTimeEqualHash = hash, Currency = "CNY", CreateTime = DateTime.Now
            };
        }

        /// <summary>
        /// A new case holding the bills, opened as the screens see it.
        /// </summary>
        private static string NewCase(IRelationshipDepict service, params ImportBase[] bills)
        {
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "战法 " + Guid.NewGuid().ToString("N"), Code = "T-1" });
            var rows = bills.ToList();
            var importNo = Guid.NewGuid().ToString();
            rows.ForEach(r => { r.Id = Guid.NewGuid().ToString(); r.ImportNo = importNo; r.TaskId = taskId; });
            service.Import(importNo, SerializeHelp.ProtobufSerializer(rows));
            service.ImportCommit(importNo);
            service.HandleAfterImportCompleted(new List<string> { importNo });
            SystemContext.CurrentOpenedTaskId = taskId;
            return taskId;
        }

        private static void DropCase(IRelationshipDepict service, string taskId)
        {
            foreach (var account in new[] { A, B })
            {
                var opened = service.GetBankAccountInfoByAccount(account);
                if (opened != null) service.DeleteBankAccountInfo(opened.Id);
            }
            service.DeleteSurveyArchive(taskId);
        }

        /// <summary>
        /// The tactics window, as the diagram page's 战法分析 opens it, shows the capital page, which
        /// hosts both capital analyses. RegisterPage also makes WPF data templates, so only its URL
        /// registration is done here, and SetModel stands for the window's entry in the page tree.
        /// </summary>
        [Fact]
        public void TacticsWindowHostsBothCapitalAnalyses()
        {
            foreach (var type in new[] { typeof(TacticsCapitalManagerViewModel), typeof(CapitalFastInOutViewModel), typeof(CapitalSourceDestinationViewModel) })
            {
                NavigationService.RegisterModel(type.Name, type);
            }
            var tactics = new TacticsManagerViewModel();
            tactics.NavigationService.SetModel(tactics);
            tactics.Initialized();

            var capital = Assert.IsType<TacticsCapitalManagerViewModel>(tactics.FullContent);
            Assert.IsType<CapitalFastInOutViewModel>(capital.FastInOutContent);
            Assert.IsType<CapitalSourceDestinationViewModel>(capital.SourceDestinationContent);
        }

        /// <summary>
        /// The pick window lists the case's target accounts, fills the caller's conditions in place
        /// and sets IsActive on confirm; the fast in/out analysis then runs on those conditions, as
        /// CapitalFastInOutViewModel.OpenFastInOutCommand does after the window closes.
        /// </summary>
        [Fact]
        public void PickedAccountsAndConditionsRunTheFastInOutAnalysis()
        {
            var service = Service();
            var day = new DateTime(2024, 6, 3, 9, 0, 0);
            var taskId = NewCase(service, Bill(A, B, 1000, true, day, 5101), Bill(A, C, 950, false, day.AddMinutes(30), 5102));
            try
            {
                service.SetToTargetBankAccount(taskId, A);

                var dto = new TacticsSearchDto();
                var pick = new SelectTargetAccountNumberViewModel();
                pick.InitParm(new Dictionary<string, object> { { "taskid", taskId }, { "isfastinout", "true" }, { "data", dto } });
                pick.Initialized();
                pick.AccountList.SelectMany(g => g.Children).Single(c => c.ElementNO == A).IsChecked = true;
                pick.InOutBlanceParcent = 10;
                pick.InOutTimeSpan = 1;
                pick.LowFilterMoney = 100;
                Assert.False(dto.IsActive);
                pick.ConfirmCommand.Execute(null);
                Assert.True(dto.IsActive);
                Assert.Equal(new[] { A }, dto.CodeList);

                var fast = new CapitalFastInOutViewModel { CodeList = dto.CodeList, InOutBlanceParcent = dto.InOutBlanceParcent, InOutTimeSpan = dto.InOutTimeSpan, LowFilterMoney = dto.LowFilterMoney };
                fast.InitData();
                Assert.Equal(new[] { B, C }, fast.PersonRivalStaticList.Select(r => r.AccountNumber).OrderBy(r => r));
                Assert.Equal(950m, fast.PersonRivalStaticList.Single(r => r.AccountNumber == C).TrandInMoney);
            }
            finally
            {
                DropCase(service, taskId);
            }
        }

        /// <summary>
        /// A→B 7800 in A's statement, B→C 7700 forty minutes later: with A and B picked, B's own
        /// in and out is found as when B is picked alone.
        /// </summary>
        [Fact]
        public void FastInOutJudgesEachPickedCardOnItsOwnBills()
        {
            var service = Service();
            var day = new DateTime(2024, 6, 4, 9, 0, 0);
            var taskId = NewCase(service, Bill(A, B, 7800, false, day, 5201), Bill(B, C, 7700, false, day.AddMinutes(40), 5202));
            try
            {
                var fast = new CapitalFastInOutViewModel { CodeList = new List<string> { A, B }, InOutBlanceParcent = 10, InOutTimeSpan = 1, LowFilterMoney = 100 };
                fast.InitData();
                Assert.Equal(new[] { A, C }, fast.PersonRivalStaticList.Select(r => r.AccountNumber).OrderBy(r => r));
                Assert.Equal(7700m, fast.PersonRivalStaticList.Single(r => r.AccountNumber == C).TrandInMoney);
            }
            finally
            {
                DropCase(service, taskId);
            }
        }

        /// <summary>
        /// The source/destination page lists the picked card's counterparts in its two lists.
        /// </summary>
        [Fact]
        public void SourceDestinationListsEveryCounterpart()
        {
            var service = Service();
            var day = new DateTime(2024, 6, 5, 9, 0, 0);
            var taskId = NewCase(service, Bill(A, B, 1000, true, day, 5301), Bill(A, C, 300, false, day.AddDays(1), 5302));
            try
            {
                var page = new CapitalSourceDestinationViewModel { CodeList = new List<string> { A } };
                page.InitData();
                Assert.Equal(1000m, page.In_AllTypeStaticList.Single(r => r.AccountNumber == B).TrandInMoney);
                Assert.Equal(300m, page.Out_AllTypeStaticList.Single(r => r.AccountNumber == C).TrandOutMoney);
            }
            finally
            {
                DropCase(service, taskId);
            }
        }

        /// <summary>
        /// The bank import tags each account with its holder's kind, so the page lists a
        /// company-named counterpart under 公司 and a person-named one under 个人.
        /// </summary>
        [Fact]
        public void SourceDestinationListsCounterpartsByKind()
        {
            var service = Service();
            var day = new DateTime(2024, 6, 6, 9, 0, 0);
            var company = Bill(A, C, 500, true, day.AddDays(1), 5402);
            company.OtherAccountName = "东海贸易有限公司";
            var taskId = NewCase(service, Bill(A, B, 1000, true, day, 5401), company);
            try
            {
                var page = new CapitalSourceDestinationViewModel { CodeList = new List<string> { A } };
                page.InitData();
                Assert.Equal(new[] { B }, page.In_PersonTypeStaticList.Select(r => r.AccountNumber));
                Assert.Equal(new[] { C }, page.In_CompanyTypeStaticList.Select(r => r.AccountNumber));
            }
            finally
            {
                DropCase(service, taskId);
            }
        }

        /// <summary>
        /// A row's 传入明细 opens the detail window on the money into the picked card from that
        /// counterpart; a card's 传出明细 on all money out of it, also as B's statement records it.
        /// </summary>
        [Fact]
        public void SourceDestinationDetailsListTheMoneyInAndOut()
        {
            var service = Service();
            var day = new DateTime(2024, 6, 7, 9, 0, 0);
            var taskId = NewCase(service, Bill(A, B, 1000, true, day, 5501), Bill(A, C, 300, false, day.AddDays(1), 5502), Bill(B, A, 200, true, day.AddDays(2), 5503));
            NavigationService.RegisterModel("ShowBankCardDetailsViewModel", typeof(BankCardDetailsProbe));
            try
            {
                var page = new CapitalSourceDestinationViewModel { CodeList = new List<string> { A } };
                page.InitData();
                page.ShowOtherBankCardDetailsDirectionInCommand.Execute(page.In_AllTypeStaticList.Single(r => r.AccountNumber == B));
                BankCardDetailsProbe.Opened.Initialized();
                Assert.Equal(new[] { 1000d }, BankCardDetailsProbe.Opened.BankCardDetailsList.Select(r => r.TradeMoney));

                page.ShowBankCardDetailsDirectionOutCommand.Execute(A);
                BankCardDetailsProbe.Opened.Initialized();
                Assert.Equal(new[] { 300d, 200d }, BankCardDetailsProbe.Opened.BankCardDetailsList.Select(r => r.TradeMoney));
            }
            finally
            {
                NavigationService.RegisterModel("ShowBankCardDetailsViewModel", typeof(ShowBankCardDetailsViewModel));
                DropCase(service, taskId);
            }
        }

        /// <summary>
        /// A source/destination row carries the bills it sums, which its tag loaders and details
        /// read.
        /// </summary>
        [Fact]
        public void SourceDestinationRowsCarryTheirBills()
        {
            var service = Service();
            var day = new DateTime(2024, 6, 8, 9, 0, 0);
            var taskId = NewCase(service, Bill(A, B, 1000, true, day, 5601), Bill(A, B, 400, true, day.AddDays(1), 5602));
            try
            {
                var page = new CapitalSourceDestinationViewModel { CodeList = new List<string> { A } };
                page.InitData();
                var row = page.In_AllTypeStaticList.Single(r => r.AccountNumber == B);
                Assert.Equal(new[] { 1000d, 400d }, row.Children.Select(c => c.TradeMoney));
            }
            finally
            {
                DropCase(service, taskId);
            }
        }

        /// <summary>
        /// Row counts saved on the analysis report settings page are what the account report
        /// dialog opens with.
        /// </summary>
        [Fact]
        public void ReportRowCountsAreSavedThroughSettingsAndReadByTheReport()
        {
            var service = Service();
            var names = new[] { "RivalShowCount", "PersonShowCount", "CompanyShowCount", "ThirdPayShowCount", "NullShowCount", "InShowCount", "OutShowCount" };
            try
            {
                var setting = new AnalysisReportSettingViewModel();
                setting.InitParm();
                setting.PersonShowCount = 3;
                setting.OutShowCount = 7;
                setting.SaveCommand.Execute(null);

                var report = new AccountportaitReportFilterViewModel();
                report.InitParm(new Dictionary<string, object> { { "data", new BankCardStaticModel { FirstTradeDate = DateTime.Today, LastTradeDate = DateTime.Today } } });
                Assert.Equal(3, report.PersonShowCount);
                Assert.Equal(7, report.OutShowCount);
                Assert.Equal(setting.RivalShowCount, report.RivalShowCount);
            }
            finally
            {
                // An empty value stands for none saved: the report keeps its defaults.
                foreach (var name in names)
                {
                    service.SaveSetting(new SystemSettingDto { Key = AnalysisReportSettingViewModel.KeyPrefix + name, Value = "" });
                }
            }
        }

        /// <summary>
        /// The account portrait's account number (double click) opens the opening-information
        /// window, which reads the account's record through the service.
        /// </summary>
        [Fact]
        public void AccountPortraitOpensTheAccountsOpeningRecord()
        {
            var service = Service();
            const string account = "6222300077778888";
            var id = service.SaveBankAccountInfo(new BankCardUserInfoDto
            {
                Account = account, BankCardNumber = account, AccountName = "郑十", BankName = "测试银行",
                OpenaccountDate = new DateTime(2020, 1, 2), CloseAccountDate = new DateTime(2030, 1, 2)
            });
            NavigationService.RegisterModel("ShowOpenAccountViewModel", typeof(OpenAccountProbe));
            try
            {
                // The portrait's constructor freezes chart brushes, which Mono can't: its command's
                // handler is run as the command runs it, with the portrait as parameter.
                var portrait = (AccountportaitInfoViewModel)FormatterServices.GetUninitializedObject(typeof(AccountportaitInfoViewModel));
                portrait.BankCardModel = new BankCardStaticModel { AccountNumber = account };
                typeof(AccountportaitInfoViewModel).GetMethod("AccountNumberDoubleClickCommandExecute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(portrait, new object[] { portrait });
                var window = OpenAccountProbe.Opened;
                Assert.Equal("郑十", window.AccountInfo.AccountName);
                Assert.Equal("测试银行", window.AccountInfo.BankName);
            }
            finally
            {
                NavigationService.RegisterModel("ShowOpenAccountViewModel", typeof(ShowOpenAccountViewModel));
                service.DeleteBankAccountInfo(id);
            }
        }
    }
}
