/*
 * Tests for the client navigation layer: the shared MessageEventBus singleton, how EscapeUri
 * builds and reads a query, how ModelManager turns a URL into a page and its parameter dictionary,
 * how NavigationService opens registered pages, and the busy flags of HViewModelBase.
 * NavigationSampleViewModel records what navigation hands it so the assertions can inspect it, and
 * NavigationFailingViewModel throws from InitParm so the test can see how that error is wrapped.
 * WpfFactAttribute skips the one test that needs WPF resources when it runs under Mono.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Navigation;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// A page as the program's screens register it; used by the navigation test below.
    /// </summary>
    [RegisterViewModelUrl(null, "tests/navigation/sample")]
    public class NavigationSampleViewModel : HViewModelBase
    {
        /// <summary>
        /// Holds the dictionary passed to InitParm, so the tests can read the keys navigation
        /// built; the assertions expect them in lower case.
        /// </summary>
        public Dictionary<string, object> Param;
        /// <summary>
        /// The WPF test expects exactly 1 after a single Navigate, so navigation must call
        /// Initialized once per opened page.
        /// </summary>
        public int InitializedCount;
        public override void InitParm(Dictionary<string, object> param = null) { Param = param; }
        public override void Initialized() { InitializedCount++; }
    }

    /// <summary>
    /// A page whose InitParm fails; used by the navigation test below (not registered by attribute).
    /// </summary>
    public class NavigationFailingViewModel : HViewModelBase
    {
        /// <summary>
        /// The test expects this exception two InnerException levels below the one RealUri throws.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null) { throw new InvalidOperationException("boom"); }
    }

    /// <summary>
    /// Runs where WPF is present; Mono has no PresentationFramework, so HViewModelBase cannot load there.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            // Type.GetType("Mono.Runtime") is non-null only under Mono; setting Skip makes xUnit
            // report the test as skipped rather than run it.
            if (Type.GetType("Mono.Runtime") != null) Skip = "RegisterPage keeps data templates in Application.Current.Resources, which needs the real PresentationFramework";
        }
    }

    /// <summary>
    /// The bus is a process-wide singleton and subscriptions made here are never removed, so each
    /// test uses a fresh Guid token to keep other handlers from matching.
    /// </summary>
    public class NavigationTests
    {
        [Fact]
        public void MessageBusDeliversToSubscribersOfAnEqualTokenOnly()
        {
            var id = Guid.NewGuid();
            var received = new List<Tuple<object, MessageEventArgs>>();
            MessageEventBus.Instance.Subscribe(new MessageToken(id), (s, a) => received.Add(Tuple.Create(s, a)));

            var args = new MessageEventArgs { EventType = "refresh", Argument = 5 };
            MessageEventBus.Instance.Publish(new MessageToken(id), this, args);
            // The first publish uses a new MessageToken instance with the same Guid and is still
            // delivered, while this one uses another Guid and must not be; tokens therefore match
            // by value.
            MessageEventBus.Instance.Publish(new MessageToken(Guid.NewGuid()), this, new MessageEventArgs());

            var one = Assert.Single(received);
            Assert.Same(this, one.Item1);
            Assert.Same(args, one.Item2);
        }

        [Fact]
        public void MessageBusKeepsAHandlerOnceAndUnSubscribeStopsIt()
        {
            var token = new MessageToken(Guid.NewGuid());
            int calls = 0;
            MessageEventHandler handler = (s, a) => calls++;
            MessageEventBus.Instance.Subscribe(token, handler);
            // The same delegate is subscribed twice, yet one publish must produce only one call.
            MessageEventBus.Instance.Subscribe(token, handler);
            MessageEventBus.Instance.Publish(token, null, new MessageEventArgs());
            Assert.Equal(1, calls);

            // After unsubscribing, a further publish must leave the count at 1.
            MessageEventBus.Instance.UnSubscribe(token, handler);
            MessageEventBus.Instance.Publish(token, null, new MessageEventArgs());
            Assert.Equal(1, calls);
        }

        [Fact]
        public void EscapeUriEscapesValuesAndKeepsThemRawUnderLowerCasedKeys()
        {
            var uri = new EscapeUri("tortavio://analysis/home", new KeyValuePair<string, string>("Name", "a b&c=d"), new KeyValuePair<string, string>("Empty", null));

            // "a b&c=d" becomes "a%20b%26c%3Dd", so the & and = inside the value cannot split the
            // query, and the null value is written as "Empty=".
            Assert.Equal("?Name=a%20b%26c%3Dd&Empty=", uri.Query);
            // The keys are lower-cased and the values come back unescaped.
            Assert.Equal("a b&c=d", uri.Parameters["name"]);
            Assert.Equal(string.Empty, uri.Parameters["empty"]);
        }

        [Fact]
        public void PlainUrlKeepsEscapedAmpersandAndEqualsInsideTheValue()
        {
            var types = new Dictionary<string, Type> { { "tests/navigation/escaped", typeof(NavigationSampleViewModel) } };
            var uri = new Uri("tortavio://tests/navigation/escaped?Name=A%26B%3DC&id=1");

            var page = Assert.IsType<NavigationSampleViewModel>(ModelManager.CreateModelManager(types, uri).RealUri(uri, null, out Uri next, out Action initialized));

            // The query is split on & and = before the values are decoded, so "A%26B%3DC" stays a
            // single value, "A&B=C".
            Assert.Equal("A&B=C", page.Param["name"]);
            Assert.Equal("1", page.Param["id"]);
        }

        [Fact]
        public void FailingInitParmKeepsItsExceptionAsTheCause()
        {
            var types = new Dictionary<string, Type> { { "tests/navigation/failing", typeof(NavigationFailingViewModel) } };
            var uri = new Uri("tortavio://tests/navigation/failing?id=1");

            var error = Assert.ThrowsAny<Exception>(() => ModelManager.CreateModelManager(types, uri).RealUri(uri, null, out Uri next, out Action initialized));

            Assert.IsType<InvalidOperationException>(error.InnerException.InnerException);
        }

        [WpfFact]
        public void RegisteredPageOpensByItsUrlWithParametersAndInitialises()
        {
            RegisterNavigation.RegisterPage(typeof(NavigationTests).Assembly);

            HViewModelBase opened = null;
            // The mixed-case path still finds the page registered as "tests/navigation/sample",
            // and the callback receives the page that was created.
            var ok = new NavigationService(Guid.NewGuid().ToString()).Navigate(new Uri("tortavio://Tests/Navigation/Sample?TaskId=7&name=Ab"), m => opened = m, 42);

            Assert.True(ok);
            var page = Assert.IsType<NavigationSampleViewModel>(opened);
            Assert.Equal("7", page.Param["taskid"]);
            Assert.Equal("Ab", page.Param["name"]);
            // The third Navigate argument arrives under "data" as the original int, not as text.
            Assert.Equal(42, page.Param["data"]);
            Assert.Equal(1, page.InitializedCount);
            // A path that no page registered makes Navigate return false.
            Assert.False(new NavigationService(Guid.NewGuid().ToString()).Navigate(new Uri("tortavio://tests/navigation/unknown")));
        }

        [Fact]
        public void EndingGlobalBusyClearsThePagesOwnBusy()
        {
            var page = new NavigationSampleViewModel();
            page.IsBusy = true;
            page.IsGlobalBusy = true;
            // Ending the global busy state is expected to clear the page's own IsBusy as well.
            page.IsGlobalBusy = false;

            Assert.False(page.IsBusy);
        }
    }
}
