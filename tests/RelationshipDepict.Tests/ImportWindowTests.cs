using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using NPOI.XSSF.UserModel;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using RelationshipDepict.Import.ImportHandlers;
using RelationshipDepict.Import.ServiceProxy;
using RelationshipDepict.Import.View;
using RelationshipDepict.Interface;
using Xunit;
using TemplateTypes = RelationshipDepict.Dto.Enum.TemplateTypes;
using TemplateModel = RelationshipDepict.Import.TemplateModel;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The import window's view model as navigation makes it from its URL. Under Mono its disposal
    /// stops at its last steps, where TableMapComboBoxBehavior reads WPF resources; what runs before stays.
    /// </summary>
    public class ImportWindowProbe : ImportViewModel
    {
        protected override void Dispose(bool disposing)
        {
            try { base.Dispose(disposing); } catch (TypeInitializationException) { }
        }
    }

    /// <summary>
    /// What the import screen does after the rows are stored: the clean-up the service runs
    /// (HandleAfterImportCompleted, which draws the accounts out of bank bills and finds repeats),
    /// the repeat-detail window, the account-opening merge, and template management.
    /// </summary>
    public class ImportWindowTests : IDisposable
    {
        private readonly List<string> files = new List<string>();
        private readonly IRelationshipDepict service;
        private readonly string taskId;

        public ImportWindowTests()
        {
            EntryAssembly.Ensure();
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            service = Container.Resolve<IRelationshipDepict>();
            SystemContext.ProxyFactory = new ProxyFactory();
            taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "窗口 " + Guid.NewGuid().ToString("N"), Code = "W-1" });
        }

        public void Dispose()
        {
            service.DeleteSurveyArchive(taskId);
            files.ForEach(File.Delete);
        }

        /// <summary>
        /// Reads a one-sheet workbook (header in the first row) with the template mapping each
        /// key to the column of the same name, as ImportViewModel.CreateFile builds the entry, and
        /// imports it as the screen does: convert, batch, commit, then the service's clean-up.
        /// </summary>
        private ImportState Import(TemplateTypes type, (string key, string column)[] maps, params string[][] rows)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            using (var stream = File.Create(path))
            {
                book.Write(stream);
            }
            files.Add(path);
            var template = new MapTemplate
            {
                Id = Guid.NewGuid().ToString(),
                TemplateType = (int)type,
                Maps = maps.Select(m => new TableHeaderMap { MapCellName = m.column, Header = new TableHeader { key = m.key, DisplayName = m.column } }).ToList()
            };
            if (type == TemplateTypes.银行流水模板)
            {
                template.Extend = new BankFlowMapExtend
                {
                    InMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "贷" },
                    OutMap = new BankFlowDirectionMap { Header = "借贷标志", Operate = OperatorTypes.等于.ToString(), Rule = "借" }
                };
            }
            var reader = FileReaderFactory.CreatFileReader(path, false);
            var header = reader.GetTableHeader(new TableHeaderExtractRule { Rule = "(" + string.Join(")|(", rows[0]) + ")", MatchCount = 2 }).Single();
            var file = new ImportFileViewModel { FilePath = path, FileName = Path.GetFileName(path), ComFileReader = reader, HeaderIndex = header, Sheet = header.SheetName, Template = template, TemplateType = (int)type };

            var handler = ImportHandlerFactory.GetImportHandler(taskId, type);
            var importNo = Guid.NewGuid().ToString();
            var log = new StringBuilder();
            handler.Import(importNo, handler.Convert(file, importNo, ref log));
            var state = handler.Commit(importNo);
            var after = ((IImport)ImportDataServiceProxy.Instance).HandleAfterImportCompleted(new List<string> { importNo });
            state.RepeatList = state.RepeatList ?? after.RepeatList;
            return state;
        }

        private static readonly (string, string)[] BankMaps = { ("AccountNumber", "账号"), ("AccountName", "户名"), ("TradeDate", "交易日期"), ("TradeMoney", "交易金额") };

        /// <summary>
        /// A bank statement imported twice: the second time every row is a repeat, and the
        /// repeat-detail window the screen opens for it (PopupWindow("BankRepeatViewModel", ...,
        /// repeatList), whose navigation hands the list over as "data") shows those rows.
        /// </summary>
        [Fact]
        public void RepeatWindowShowsTheRowsTheImportFoundRepeated()
        {
            var account = "6216" + DateTime.Now.Ticks.ToString().Substring(6);
            var rows = new[]
            {
                new[] { "账号", "户名", "交易日期", "交易金额", "借贷标志" },
                new[] { account, "王五", "2024-05-01 09:00:00", "300", "借" },
                new[] { account, "王五", "2024-05-02 10:00:00", "120.5", "贷" },
            };
            try
            {
                Assert.Equal(2, Import(TemplateTypes.银行流水模板, BankMaps, rows).InsertCount);
                var again = Import(TemplateTypes.银行流水模板, BankMaps, rows);
                Assert.Equal(2, again.RepeatCount);

                var window = new BankRepeatViewModel();
                window.InitParm(new Dictionary<string, object> { { "title", "银行重复交易流水详情" }, { "data", again.RepeatList } });

                Assert.Equal("银行重复交易流水详情", window.Name);
                Assert.Equal(new[] { 120.5, 300 }, window.ItemSource.Select(b => b.TradeMoney).OrderBy(m => m));
                Assert.All(window.ItemSource, b => Assert.Equal(account, b.AccountNumber));
            }
            finally
            {
                DeleteAccount(account);
            }
        }

        /// <summary>
        /// An account first drawn from bank bills (no opening data), then the opening list
        /// imported: the list's opening date, type and other fields fill the record, the name
        /// from the bills stays, and the row counts as imported, not as a repeat.
        /// </summary>
        [Fact]
        public void OpeningListFillsTheAccountDrawnFromBankBills()
        {
            var account = "6215" + DateTime.Now.Ticks.ToString().Substring(6);
            try
            {
                Import(TemplateTypes.银行流水模板, BankMaps,
                    new[] { "账号", "户名", "交易日期", "交易金额", "借贷标志" },
                    new[] { account, "赵六", "2024-05-01 09:00:00", "300", "借" });
                var drawn = service.GetBankAccountInfoByAccount(account);
                Assert.Equal(2, drawn.Source);
                Assert.Equal(DateTime.MinValue, drawn.OpenaccountDate);

                var state = Import(TemplateTypes.开户信息模板,
                    new[] { ("Account", "账号"), ("AccountName", "户名"), ("OpenAccountDate", "开户日期"), ("OpenAccountType", "开户方式"), ("Currency", "币种"), ("MobileBankNo", "手机号") },
                    new[] { "账号", "户名", "开户日期", "开户方式", "币种", "手机号" },
                    new[] { account, "赵六六", "2019-04-05", "柜面", "人民币", "13800000009" });

                Assert.Equal(1, state.InsertCount);
                Assert.Equal(0, state.RepeatCount);
                var merged = service.GetBankAccountInfoByAccount(account);
                Assert.Equal(new DateTime(2019, 4, 5), merged.OpenaccountDate);
                Assert.Equal("柜面", merged.OpenaccountType);
                Assert.Equal("人民币", merged.currency);
                Assert.Equal("13800000009", merged.Phonenumber);
                Assert.Equal("赵六", merged.AccountName);
            }
            finally
            {
                DeleteAccount(account);
            }
        }

        /// <summary>
        /// Template management (import/TemplateManageViewModel): picking a type from the page's
        /// list and searching list that type's templates, the name filter finds one renamed as the
        /// preview's CompleteCommand saves it, and one deleted as DeleteModel does is gone.
        /// Rename and delete are done with the calls the commands make: EditCommand opens the
        /// preview window (its set-up reads WPF resources) and DeleteCommand asks through
        /// ToolDialog, neither of which runs without WPF.
        /// </summary>
        [Fact]
        public void TemplatePageListsRenamesAndDeletesTemplates()
        {
            var id = Guid.NewGuid().ToString();
            var name = "管理 " + Guid.NewGuid().ToString("N");
            var template = new MapTemplate { Id = id, Name = name, TemplateType = (int)TemplateTypes.开户信息模板, CreateTime = DateTime.Now, Maps = new List<TableHeaderMap> { new TableHeaderMap { MapCellName = "账号", Header = new TableHeader { key = "Account", DisplayName = "账号" } } } };
            ImportTemplateServiceProxy.Instance.AddTemplate(ImportHelper.DataTemplateConverter(template));
            try
            {
                var page = OpenTemplatePage(TemplateTypes.开户信息模板);
                Assert.True(SpinWait.SpinUntil(() => page.ItemSource?.Any(t => t.Id == id && t.Name == name) == true, 10000));

                template.Name = name + " 改";
                ImportTemplateServiceProxy.Instance.UpdateTemplate(ImportHelper.DataTemplateConverter(template));
                page.SearchModel.TemplateName = "改";
                page.SearchCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => page.ItemSource?.Any(t => t.Id == id && t.Name == template.Name) == true && page.ItemSource.All(t => t.Name.Contains("改")), 10000));

                ImportTemplateServiceProxy.Instance.DeleteTemplates(new List<string> { id });
                page.SearchCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => page.ItemSource != null && page.ItemSource.All(t => t.Id != id), 10000));
            }
            finally
            {
                service.DeleteTemplates(new List<string> { id });
            }
        }

        /// <summary>
        /// Opens the template page on a kind as a user does. On opening the page lists its default
        /// kind and loads its default map in the background, and the kind picked then lists in the
        /// background too; here those loads run one after another on this thread, so an earlier list
        /// never lands over a later one, nor a default map beside another test's reader.
        /// </summary>
        private static TemplateManageViewModel OpenTemplatePage(TemplateTypes type)
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var page = new TemplateManageViewModel();
                page.SearchModel.SelectTemplate = type.ToString();
                page.TemplateTypeChangedCommand.Execute(null);
                return page;
            }, CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, new InlineScheduler()).Result;
        }

        /// <summary>Runs each task where it is started, at once.</summary>
        private sealed class InlineScheduler : System.Threading.Tasks.TaskScheduler
        {
            protected override void QueueTask(System.Threading.Tasks.Task task) => TryExecuteTask(task);

            protected override bool TryExecuteTaskInline(System.Threading.Tasks.Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);

            protected override IEnumerable<System.Threading.Tasks.Task> GetScheduledTasks() => Enumerable.Empty<System.Threading.Tasks.Task>();
        }

        /// <summary>
        /// The template page's 导出 then 导入 (.map): a listed template written as
        /// ExportGridViewDataExecute writes it, deleted, then read back and added as OpenImportView
        /// does, is listed again with its maps. The steps after the folder and file dialogs are run
        /// as the commands run them; the dialogs need a desktop.
        /// </summary>
        [Fact]
        public void TemplateExportedAndImportedAgainIsListedWithItsMaps()
        {
            var id = Guid.NewGuid().ToString();
            var name = "导出 " + Guid.NewGuid().ToString("N");
            var template = new MapTemplate { Id = id, Name = name, TemplateType = (int)TemplateTypes.开户信息模板, CreateTime = DateTime.Now, Maps = new List<TableHeaderMap> { new TableHeaderMap { MapCellName = "账号", Header = new TableHeader { key = "Account", DisplayName = "账号" } }, new TableHeaderMap { MapCellName = "户名", Header = new TableHeader { key = "AccountName", DisplayName = "户名" } } } };
            ImportTemplateServiceProxy.Instance.AddTemplate(ImportHelper.DataTemplateConverter(template));
            var path = Path.Combine(Path.GetTempPath(), name + ".map");
            files.Add(path);
            var model = typeof(TemplateModel).GetProperty("Model", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                var page = OpenTemplatePage(TemplateTypes.开户信息模板);
                Assert.True(SpinWait.SpinUntil(() => page.ItemSource?.Any(t => t.Id == id) == true, 10000));

                var exported = new TemplateModel((DataTemplateDto)model.GetValue(page.ItemSource.Single(t => t.Id == id))) { Id = "", CreateTime = DateTime.MinValue, Creator = "" };
                ((DataTemplateDto)model.GetValue(exported)).Id = "";
                File.WriteAllBytes(path, SerializeHelp.BinarySerializer(exported, new TmplateSerializationBinder()));
                ImportTemplateServiceProxy.Instance.DeleteTemplates(new List<string> { id });

                var imported = SerializeHelp.BinaryDeserialize<TemplateModel>(File.ReadAllBytes(path), new TmplateSerializationBinder());
                id = imported.Id = Guid.NewGuid().ToString();
                var dto = (DataTemplateDto)model.GetValue(imported);
                dto.Id = id;
                Assert.Equal(page.SearchModel.SelectTemplate, imported.TemplateType);
                ImportTemplateServiceProxy.Instance.AddTemplate(dto);
                page.RefreshByCondition();
                Assert.True(SpinWait.SpinUntil(() => page.ItemSource?.Any(t => t.Id == id && t.Name == name) == true, 10000));
                var listed = ImportHelper.MapTemplateConverter((DataTemplateDto)model.GetValue(page.ItemSource.Single(t => t.Id == id)));
                Assert.Equal(new[] { "Account:账号", "AccountName:户名" }, listed.Maps.Select(m => m.Header.key + ":" + m.MapCellName));
            }
            finally
            {
                service.DeleteTemplates(new List<string> { id });
            }
        }

        /// <summary>
        /// The imports the diagram page opens (MainViewModel: bank, calls, persons, each by its
        /// TemplateType): on closing after targets were found the import window names its kind in
        /// RefreshurFromImportData, and that text must be one MainViewModel.PhoneDetailChanged
        /// compares. MainViewModel's type can't be set up under Mono (its type initializer registers
        /// WPF command bindings), so the names it compares are read from the handler's own string
        /// literals; the target stands in for an import, which runs from the progress window.
        /// </summary>
        [Fact]
        public void ImportKindsAreSentByTheNamesTheDiagramPageCompares()
        {
            var handler = typeof(MainViewModel).GetMethod("PhoneDetailChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            var il = handler.GetMethodBody().GetILAsByteArray();
            var compared = new List<string>();
            for (int i = 0; i + 4 < il.Length; i++)
            {
                try { if (il[i] == 0x72) compared.Add(handler.Module.ResolveString(BitConverter.ToInt32(il, i + 1))); } catch (ArgumentException) { }
            }
            var sent = new List<string>();
            var titles = new List<string>();
            MessageEventHandler take = (s, e) => sent.Add((string)((object[])e.Argument)[0]);
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshurFromImportData, take);
            try
            {
                foreach (var kind in new[] { TemplateTypes.银行流水模板, TemplateTypes.话单清单模板, TemplateTypes.人员模板 })
                {
                    var window = new ImportViewModel();
                    window.InitParm(new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "TaskId", taskId }, { "TemplateType", kind } } } });
                    window.Initialized();
                    ((List<string>)typeof(ImportViewModel).GetField("TargetList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).Add("13800000000");
                    window.Windowbase.ClosedCommand.Execute(null);
                    titles.Add(window.Name);
                }
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshurFromImportData, take);
            }
            Assert.Equal(3, sent.Distinct().Count());
            Assert.All(sent, s => Assert.Contains(s, compared));
            Assert.Equal(new[] { "导入资金数据文件", "导入话单数据文件", "导入人员数据文件" }, titles);
        }

        /// <summary>
        /// 批量导入 on 开户信息, the window closed, then 批量导入 on 机主资料: each page opens the
        /// import window by its URL with its TemplateType (a plain Window here; RsToolWindow needs
        /// the real WPF), and the second window is of the second kind.
        /// </summary>
        [Fact]
        public void ImportWindowOpenedAgainAfterClosingIsOfTheNewKind()
        {
            NavigationService.RegisterModel("dataimport/importviewmodel", typeof(ImportWindowProbe));
            var titles = new List<string>();
            try
            {
                foreach (var kind in new[] { TemplateTypes.开户信息模板, TemplateTypes.手机资料模板 })
                {
                    HViewModelBase window = null;
                    new NavigationService(Guid.NewGuid().ToString()).OpenWindow<System.Windows.Window>(new Uri("tortavio://dataimport/importviewmodel"), m => window = m, new Dictionary<string, object> { { "TemplateType", kind } });
                    titles.Add(window.Name);
                    window.Windowbase.Close();
                }
            }
            finally
            {
                NavigationService.RegisterModel("dataimport/importviewmodel", typeof(ImportViewModel));
            }
            Assert.Equal(new[] { "导入开户信息数据文件", "导入手机资料数据文件" }, titles);
        }

        /// <summary>
        /// The import window's 调整模板 on a text file (header and 150 rows): the preview opens as
        /// FilePreviewCommandExecute opens it, showing the first page, and 加载更多 brings the rest,
        /// each row once. The view's grid can't be made here, so its refresh after the rows are
        /// merged into Data stops at the missing grid.
        /// </summary>
        [Fact]
        public void PreviewLoadMoreBringsTheRowsAfterTheFirstPage()
        {
            var lines = new List<string> { "账号,户名,交易日期,交易金额" };
            lines.AddRange(Enumerable.Range(1, 150).Select(i => $"62{i:D6},王{i},2024-05-01,{i}"));
            var file = PreviewFile(".csv", lines);

            var preview = OpenPreview(file);
            Assert.Equal(99, preview.Data.Rows.Count);
            preview.LoadMoreCommand.Execute(null);

            var accounts = preview.Data.Rows.Cast<System.Data.DataRow>().Select(r => r["账号"].ToString()).ToList();
            Assert.Equal(Enumerable.Range(1, 150).Select(i => $"62{i:D6}"), accounts);
        }

        /// <summary>
        /// A constant column added in the preview (AddMapCellViewModel, kept in AddColums and added
        /// to the file's table), the preview closed and opened again for the same file: the cached
        /// table is shown again with that column, once.
        /// </summary>
        [Fact]
        public void PreviewOpenedAgainAfterAConstantColumnShowsTheFile()
        {
            var file = PreviewFile(".csv", new List<string> { "账号,户名,开户日期,开户方式", "6210001,王五,2019-04-05,柜面" });
            var first = OpenPreview(file);
            Assert.NotNull(first.Data);
            first.Data.Columns.Add(new System.Data.DataColumn { ColumnName = "开户行", DefaultValue = "工行" });
            FilePreviewViewModel.AddColums[file.Id] = new Dictionary<string, KeyValuePair<string, string>> { { "开户行", new KeyValuePair<string, string>("Bank", "工行") } };
            try
            {
                var again = OpenPreview(file);
                Assert.NotNull(again.Data);
                Assert.Single(again.Data.Columns.Cast<System.Data.DataColumn>(), c => c.ColumnName == "开户行");
                Assert.Equal("工行", again.Data.Rows[0]["开户行"]);
            }
            finally
            {
                FilePreviewViewModel.AddColums.Remove(file.Id);
            }
        }

        /// <summary>A text file as ImportViewModel.CreateFile enters it (reader, header, row count).</summary>
        private ImportFileViewModel PreviewFile(string extension, List<string> lines)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllLines(path, lines, Encoding.UTF8);
            files.Add(path);
            var reader = FileReaderFactory.CreatFileReader(path, false);
            var header = reader.GetTableHeader(new TableHeaderExtractRule { Rule = "(账号)|(户名)", MatchCount = 2 }).Single();
            return new ImportFileViewModel { FilePath = path, FileName = Path.GetFileName(path), ComFileReader = reader, HeaderIndex = header, Sheet = header.SheetName, DataRows = reader.LinesCount(header.SheetName), TemplateType = (int)TemplateTypes.开户信息模板 };
        }

        /// <summary>
        /// Opens the preview with what FilePreviewCommandExecute hands it and waits for its read.
        /// Its set-up ends at TableMapComboBoxBehavior, which reads WPF resources; what runs before stays.
        /// </summary>
        private static FilePreviewViewModel OpenPreview(ImportFileViewModel file)
        {
            var preview = new FilePreviewViewModel();
            preview.InitParm(new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "TemplateType", TemplateTypes.开户信息模板 }, { "DefaultMapTemplate", new MapTemplate { Id = Guid.NewGuid().ToString(), TemplateType = (int)TemplateTypes.开户信息模板 } }, { "File", file } } } });
            Assert.Same(file, preview.File);
            preview.Initialized();
            Assert.True(SpinWait.SpinUntil(() => !preview.IsBusy, 10000));
            return preview;
        }

        private void DeleteAccount(string account)
        {
            var opened = service.GetBankAccountInfoByAccount(account);
            if (opened != null) service.DeleteBankAccountInfo(opened.Id);
        }
    }
}
