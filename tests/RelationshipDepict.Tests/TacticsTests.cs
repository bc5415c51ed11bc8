using System;
using System.Collections.Generic;
using System.Linq;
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
    /// The tactics screens and the windows written for them (012), through their view models'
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

        private static BankBillDataDto Bill(string other, double money, bool inward, DateTime date, int hash)
        {
            return new BankBillDataDto
            {
                AccountNumber = A, BankCardNumber = A, MasterAccount = A, AccountName = "周八",
                OtherAccountNumber = other, OtherAccountName = "吴九",
                TradeMoney = money, MoneyCNY = money, TradeDirection = !inward, InIdentifying = inward ? "进" : "出",
                TradeDate = date, EqualHash = hash, NoTimeEqualHash = hash, Currency = "CNY", CreateTime = DateTime.Now
            };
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
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "战法 " + Guid.NewGuid().ToString("N"), Code = "T-1" });
            try
            {
                var day = new DateTime(2024, 6, 3, 9, 0, 0);
                var rows = new List<ImportBase> { Bill(B, 1000, true, day, 5101), Bill(C, 950, false, day.AddMinutes(30), 5102) };
                var importNo = Guid.NewGuid().ToString();
                rows.ForEach(r => { r.Id = Guid.NewGuid().ToString(); r.ImportNo = importNo; r.TaskId = taskId; });
                service.Import(importNo, SerializeHelp.ProtobufSerializer(rows));
                service.ImportCommit(importNo);
                service.HandleAfterImportCompleted(new List<string> { importNo });
                service.SetToTargetBankAccount(taskId, A);
                SystemContext.CurrentOpenedTaskId = taskId;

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
                var opened = service.GetBankAccountInfoByAccount(A);
                if (opened != null) service.DeleteBankAccountInfo(opened.Id);
                service.DeleteSurveyArchive(taskId);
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
        /// The opening-information window reads the account's record through the service.
        /// </summary>
        [Fact]
        public void OpenAccountWindowReadsTheAccountsOpeningRecord()
        {
            var service = Service();
            const string account = "6222300077778888";
            var id = service.SaveBankAccountInfo(new BankCardUserInfoDto
            {
                Account = account, BankCardNumber = account, AccountName = "郑十", BankName = "测试银行",
                OpenaccountDate = new DateTime(2020, 1, 2), CloseAccountDate = new DateTime(2030, 1, 2)
            });
            try
            {
                var window = new ShowOpenAccountViewModel();
                window.InitParm(new Dictionary<string, object> { { "account", account } });
                Assert.Equal("郑十", window.AccountInfo.AccountName);
                Assert.Equal("测试银行", window.AccountInfo.BankName);
            }
            finally
            {
                service.DeleteBankAccountInfo(id);
            }
        }
    }
}
