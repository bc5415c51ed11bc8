/*
 * Tests RelationDiagramViewModel's diagram jobs: undo and redo of links, frame membership and
 * frame titles, the call-and-money filter, save and reopen, relations drawn by analyses over
 * imported call and bank rows, person imports, fast in/out from a card's menu, and merges of
 * same-name places, events and companies. AccountFastInOutFilterProbe takes the navigation
 * registration for the filter so the fast in/out test can reach the instance that navigation
 * makes. ScreenService sets up the container and proxy factory before any service call. Import
 * sends each batch through Import, ImportCommit and HandleAfterImportCompleted in that order.
 * Tests that write to the database make their own archive and chart and delete them in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The fast in/out filter as navigation makes it from its URL, kept so that the test sees it. Under Mono
    /// the window (RsToolWindow) can't be made, so the open callback that wires ConfirmComplated does not run.
    /// </summary>
    public class AccountFastInOutFilterProbe : AccountFastInOutFilterViewModel
    {
        /// <summary>
        /// Static and overwritten by every probe that is initialised, so it holds the most recently
        /// opened filter; only the fast in/out test reads it, after its menu click.
        /// </summary>
        public static AccountFastInOutFilterProbe Opened;

        /// <summary>
        /// The instance is stored before base.InitParm runs, so Opened is set even if the base
        /// initialisation throws.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            Opened = this;
            base.InitParm(param);
        }
    }

    /// <summary>
    /// The relationship diagram page's jobs through RelationDiagramViewModel (it loads under Mono
    /// with the WPF stand-in): undo/redo of the diagram's steps, and a diagram saved and read back
    /// through the service from the container, and the money relations the diagram draws from
    /// imported bills, against MariaDB on 127.0.0.1. Bank-bill imports run in BusinessTests'
    /// collection, as the analysis tests do.
    /// </summary>
    [Collection("Test collection for RelationshipDepict.Tests.BusinessTests")]
    public class DiagramJobTests
    {
        /// <summary>
        /// Initialises the container only when none is current, so later calls in the same process
        /// reuse it; the proxy factory is replaced on every call before the service is resolved.
        /// </summary>
        private static IRelationshipDepict ScreenService()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = new ProxyFactory();
            return Container.Resolve<IRelationshipDepict>();
        }

        /// <summary>A person's node as the diagram's converter makes it, without the font and outline styles (WPF media types).</summary>
        private static RelationshipNode Person(RelationDiagramViewModel model, string name)
        {
            // The node takes its content's Id, so node.Id and the person's Id are one string; link
            // contents built later from a.Id and b.Id match the nodes through this.
            var person = new PersonInfoModel { Id = Guid.NewGuid().ToString(), Name = name };
            var node = new RelationshipNode { Id = person.Id, Content = person };
            // Added straight to DiagramSource, so the returned node is already on the diagram when
            // a test links or frames it.
            model.DiagramSource.AddNode(node);
            return node;
        }

        private static void Import(IRelationshipDepict service, string task, IEnumerable<ImportBase> rows)
        {
            // One import number per batch; all three service calls below are keyed on it.
            var importNo = Guid.NewGuid().ToString();
            var list = rows.ToList();
            // Ids are filled only where a row has none (??), and every row is stamped with the
            // batch number and the case's task.
            list.ForEach(T => { T.Id = T.Id ?? Guid.NewGuid().ToString(); T.ImportNo = importNo; T.TaskId = task; });
            // The rows travel as one protobuf-serialised list of ImportBase, so bills, calls and
            // person rows all go through the same call.
            service.Import(importNo, SerializeHelp.ProtobufSerializer(list));
            // Committed before the after-import handling is run for the same number, in the order
            // these two calls are written.
            service.ImportCommit(importNo);
            service.HandleAfterImportCompleted(new List<string> { importNo });
        }

        /// <summary>
        /// A case with 张一, 李二, 王三 (a phone and a card each; phones[3] and [4] are nobody's); calls 张一→李二 ×2, 李二→王三,
        /// 王三→phones[3]; transfers 张一→李二 500 and 700, 李二→张一 300. Its chart is opened on the diagram's model.
        /// </summary>
        private static RelationDiagramViewModel PersonsCase(IRelationshipDepict service, out string[] phones, out string[] cards)
        {
            // The GUID gives each run's archive its own name.
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "D-29" });
            // Ticks modulo 10,000,000 lies in 0..9,999,999; adding 10,000,000 below gives an
            // eight-digit suffix, e.g. n = 1234567 gives 11234567 and phone 1 becomes "13" + "1" +
            // "11234567" = "13111234567".
            var n = DateTime.Now.Ticks % 10000000;
            // The locals p and c0 copy the out parameters because C# does not let a lambda use an
            // out parameter; five phones, of which only the first three get owners.
            var p = phones = Enumerable.Range(1, 5).Select(i => "13" + i + (n + 10000000)).ToArray();
            // Three cards, "62229" + i + the eight digits, one per person.
            var c0 = cards = Enumerable.Range(1, 3).Select(i => "62229" + i + (n + 10000000)).ToArray();
            var names = new[] { "张一", "李二", "王三" };
            // Person i gets phones[i] and cards[i], so phones[3] and phones[4] belong to nobody.
            for (var i = 0; i < 3; i++)
            {
                service.SavePerson(new PersonDto
                {
                    Id = Guid.NewGuid().ToString(), TaskId = task, Name = names[i], DisplayIconList = new List<AttachDto>(),
                    ElementList = new List<ElementDto> { new ElementDto { EType = "PHONE", ETypeID = Constant.PHONE_ELEMENT_ETypeID, EValue = p[i] }, new ElementDto { EType = "ACCOUNT", ETypeID = Constant.ACCOUNT_ELEMENT_ETypeID, EValue = c0[i] } }
                });
            }
            // The pairs give calls 张一→李二 twice, 李二→王三 and 王三→phones[3]; the index i sets each
            // call's minute so the four rows have different times.
            Import(service, task, new[] { (0, 1), (0, 1), (1, 2), (2, 3) }.Select((c, i) => (ImportBase)new MobileDataDto
            {
                PhoneNO = p[c.Item1], OtherPhoneNO = p[c.Item2], CallDirection = "主叫", CallDate = new DateTime(2024, 6, 1, 9, i, 0), TalkTime = 60, EqualHash = 2900 + i
            }));
            // The sign marks the direction: 500 and 700 are paid out by 张一 (TradeDirection true,
            // 出), -300 is received (进); amounts are stored as magnitudes and every bill sits on
            // 张一's card c0[0] against 李二's c0[1].
            Import(service, task, new[] { 500d, 700d, -300d }.Select((money, i) => (ImportBase)new BankBillDataDto
            {
                AccountNumber = c0[0], BankCardNumber = c0[0], MasterAccount = c0[0], AccountName = "张一", OtherAccountNumber = c0[1], OtherAccountName = "李二",
                TradeMoney = Math.Abs(money), MoneyCNY = Math.Abs(money), TradeDirection = money > 0, InIdentifying = money > 0 ? "出" : "进", Currency = "CNY", CashIdentifying = "转账",
                TradeDate = new DateTime(2024, 6, 2, 9, i, 0), EqualHash = 2910 + i, NoTimeEqualHash = 2910 + i, CreateTime = DateTime.Now
            }));
            // The chart starts with empty DiagramData and its new id becomes the model's Id.
            var model = new RelationDiagramViewModel { TaskId = task, Id = service.AddRelationshipChart(new RelationshipChartDto { TaskId = task, Name = "关系图", DiagramData = "" }) };
            // Loads the new chart into the model, so analyses draw on an opened chart as on the
            // page.
            model.GetRSChart(model.Id);
            return model;
        }

        /// <summary>The diagram's links as "source-target label arrow", with the nodes' names.</summary>
        private static string[] Links(RelationDiagramViewModel model)
        {
            // Casts both ends to PersonInfoModel, so it works only on diagrams whose nodes are all
            // persons; the ordinal sort makes the comparison independent of the order links were
            // added.
            return model.DiagramSource.InternalLinks.Select(L => ((PersonInfoModel)L.Source.Content).Name + "-" + ((PersonInfoModel)L.Target.Content).Name + " "
                + ((RelationLinkBase)L.Content).Content + " " + ((RelationLinkBase)L.Content).CapDirection).OrderBy(T => T, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void A_link_drawn_on_the_diagram_is_undone_redone_and_leaves_the_page_asking_to_save()
        {
            // A model with no task or chart: this test never touches the database.
            var model = new RelationDiagramViewModel();
            var link = new RelationshipLink(Person(model, "张三"), Person(model, "李四"));
            model.DiagramSource.AddLinkItem(link);
            // Taken after the link was added, so the add is the step that undo can reverse.
            var undo = model.GetUndoRedoService();

            Assert.True(model.IsNeedSave());
            Assert.True(undo.CanUndo());
            undo.Undo();
            // Undo takes out that same link instance, and redo puts it back.
            Assert.DoesNotContain(link, model.DiagramSource.InternalLinks);
            undo.Redo();
            Assert.Contains(link, model.DiagramSource.InternalLinks);
        }

        [Fact]
        public void A_node_deleted_from_a_frame_and_undone_redone_undone_is_in_the_frame_once()
        {
            var model = new RelationDiagramViewModel();
            var frame = new BorderBase { Id = Guid.NewGuid().ToString() };
            model.DiagramSource.AddNode(frame);
            var node = Person(model, "张三");
            // The node is both on the diagram and inside the frame, so deleting it must also deal
            // with the frame's list.
            frame.AddItem(node);
            var undo = model.GetUndoRedoService();

            // The delete, undo, redo and undo sequence checks that restoring the node twice leaves
            // one copy in the frame, not two.
            model.DiagramSource.DeleteItems(node);
            undo.Undo();
            undo.Redo();
            undo.Undo();
            Assert.Equal(1, frame.InternalItems.Count(T => T == node));
        }

        [Fact]
        public void A_frame_title_edited_twice_is_given_back_step_by_step_by_undo()
        {
            var model = new RelationDiagramViewModel();
            var frame = new BorderBase { Id = Guid.NewGuid().ToString(), Text = "甲组" };
            // what the diagram wires on each frame it makes
            frame.IsInEditModeChanged = (Action<RelationshipNode, bool, bool>)Delegate.CreateDelegate(typeof(Action<RelationshipNode, bool, bool>), model,
                typeof(RelationDiagramViewModel).GetMethod("BordeTextEdit", BindingFlags.NonPublic | BindingFlags.Instance));
            // Added after the handler is wired, so each title edit goes through BordeTextEdit.
            model.DiagramSource.AddNode(frame);
            foreach (var title in new[] { "乙组", "丙组" })
            {
                // Each title change is made between entering and leaving edit mode, as the page
                // does, giving one recorded step per round: 甲组→乙组, then 乙组→丙组.
                frame.IsInEditModel = true;
                frame.Text = title;
                frame.IsInEditModel = false;
            }

            var undo = model.GetUndoRedoService();
            // Undo goes one step at a time: first back to 乙组, then to 甲组.
            undo.Undo();
            Assert.Equal("乙组", frame.Text);
            undo.Undo();
            Assert.Equal("甲组", frame.Text);
        }

        [Fact]
        public void The_call_and_money_filter_keeps_the_links_between_the_persons_it_shows()
        {
            var model = new RelationDiagramViewModel();
            var a = Person(model, "张三");
            var b = Person(model, "李四");
            var c = Person(model, "王五");
            // Two links join 张三 and 李四, one of each kind; 王五 is joined to 张三 only by a manual
            // link.
            model.DiagramSource.AddLinkItem(new RelationshipLink(a, b) { Content = new PhoneRelationLink { SourceId = a.Id, TargetId = b.Id } });
            model.DiagramSource.AddLinkItem(new RelationshipLink(a, b) { Content = new BankRelationLink { SourceId = a.Id, TargetId = b.Id } });
            model.DiagramSource.AddLinkItem(new RelationshipLink(a, c) { Content = new ManualRelationLink { SourceId = a.Id, TargetId = c.Id } });

            // 只显示同时有通联与资金关系的对象
            model.UpdateDiagram(false);
            // With false, 王五 and his manual link are hidden: two persons and their phone and bank
            // links stay shown.
            Assert.Equal(2, model.DiagramSource.ShowItemsCount);
            Assert.Equal(2, model.DiagramSource.ShowLinksCount);
            model.UpdateDiagram(true);
            // With true, all three links are shown again.
            Assert.Equal(3, model.DiagramSource.ShowLinksCount);
        }

        [Fact]
        public async System.Threading.Tasks.Task A_saved_diagram_reopens_with_the_nodes_drawn_but_never_edited()
        {
            var service = ScreenService();
            var db = Container.Resolve<Data.IMysqlDb>();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "D-24" });
            // The chart is stored with an empty node list, so anything read back comes from this
            // test's save.
            var chart = service.AddRelationshipChart(new RelationshipChartDto { TaskId = task, Name = "关系图", DiagramData = "{\"Nodes\":[]}" });
            try
            {
                // nodes as target analysis adds them: drawn, never put in UpdateCacheItems
                var model = new RelationDiagramViewModel { TaskId = task, Id = chart };
                var a = Person(model, "甲");
                var b = Person(model, "乙");
                model.DiagramSource.AddLinkItem(new RelationshipLink(a, b));
                // Save's result is cast to Task so that it can be awaited before the chart is read
                // back.
                await (System.Threading.Tasks.Task)model.Save();
                Assert.False(model.IsSaveError);

                var reopened = new RelationDiagramViewModel();
                // Reads back the stored DiagramData as reopening the chart does.
                reopened.Deserialize(service.GetRSChart(chart).DiagramData);
                Assert.Equal(new[] { a.Id, b.Id }.OrderBy(T => T), reopened.Info.Nodes.Select(T => T.Id).OrderBy(T => T));
                Assert.Single(reopened.Info.Links);
            }
            finally
            {
                // Relation rows keyed on the chart id in Objectone are removed by SQL before the
                // chart and archive are deleted.
                db.SqlDapper.ExecuteCommand("delete from t_rs_object_relation where Objectone=@Chart", new { Chart = chart });
                service.DeleteRSChart(chart);
                service.DeleteSurveyArchive(task);
            }
        }

        [Fact]
        public void Two_bills_paid_from_one_account_to_another_make_one_money_relation_in_their_direction()
        {
            var service = ScreenService();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "D-24" });
            // Ticks modulo 100,000,000,000 appends up to eleven digits; the two different prefixes
            // keep payer and payee distinct even if both reads of Ticks give the same value.
            var payer = "62225" + DateTime.Now.Ticks % 100000000000;
            var payee = "62226" + DateTime.Now.Ticks % 100000000000;
            try
            {
                var importNo = Guid.NewGuid().ToString();
                // Two outgoing bills from payer to payee, 100 on 1 June and 200 on 2 June, both 出
                // with TradeDirection true.
                var bills = new[] { 100d, 200d }.Select((money, i) => (ImportBase)new BankBillDataDto
                {
                    Id = Guid.NewGuid().ToString(), ImportNo = importNo, TaskId = task, CashIdentifying = "转账",
                    AccountNumber = payer, BankCardNumber = payer, MasterAccount = payer, AccountName = "甲", OtherAccountNumber = payee, OtherAccountName = "乙",
                    TradeMoney = money, MoneyCNY = money, TradeDirection = true, InIdentifying = "出", Currency = "CNY",
                    TradeDate = new DateTime(2024, 6, 1 + i, 9, 0, 0), EqualHash = 2400 + i, NoTimeEqualHash = 2400 + i, CreateTime = DateTime.Now
                }).ToList();
                // The same three import steps as the Import helper, written out for this batch.
                service.Import(importNo, SerializeHelp.ProtobufSerializer(bills));
                service.ImportCommit(importNo);
                service.HandleAfterImportCompleted(new List<string> { importNo });

                var row = Assert.Single(service.GetBankBillRelationAnalysis(new BankRelationSearchDto { TaskId = task, BankCodeList = new List<string> { payer, payee } }));
                // The two bills fold into one relation: Number 2 and Money 100 + 200 = 300.
                Assert.Equal(2, row.Number);
                Assert.Equal(300m, row.Money);
                // each relation is seen from its Source: the payer's money out, or the payee's money in
                Assert.True((row.Source == payer && row.Target == payee && row.TradeDirection == 1) || (row.Source == payee && row.Target == payer && row.TradeDirection == 0),
                    $"{row.Source} -> {row.Target}, direction {row.TradeDirection}");
            }
            finally
            {
                // The bank account found for the payer is deleted when one exists, before the
                // archive is deleted.
                var opened = service.GetBankAccountInfoByAccount(payer);
                if (opened != null) service.DeleteBankAccountInfo(opened.Id);
                service.DeleteSurveyArchive(task);
            }
        }

        [Fact]
        public void Person_analysis_draws_the_calls_and_the_money_between_the_persons()
        {
            var service = ScreenService();
            var model = PersonsCase(service, out _, out _);
            try
            {
                // Runs the analysis over the ids of all three persons in the case.
                model.PersonRelationAnalysis(service.GetPersonList(model.TaskId).Select(T => T.Id).ToList());
                // Calls come out as counts with no arrow (张一-李二 2, 李二-王三 1); money gets one link
                // per direction: 500 + 700 = 1200 in 2 bills, and 300 in 1 bill; the call to
                // phones[3] draws nothing because that phone has no owner.
                Assert.Equal(new[] { "张一-李二 2 None", "张一-李二 ¥1200 (2) SourceToTarget", "李二-张一 ¥300 (1) SourceToTarget", "李二-王三 1 None" }, Links(model));
            }
            finally
            {
                service.DeleteRSChart(model.Id);
                service.DeleteSurveyArchive(model.TaskId);
            }
        }

        [Fact]
        public void Fund_analysis_draws_each_direction_with_its_own_count_amount_and_arrow()
        {
            var service = ScreenService();
            var model = PersonsCase(service, out _, out var cards);
            try
            {
                // Only 张一's and 李二's cards are searched, so only the two money links are drawn and
                // no call links.
                model.BankRelationAnalysis(new BankRelationSearchDto { TaskId = model.TaskId, BankCodeList = cards.Take(2).ToList() });
                Assert.Equal(new[] { "张一-李二 ¥1200 (2) SourceToTarget", "李二-张一 ¥300 (1) SourceToTarget" }, Links(model));
            }
            finally
            {
                service.DeleteRSChart(model.Id);
                service.DeleteSurveyArchive(model.TaskId);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task A_person_import_adds_the_new_persons_with_their_relations_and_the_chart_saves_them()
        {
            var service = ScreenService();
            var model = PersonsCase(service, out var phones, out _);
            try
            {
                // Read before the import so the person can be reread by id after the save.
                var wang = service.GetPersonList(model.TaskId).Single(T => T.Name == "王三");
                // 赵六 gets phones[3], the number 王三 called, and the existing 王三 gets the new
                // phones[4]; Passport, Extend1 and Extend2 are set to "" on both rows.
                Import(service, model.TaskId, new[] { new PersonDataDto { Name = "赵六", Extend3 = phones[3] }, new PersonDataDto { Name = "王三", Extend3 = phones[4] } }
                    .Select(T => { T.Passport = T.Extend1 = T.Extend2 = ""; return (ImportBase)T; }));
                // what MainViewModel's 人员模板 branch does on the import's finish
                model.AddImportPerson(service.GetMergePerson(), true);
                // The one call 王三→phones[3] now joins two persons, giving a single call link of
                // count 1.
                Assert.Equal(new[] { "王三-赵六 1 None" }, Links(model));

                await (System.Threading.Tasks.Task)model.Save();
                // After the save the new person is stored and 王三's stored elements include
                // phones[4].
                Assert.Contains(service.GetPersonList(model.TaskId), T => T.Name == "赵六");
                Assert.Contains(service.GetPerson(wang.Id).ElementList, T => T.EValue == phones[4]);
            }
            finally
            {
                service.DeleteRSChart(model.Id);
                service.DeleteSurveyArchive(model.TaskId);
            }
        }

        [Fact]
        public void Analyses_run_twice_and_in_either_order_keep_one_link_per_pair_kind_and_direction()
        {
            var service = ScreenService();
            var model = PersonsCase(service, out var phones, out var cards);
            try
            {
                // The person analysis draws first; the phone and bank analyses then run twice
                // each, in mixed order, over the same pairs.
                model.PersonRelationAnalysis(service.GetPersonList(model.TaskId).Select(T => T.Id).ToList());
                Action phone = () => model.PhoneRelationAnalysis(new PhoneRelationSearchDto { TaskId = model.TaskId, PhoneList = phones.Take(2).ToList() });
                Action bank = () => model.BankRelationAnalysis(new BankRelationSearchDto { TaskId = model.TaskId, BankCodeList = cards.Take(2).ToList() });
                phone(); bank(); bank(); phone();
                // The result matches the person analysis alone: repeated runs add no second link
                // for any pair, kind and direction.
                Assert.Equal(new[] { "张一-李二 2 None", "张一-李二 ¥1200 (2) SourceToTarget", "李二-张一 ¥300 (1) SourceToTarget", "李二-王三 1 None" }, Links(model));
            }
            finally
            {
                service.DeleteRSChart(model.Id);
                service.DeleteSurveyArchive(model.TaskId);
            }
        }

        [Fact]
        public void Undoing_a_person_import_gives_back_the_nodes_person_and_redo_applies_it_again()
        {
            var service = ScreenService();
            var model = PersonsCase(service, out var phones, out _);
            try
            {
                model.PersonRelationAnalysis(service.GetPersonList(model.TaskId).Select(T => T.Id).ToList());
                Import(service, model.TaskId, new[] { new PersonDataDto { Name = "赵六", Extend3 = phones[3] }, new PersonDataDto { Name = "王三", Extend3 = phones[4] } }
                    .Select(T => { T.Passport = T.Extend1 = T.Extend2 = ""; return (ImportBase)T; }));
                model.AddImportPerson(service.GetMergePerson(), true);
                // 王三's node content after the import; the undo and redo below are checked on this
                // one object.
                var wang = model.DiagramSource.InternalItems.Select(T => T.Content).OfType<PersonInfoModel>().Single(T => T.Name == "王三");
                Assert.Contains(wang.ElementList, T => T.EValue == phones[4]);

                model.GetUndoRedoService().Undo();
                // Undo removes phones[4] from 王三 but keeps his original phones[2].
                Assert.DoesNotContain(wang.ElementList, T => T.EValue == phones[4]);
                Assert.Contains(wang.ElementList, T => T.EValue == phones[2]);
                model.GetUndoRedoService().Redo();
                Assert.Contains(wang.ElementList, T => T.EValue == phones[4]);
            }
            finally
            {
                service.DeleteRSChart(model.Id);
                service.DeleteSurveyArchive(model.TaskId);
            }
        }

        [Fact]
        public void Fast_in_out_from_a_cards_menu_draws_the_payer_left_and_the_payee_right()
        {
            var service = ScreenService();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "D-37" });
            // n lies in 10,000,000..19,999,999, and the three prefixes keep the card c, the payer
            // g and the payee f distinct.
            var n = DateTime.Now.Ticks % 10000000 + 10000000;
            string c = "62237" + n, g = "62238" + n, f = "62239" + n;
            // Navigation now makes the probe for the filter's URL, so the opened instance is kept
            // in Opened; the finally block restores the real type.
            NavigationService.RegisterModel("AccountFastInOutFilterViewModel", typeof(AccountFastInOutFilterProbe));
            try
            {
                // c receives 8000 from g at 9:00 (进, TradeDirection false) and pays 7800 to f at
                // 9:40 (出, TradeDirection true).
                Import(service, task, new[] { (g, 8000d, false, 0), (f, 7800d, true, 40) }.Select((b, i) => (ImportBase)new BankBillDataDto
                {
                    AccountNumber = c, BankCardNumber = c, MasterAccount = c, AccountName = "丙", OtherAccountNumber = b.Item1, OtherAccountName = "丁" + i,
                    TradeMoney = b.Item2, MoneyCNY = b.Item2, TradeDirection = b.Item3, InIdentifying = b.Item3 ? "出" : "进", Currency = "CNY", CashIdentifying = "转账",
                    TradeDate = new DateTime(2024, 6, 3, 9, b.Item4, 0), EqualHash = 3700 + i, NoTimeEqualHash = 3700 + i, CreateTime = DateTime.Now
                }));
                var model = new RelationDiagramViewModel { TaskId = task };
                // The diagram starts with c's card node only.
                var node = model.DiagramSource.AddNodeItem(new BankCardInfoModel { Id = Guid.NewGuid().ToString(), TaskId = task, AccountNumber = c });
                // Opening the filter goes through navigation, which makes the probe.
                node.ContextMenu.Single(T => T.Header == "快进快出分析").ClickedCommand.Execute(null);

                // what the window's open callback does, then 确定 with 进出差额 1000, 间隔 24 h, 最低金额 100
                var filter = AccountFastInOutFilterProbe.Opened;
                ((Action<HViewModelBase>)typeof(RelationDiagramViewModel).GetMethod("CreateFastInOutFilterInitializer", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(model, new object[] { new List<string> { c } }))(filter);
                // Against these values the case has an in/out difference of 8000 − 7800 = 200, a
                // gap of 40 minutes, and both amounts above 100.
                filter.InOutblance = 1000; filter.InOutTimeSpan = 24; filter.LowFilterMoney = 100;
                filter.ConfirmCommand.Execute(null);

                // Position is a WPF Point, whose assembly the tests don't reference
                var x = model.DiagramSource.InternalItems.Select(T => (T, typeof(RelationshipNode).GetProperty("Position").GetValue(T)))
                    .ToDictionary(T => ((BankCardInfoModel)T.Item1.Content).AccountNumber, T => (double)T.Item2.GetType().GetProperty("X").GetValue(T.Item2));
                // The payer g is drawn left of c, and the payee f right of it.
                Assert.True(x[g] < x[c] && x[c] < x[f], $"{x[g]} {x[c]} {x[f]}");
                // One money link per bill: g-c ¥8000 (1) and c-f ¥7800 (1).
                Assert.Equal(new[] { g + "-" + c + " ¥8000 (1)", c + "-" + f + " ¥7800 (1)" }.OrderBy(T => T, StringComparer.Ordinal), model.DiagramSource.InternalLinks
                    .Select(L => ((BankCardInfoModel)L.Source.Content).AccountNumber + "-" + ((BankCardInfoModel)L.Target.Content).AccountNumber + " " + ((RelationLinkBase)L.Content).Content).OrderBy(T => T, StringComparer.Ordinal));
                // A single undo takes out every node and link the analysis added, leaving only c's
                // original node.
                model.GetUndoRedoService().Undo();
                Assert.Equal(new[] { node }, model.DiagramSource.InternalItems);
                Assert.Empty(model.DiagramSource.InternalLinks);
            }
            finally
            {
                // Restores the real filter type so later navigation in this process does not make
                // probes.
                NavigationService.RegisterModel("AccountFastInOutFilterViewModel", typeof(AccountFastInOutFilterViewModel));
                service.DeleteSurveyArchive(task);
            }
        }

        [Fact]
        public void A_place_or_event_merged_by_name_folds_every_same_name_node_into_one_with_their_links()
        {
            var model = new RelationDiagramViewModel();
            var person = Person(model, "张三");
            // Two places share the name 仓库 and differ in Remark; only the second is linked to 张三.
            var places = new[] { "一", "二" }.Select(r => model.DiagramSource.AddNodeItem(new PlaceInfoModel { Id = Guid.NewGuid().ToString(), Name = "仓库", Remark = r })).ToList();
            model.DiagramSource.AddLinkItem(new RelationshipLink(person, places[1]) { Content = new ManualRelationLink { SourceId = person.Id, TargetId = places[1].Id } });

            // A third same-name place is merged in through the private method the diagram uses.
            typeof(RelationDiagramViewModel).GetMethod("MergeSameNamePlaceInfoModel", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(model, new object[] { new List<PlaceInfoModel> { new PlaceInfoModel { Id = Guid.NewGuid().ToString(), Name = "仓库", Remark = "三" } } });

            var place = Assert.Single(model.DiagramSource.InternalItems, T => T.Content is PlaceInfoModel);
            // The remarks are joined with ";" in order: 一;二;三.
            Assert.Equal("一;二;三", ((PlaceInfoModel)place.Content).Remark);
            var link = Assert.Single(model.DiagramSource.InternalLinks);
            // The link that pointed at the second place now points at the surviving node, both as
            // its Target and in its content's TargetId.
            Assert.Same(place, link.Target);
            Assert.Equal(place.Id, ((ManualRelationLink)link.Content).TargetId);

            // events alike
            var events = new[] { "一", "二" }.Select(r => model.DiagramSource.AddNodeItem(new EventInfoModel { Id = Guid.NewGuid().ToString(), Name = "会面", Remark = r })).ToList();
            // The same merge for two 会面 events and a third one passed in.
            typeof(RelationDiagramViewModel).GetMethod("MergeSameNameEventInfoModel", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(model, new object[] { new List<EventInfoModel> { new EventInfoModel { Id = Guid.NewGuid().ToString(), Name = "会面", Remark = "三" } } });
            var meeting = Assert.Single(model.DiagramSource.InternalItems, T => T.Content is EventInfoModel);
            Assert.Equal("一;二;三", ((EventInfoModel)meeting.Content).Remark);
        }

        [Fact]
        public void Merged_companies_get_a_chart_of_their_own_holding_every_source_chart()
        {
            var model = new RelationDiagramViewModel();
            // Builds an initialised company whose chart is null when no data is given.
            Func<string, CompanyInfoModel> company = d => { var c = new CompanyInfoModel(); c.Initial(); c.OrganizationChart = d == null ? null : new OrganizationChartDto { Id = Guid.NewGuid().ToString(), DiagramData = d }; return c; };
            var merge = typeof(RelationDiagramViewModel).GetMethod("GetMergeCompany", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<CompanyInfoModel[], CompanyInfoModel> merged = cs => (CompanyInfoModel)merge.Invoke(model, new object[] { cs.ToList() });

            // A company without a chart is skipped: merging null and "a" gives "a".
            Assert.Equal("a", merged(new[] { company(null), company("a") }).OrganizationChart?.DiagramData);
            var first = company("a");
            var both = merged(new[] { first, company("b") });
            // Charts of both companies are joined with ";" into one chart.
            Assert.Equal("a;b", both.OrganizationChart.DiagramData);
            // The merged company holds a chart of its own: the first company's chart still reads
            // "a".
            Assert.Equal("a", first.OrganizationChart.DiagramData);
        }
    }
}
