/*
 * Runs client view models and the service layer against an in-process web site that a shared
 * fixture starts at the "mainwebsite" address and signs in to. The fixture starts the site on a
 * fresh temp folder, sets up the IoC container and proxy factory, and runs the OpenID sign-in. Its
 * browser posts the account form and hands back the redirect, and the resulting tokens become
 * SystemContext.User for every later call. The tests publish a diagram and then list, preview,
 * like and apply it; submit a template and download it; and export a share package. Asynchronous
 * view-model state is polled with WaitUntil, and created archives and templates are deleted in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.WebApiClient.Model;
using Microsoft.IdentityModel.Tokens;
using RelationshipDepict.Community.Utils;
using RelationshipDepict.Community.View;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import;
using RelationshipDepict.Import.View;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The web site stand-in (stubs/WebSite) started in this process where the "mainwebsite" setting
    /// points (a free port of this machine), with a user signed in through its OpenID sign-in as the
    /// login window does; the jobs that go through it run as the program joins them.
    /// </summary>
    public class WebSiteFixture : IDisposable
    {
        /// <summary>
        /// The order matters: the site must run before the sign-in because the OIDC authority lives
        /// on it, and the user is set last from the issued tokens.
        /// </summary>
        public WebSiteFixture()
        {
            // Under Mono the settings are read again, from the entry assembly's file, once the sign-in has run.
            EntryAssembly.Ensure();
            // Where the program looks for its web site: a port of this machine that nothing else holds.
            Address = ConfigurationManager.AppSettings["mainwebsite"];
            // A folder unique to each fixture, so runs never share files; Dispose deletes it.
            Folder = Path.Combine(Path.GetTempPath(), "website-" + Guid.NewGuid().ToString("N"));
            Site = new WebSite.Site(Address, Folder);
            Site.Start();

            // The container is set up only once per process, so a fixture created after another
            // test already set it up reuses it.
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = new ProxyFactory();
            // Mono.Runtime resolves only under Mono, and the provider is swapped before LoginAsync
            // checks the identity token.
            if (Type.GetType("Mono.Runtime") != null)
            {
                CryptoProviderFactory.Default.CustomCryptoProvider = new MonoRsaCheck();
            }
            // Result blocks the constructor until sign-in ends; a failed sign-in surfaces as an
            // AggregateException that fails the fixture.
            var login = new UserToken(new OidcClient(new OidcClientOptions
            {
                Authority = Address + "/Id4",
                ClientId = "https_wpf",
                Scope = "openid profile offline_access ctapi",
                RedirectUri = Address + "/aboutUs",
                Browser = new SignInForm("测试员"),
            }).LoginAsync(new LoginRequest()).Result);
            // The account doubles as the display name.
            SystemContext.User = new AppUserInfo { AccessToken = login.AccessToken, UserID = login.UserId, UserAccount = login.UserAccount, RefreshToken = login.RefreshToken, AccessTokenExpiration = login.AccessTokenExpiration, UserName = login.UserAccount };
        }

        public string Address { get; }

        public string Folder { get; }

        public WebSite.Site Site { get; }

        /// <summary>
        /// Resolved from the container on each access.
        /// </summary>
        public IRelationshipDepict Service => Container.Resolve<IRelationshipDepict>();

        /// <summary>
        /// The site is stopped before its folder is deleted recursively.
        /// </summary>
        public void Dispose()
        {
            Site.Dispose();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Under Mono, IdentityModel checks RS256 through a key container Mono lacks ("Keyset does not
        /// exist"); the identity token's signature is checked here with the key's own parameters.
        /// </summary>
        private class MonoRsaCheck : ICryptoProvider
        {
            /// <summary>
            /// Claims only RS256 with an RsaSecurityKey; every other algorithm or key stays with
            /// the default provider.
            /// </summary>
            public bool IsSupportedAlgorithm(string algorithm, params object[] args) => algorithm == SecurityAlgorithms.RsaSha256 && args.FirstOrDefault() is RsaSecurityKey;

            /// <summary>
            /// args[0] is the RsaSecurityKey that IsSupportedAlgorithm required.
            /// </summary>
            public object Create(string algorithm, params object[] args) => new Verifier((RsaSecurityKey)args[0], algorithm);

            /// <summary>
            /// Nothing to release: each Verify creates and disposes its own RSA instance.
            /// </summary>
            public void Release(object cryptoInstance)
            {
            }

            private class Verifier : SignatureProvider
            {
                public Verifier(RsaSecurityKey key, string algorithm) : base(key, algorithm)
                {
                }

                /// <summary>
                /// Only verification is needed for the identity token, so signing is refused.
                /// </summary>
                public override byte[] Sign(byte[] input) => throw new NotSupportedException();

                public override bool Verify(byte[] input, byte[] signature)
                {
                    // An RSA instance built from the key's parameters avoids the key container;
                    // VerifyData hashes the input with SHA-256 and checks a PKCS#1 v1.5 signature.
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        rsa.ImportParameters(((RsaSecurityKey)Key).Parameters);
                        return rsa.VerifyData(input, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    }
                }

                protected override void Dispose(bool disposing)
                {
                }
            }
        }

        /// <summary>The browser of the sign-in: sends the account on the site's sign-in form and hands back where it is sent.</summary>
        private class SignInForm : IBrowser
        {
            /// <summary>
            /// Sent as the "account" field of the sign-in form.
            /// </summary>
            private readonly string account;

            public SignInForm(string account)
            {
                this.account = account;
            }

            public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            {
                // Redirects are not followed, so the reply's Location header is the redirect
                // target and not a later page.
                using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    var answer = await http.PostAsync(options.StartUrl, new FormUrlEncodedContent(new Dictionary<string, string> { ["account"] = account }));
                    // The redirect URL carries the sign-in response that OidcClient reads to
                    // finish the login.
                    return new BrowserResult { ResultType = BrowserResultType.Success, Response = answer.Headers.Location.ToString() };
                }
            }
        }
    }

    /// <summary>
    /// Tests in the same named collection never run in parallel with each other, which keeps them
    /// from working on the same archive folders at once.
    /// </summary>
    [Collection("Community archive folders")]
    public class WebSiteTests : IClassFixture<WebSiteFixture>
    {
        /// <summary>
        /// One fixture instance, and so one site and one sign-in, is shared by every test in this
        /// class.
        /// </summary>
        private readonly WebSiteFixture site;

        public WebSiteTests(WebSiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Polls up to 600 times at 100 ms, about 60 seconds, then asserts once more, so a
        /// condition that never holds fails the test.
        /// </summary>
        private static void WaitUntil(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(done());
        }

        [Fact]
        public void PublishedDiagramIsListedViewedLikedAndTakenWithItsPicturesIntoANewCase()
        {
            var service = site.Service;
            // A unique name lets the shared diagram and its copied case be found among data left
            // by other runs.
            var name = "社区 " + Guid.NewGuid().ToString("N");
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = name, Code = "S-1" });
            // The diagram view answers the publish window's call for the PDF.
            MessageEventHandler pdf = (sender, args) =>
            {
                // Writes a minimal PDF at the path the publish window supplies, then reports
                // success with a null exception and the same path.
                File.WriteAllText((string)args.Argument, "%PDF-1.4");
                MessageEventBus.Instance.Publish(MessageTokens.CommunityDiagramPDFExportFinish, sender, new MessageEventArgs { Argument = Tuple.Create<Exception, string>(null, (string)args.Argument) });
            };
            MessageEventBus.Instance.Subscribe(MessageTokens.CommunityDiagramPDFExportStart, pdf);
            // Stays null unless the copied case is found, so the cleanup deletes a copy only when
            // one exists.
            string newTaskId = null;
            try
            {
                var chartId = service.AddRelationshipChart(new RelationshipChartDto { TaskId = taskId, Name = "关系图1", DiagramData = "{\"Nodes\":[]}" });
                var content = Guid.NewGuid().ToByteArray();
                // MD5 as uppercase hex without dashes, e.g. "AB-CD-…" becomes "ABCD…".
                var md5 = BitConverter.ToString(MD5.Create().ComputeHash(content)).Replace("-", "");
                // The out value is not needed; the returned id names the file for the upload.
                var fileId = service.CreateFile(new FileInfoDTO { Name = "照片", Extension = ".png", Filesize = content.Length, Md5 = md5 }, out _).ToString();
                // The whole content goes in one chunk starting at offset 0.
                service.UploadFileTrunk(Guid.Parse(fileId), content, 0, content.Length);
                var person = new PersonDto { Id = Guid.NewGuid().ToString(), TaskId = taskId, Name = "张三", DisplayIconList = new List<AttachDto> { new AttachDto { FileID = fileId, FileName = "照片", Extension = ".png", FileSize = content.Length } } };
                // The diagram data references both the person id and the file id, so the copy's
                // data can later be checked for both being replaced.
                var data = "{\"Nodes\":[{\"Id\":\"" + person.Id + "\",\"DisplayIconList\":[{\"FileID\":\"" + fileId + "\"}]}]}";
                service.UpdateRSChartDiagram(new UpdateDiagramDto
                {
                    TaskId = taskId, DiagramId = chartId, DiagramData = data,
                    UpdateObject = new List<RelationshipDtoBase> { person }, ObjectIds = new List<string> { person.Id }, DeleteObjectIds = new List<string>()
                });
                // A note on the chart: the community carries pictures only.
                var text = Guid.NewGuid().ToByteArray();
                // This .txt attachment on the chart must not appear in the copied case.
                var noteId = service.CreateFile(new FileInfoDTO { Name = "询问笔录", Extension = ".txt", Filesize = text.Length, Md5 = BitConverter.ToString(MD5.Create().ComputeHash(text)).Replace("-", "") }, out _);
                service.UploadFileTrunk(noteId, text, 0, text.Length);
                var note = service.GetFileInfo(noteId);
                // Setting both ids attaches the note to the chart itself.
                note.DiagramId = note.MasterDiagramId = chartId;
                service.AddAttachFile(note);
                var publish = new StartPublicViewModel();
                publish.InitParm(new Dictionary<string, object> { ["taskid"] = taskId, ["diagramid"] = chartId, ["diagramtype"] = "关系", ["data"] = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 } });
                publish.Initialized();
                // Publishing is only set up once initialisation has finished.
                WaitUntil(() => !publish.IsBusy);
                publish.TypeSelectCommand.Execute(null);
                publish.CommunityFileName = name;
                // Accepting the rule is required before confirming.
                publish.CheckRule = true;
                publish.RuleCheckCommand.Execute(null);
                // Confirming asks for the PDF, which the handler above answers, and then uploads.
                publish.ConfirmCommand.Execute(null);
                WaitUntil(() => !publish.IsUploading);
                // An empty loading text marks a publish that finished without error.
                Assert.Equal("", publish.LoadingText);

                // The preview view model is set up front because the preview command assigns the
                // chosen diagram to it.
                var home = new CommunityHomeViewModel { PreviewDiagramVM = new PreviewDiagramViewModel() };
                home.InitParm();
                // The list loads asynchronously, so the wait needs both the diagram present and
                // the page no longer busy.
                WaitUntil(() => home.ShareDiagramList.Any(d => d.Title == name) && !home.IsBusy);
                var diagram = home.ShareDiagramList.Single(d => d.Title == name);
                Assert.Equal("关系", diagram.ClientModuleCategory);
                home.PreviewDiagramCommand.Execute(diagram);
                Assert.Same(diagram, home.PreviewDiagramVM.PreviewDiagramModel);
                home.LaudDiagramCommand.Execute(diagram);
                Assert.True(diagram.IsLaud);
                // Applying the diagram creates a new case from it; the wait covers that work.
                home.ApplyDiagramCommand.Execute(diagram);
                WaitUntil(() => !home.IsBusy);

                // The site counted the glance, the like and the use.
                home.ToSearchDiagram();
                WaitUntil(() => home.ShareDiagramList.Any(d => d.Title == name) && !home.IsBusy);
                var listed = home.ShareDiagramList.Single(d => d.Title == name);
                // Each action was done once, so browse, like and use must each read 1.
                Assert.Equal(new[] { 1, 1, 1 }, new[] { listed.Browse, listed.Laud, listed.UseNum });
                Assert.True(listed.IsLaud);

                // The new case holds the chart, the person and its picture under new ids.
                newTaskId = service.GetSurveyArchiveList(0, 1000).Single(a => a.Name == name + "(1)").Id;
                var newPerson = Assert.Single(service.GetPersonList(newTaskId));
                Assert.Equal("张三", newPerson.Name);
                Assert.NotEqual(person.Id, newPerson.Id);
                var newFileId = Assert.Single(newPerson.DisplayIconList).FileID;
                Assert.NotEqual(fileId, newFileId);
                // The copied picture has a new id but the same bytes.
                Assert.Equal(content, service.GetFileContent(Guid.Parse(newFileId)));
                var newChart = Assert.Single(service.GetRSChartList(newTaskId, true));
                // The copied diagram data is the original with both the person id and the file id
                // replaced by the new ones.
                Assert.Equal(data.Replace(person.Id, newPerson.Id).Replace(fileId, newFileId), newChart.DiagramData);
                // Only pictures are carried, so the note attached to the chart is not copied.
                Assert.Empty(service.GetAttachFilesByMasterId(newChart.Id, true));
            }
            finally
            {
                // Unsubscribing in finally stops this handler from answering PDF requests in later
                // tests.
                MessageEventBus.Instance.UnSubscribe(MessageTokens.CommunityDiagramPDFExportStart, pdf);
                service.DeleteSurveyArchive(taskId);
                if (newTaskId != null)
                {
                    service.DeleteSurveyArchive(newTaskId);
                }
            }
        }

        [Fact]
        public void IdlePublishWindowIgnoresTheFinishedPdfOfAnotherDiagram()
        {
            var publish = new StartPublicViewModel();
            try
            {
                // No picture data is passed, and the window is left idle without confirming.
                publish.InitParm(new Dictionary<string, object> { ["taskid"] = Guid.NewGuid().ToString(), ["diagramid"] = Guid.NewGuid().ToString(), ["diagramtype"] = "关系" });
                // The diagram page answers another publish window, for another diagram.
                MessageEventBus.Instance.Publish(MessageTokens.CommunityDiagramPDFExportFinish, Guid.NewGuid().ToString(), new MessageEventArgs { Argument = Tuple.Create<Exception, string>(null, "other.PDF") });
                // Gives any handler on the bus time to act before the state is checked.
                Thread.Sleep(1000);
                // The loading text must stay unset and the button text unchanged, showing the
                // window ignored the message.
                Assert.Null(publish.LoadingText);
                Assert.Equal("确定", publish.ButtonText);
            }
            finally
            {
                publish.Dispose();
            }
        }

        [Fact]
        public void TemplateSubmittedFromOneImportIsDownloadedUnderItsNameInAnother()
        {
            var service = site.Service;
            // Both the upload and the download use this template type.
            var type = TemplateTypes.特服号模板;
            var name = "云端模板" + Guid.NewGuid().ToString("N");
            // A template with one column mapping, which is checked again after the download.
            var made = new MapTemplate { Id = Guid.NewGuid().ToString(), Name = name, TemplateType = (int)type, Maps = new List<TableHeaderMap> { new TableHeaderMap { MapCellName = "号码", Header = new TableHeader { key = "Number", DisplayName = "号码" } } } };
            var file = Path.Combine(site.Folder, name + ".map");
            // The file holds the template as converted for upload.
            File.WriteAllBytes(file, ImportHelper.DataTemplateConverter(made).Content);

            var upload = new TemplateUploadViewModel();
            upload.InitParm(new Dictionary<string, object> { ["localfilepath"] = file, ["datatype"] = type.ToString() });
            string finished = null, failed = null;
            // The callbacks are set before confirming so that neither outcome is missed.
            upload.FinishAct = message => finished = message;
            upload.ShowFailAct = (path, message) => failed = message;
            upload.ConfirmCommand.Execute(null);
            // Either callback ends the wait; the test then requires that no failure was reported.
            WaitUntil(() => finished != null || failed != null);
            Assert.Null(failed);

            var download = TemplateDownloadManager.GetOrCreateDownloadManager(type);
            download.Init();
            // The manager starts by checking for updates; the wait ends once it leaves that state.
            WaitUntil(() => download.TemplateImportStatue != TemplateImportForShow.更新检查中);
            // The template submitted above is not local yet, so the manager must report it as
            // needing a download.
            Assert.Equal(TemplateImportForShow.NeedDownload, download.TemplateImportStatue);
            download.StartUpdateCommand.Execute(null);
            WaitUntil(() => download.TemplateImportStatue != TemplateImportForShow.下载中);
            Assert.Equal(TemplateImportForShow.下载完成, download.TemplateImportStatue);
            // Only this run's template is matched by its unique name.
            var saved = service.GetAllTemplates(type).Where(t => t.Name == name).ToList();
            try
            {
                // Exactly one copy must be saved, marked with the shared-cloud source value.
                Assert.Equal("云端共享", Assert.Single(saved).Source);
                Assert.Equal("号码", ImportHelper.MapTemplateConverter(saved[0]).Maps.Single().MapCellName);
            }
            finally
            {
                // Deleting in finally keeps later runs from seeing this template.
                service.DeleteTemplates(saved.Select(t => t.Id).ToList());
            }
        }

        [Fact]
        public void PictureAttachedInACaseGoesIntoItsShareArchive()
        {
            var service = site.Service;
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "附图 " + Guid.NewGuid().ToString("N"), Code = "S-2" });
            try
            {
                var chartId = service.AddRelationshipChart(new RelationshipChartDto { TaskId = taskId, Name = "关系图1", DiagramData = "{\"Nodes\":[]}" });
                var content = Guid.NewGuid().ToByteArray();
                var md5 = BitConverter.ToString(MD5.Create().ComputeHash(content)).Replace("-", "");
                // Here the returned Guid is kept as it is and used directly in the calls below.
                var fileId = service.CreateFile(new FileInfoDTO { Name = "现场照片", Extension = ".png", Filesize = content.Length, Md5 = md5 }, out _);
                service.UploadFileTrunk(fileId, content, 0, content.Length);
                var picture = service.GetFileInfo(fileId);
                picture.DiagramId = picture.MasterDiagramId = chartId;
                // The picture is tied to the chart and to a node id.
                picture.NodeId = Guid.NewGuid().ToString();
                service.AddAttachFile(picture);

                var package = Path.Combine(site.Folder, "share.tzfile");
                // Writes the share package for this case and chart into the site's temp folder.
                CommunityExport.ExportTask(taskId, chartId, package, 0);
                // The import unpacks the package and returns the folder it unpacked into.
                var dir = new CommunityExport().ImportCommunityFile(File.ReadAllBytes(package));

                // The stored file goes in as it is kept: encrypted with its MD5.
                Assert.Equal(content, Miverio.IA.Infrastructure.Core.Security.AESHelper.Decrypt(md5, File.ReadAllBytes(Path.Combine(dir, "Files", fileId + ".hrstfile"))));
            }
            finally
            {
                // The test archive is deleted even when an assertion fails.
                service.DeleteSurveyArchive(taskId);
            }
        }
    }
}
