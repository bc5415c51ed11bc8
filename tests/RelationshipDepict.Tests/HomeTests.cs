using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.View;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The home page and the base-data pages it opens: the pages reach the service through the
    /// proxy factory the start sets, their add/edit dialogs save through the service.
    /// </summary>
    public class HomeTests
    {
        private static IRelationshipDepict Service()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = SystemContext.ProxyFactory ?? new ProxyFactory();
            EntryAssembly.Ensure();
            return Container.Resolve<IRelationshipDepict>();
        }

        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>The page's search: its keyword, then its own refresh, started as from the UI thread.</summary>
        private static List<T> Search<T>(BaseManageViewModel<T> page, string keyword) where T : BaseManageModel
        {
            page.Keyword = keyword;
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                page.RefreshByCondition().Wait();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            return page.ItemSource.ToList();
        }

        [Fact]
        public void EditingAnAttributionValueKeepsItsOneRow()
        {
            var service = Service();
            var place = Unique("归属地");
            // AddBankAttributionViewModel: a new model mapped to the dto; edit reloads by id and saves it whole
            var id = service.SaveBankAttribution(new BankAttributionModel { BankName = "测试银行", Attribution = place }.MapTo<BankAttributionDto>());
            var segment = Unique("1");
            var callId = service.SaveCallAttribution(new CallAttributionModel { PhoneSegment = segment, CallAttribution = "测试" }.MapToDto());
            try
            {
                var bank = service.GetBankAttributionById(id).MapTo<BankAttributionModel>();
                bank.Attribution = place + "改";
                Assert.Equal(id, service.SaveBankAttribution(bank.MapTo<BankAttributionDto>()));
                Assert.Equal(place + "改", Assert.Single(Search(new ManageBankAttributionInfoViewModel(), place)).Attribution);

                var call = CallAttributionModel.MapToModel(service.GetCallAttributionById(callId));
                call.PhoneSegment = segment + "9";
                Assert.Equal(callId, service.SaveCallAttribution(call.MapToDto()));
                Assert.Equal(segment + "9", Assert.Single(Search(new ManageCallAttributionViewModel(), segment)).PhoneSegment);
            }
            finally
            {
                Assert.True(service.DeleteBankAttribution(id));
                Assert.True(service.DeleteCallAttribution(callId));
            }
            Assert.Empty(Search(new ManageBankAttributionInfoViewModel(), place));
            Assert.Empty(Search(new ManageCallAttributionViewModel(), segment));
        }

        [Fact]
        public void AreaCodeAndBaseStationPagesListWhatTheirDialogsSave()
        {
            var service = Service();
            var code = Unique("0");
            // the national and international dialogs set CodeType 1 and 2 before saving
            var national = service.SaveAreaCodeInfo(new AreaCodeModel { AreaCode = code, AreaName = "测试", CodeType = 1 }.MapToDto());
            var international = service.SaveAreaCodeInfo(new AreaCodeModel { AreaCode = code + "9", AreaName = "测试", CodeType = 2 }.MapToDto());
            var station = service.SaveBaseStationCode(new BaseStationCodeModel { Code = code, Name = "测试基站" }.MapToDto());
            try
            {
                Assert.Equal(national, Assert.Single(Search(new ManageNationalAreaCodeViewModel(), code)).Id);
                Assert.Equal(international, Assert.Single(Search(new ManageInternationalAreaCodeViewModel(), code)).Id);
                Assert.Equal(station, Assert.Single(Search(new ManageTelecomBaseStationCodeViewModel(), code)).Id);
            }
            finally
            {
                Assert.True(service.DeleteAreaCodeInfo(national) & service.DeleteAreaCodeInfo(international) & service.DeleteBaseStationCode(station));
            }
            Assert.Empty(Search(new ManageNationalAreaCodeViewModel(), code));
        }

        [Fact]
        public void EveryPageTheHomePageNamesIsRegisteredWithAView()
        {
            // the keys RegisterPage gives NavigationService.RegisterModel, for the pages it makes a data
            // template for (a view to show them); the templates themselves need the real WPF
            var pages = new HashSet<string>();
            foreach (var type in typeof(HomeViewModel).Assembly.GetTypes())
            {
                var registration = type.GetCustomAttributes(typeof(RegisterViewModelUrlAttribute), false).OfType<RegisterViewModelUrlAttribute>().FirstOrDefault();
                if (registration?.ViewType != null)
                {
                    pages.Add((string.IsNullOrEmpty(registration.RelativeUrl) ? type.Name : registration.RelativeUrl).ToLower());
                }
            }
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "RelationshipDepict.sln"))) dir = dir.Parent;
            var homeView = File.ReadAllText(Path.Combine(dir.FullName, "RelationshipDepict", "View", "HomeView.xaml"));
            var urls = Regex.Matches(homeView, "tortavio://[A-Za-z/]+").Cast<Match>().Select(m => m.Value).ToList();
            Assert.Equal(12, urls.Count);
            // the user panel on the home page opens these
            urls.AddRange(new[] { "tortavio://ProductInfoViewModel", "tortavio://VersionInfoViewModel", "tortavio://PurchaseInfoViewModel" });

            // the key NavigationService.Navigate looks a page up by (DynamicModelManager): host and path;
            // making some of the pages needs the real WPF
            Assert.All(urls, url => Assert.Contains((new Uri(url).Host + new Uri(url).AbsolutePath).ToLower().Trim('/'), pages));
        }

        [Fact]
        public void BackFromAnOpenCaseShowsTheCaseListAgain()
        {
            var home = new HomeViewModel { FullContent = new HViewModelBase() };
            // what the diagram page's 返回 (MainViewModel.GoBackCommand) calls; MainViewModel can't be made under Mono
            SystemContext.GoBackHome();
            Assert.Null(home.FullContent);
        }
    }
}
