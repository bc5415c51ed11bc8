using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using NPOI.XSSF.UserModel;
using RelationshipDepict.CustomImport;
using RelationshipDepict.CustomImport.View;
using RelationshipDepict.CustomImport.View.Dialogs;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The custom-import wizard as the diagram page and the panel open it (behind the panel's
    /// licence check): a workbook read, a one-to-one model picked, its names mapped, the rows
    /// handed on CustomImportData, the template kept and read back as the panel reads it. The
    /// mapping dialogs open windows, which Mono can't: the names are mapped through the property
    /// list's value command instead.
    /// </summary>
    public class CustomImportWizardTests
    {
        public CustomImportWizardTests()
        {
            EntryAssembly.Ensure();
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            SystemContext.ProxyFactory = new ProxyFactory();
        }

        /// <summary>Writes a one-sheet workbook of the rows (the first the titles), leaving empty values' cells out.</summary>
        private static string WriteWorkbook(params string[][] rows)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] != "") row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            using (var stream = File.Create(path))
            {
                book.Write(stream);
            }
            return path;
        }

        /// <summary>
        /// Opens the wizard on the workbook for the case, picks the one-to-one model and maps the
        /// source's name to 姓名 and the target's to 单位; returns the mapping step.
        /// </summary>
        private static CustomImportMapFieldViewModel MapNamesToUnits(CustomImportViewModel wizard, string taskId, string path)
        {
            wizard.InitParm(new Dictionary<string, object> { { "taskid", taskId }, { "data", path } });
            wizard.SelectModelViewModel.SelectedModel = wizard.SelectModelViewModel.ModelList.Single(m => m.ModelType == CustomModelType.OneToOne);
            wizard.NextCommand.Execute(null);
            var map = Assert.IsType<CustomImportMapFieldViewModel>(wizard.Content);
            foreach (var (key, column) in new[] { ("Source", "姓名"), ("Target", "单位") })
            {
                map.SelectedDiagramItem = map.DiagramSource.InternalItems.Single(n => n.RuleKey == key);
                var name = map.PropertyList.Single(p => p.IsRequired);
                name.Value = column;
                map.MultiPropertyValueChangedCommand.Execute(name);
            }
            return map;
        }

        [Fact]
        public void WorkbookIsImportedThroughTheWizardAndItsTemplateIsKeptForThePanel()
        {
            var path = WriteWorkbook(new[] { "姓名", "单位" }, new[] { "张三", "甲公司" }, new[] { "李四", "甲公司" }, new[] { "王五", "乙公司" }, new[] { "", "乙公司" }, new[] { "张三", "丙公司" });
            string templateId = null;
            Tuple<List<IContentProperty>, List<ManualRelationLink>> published = null;
            MessageEventHandler take = (s, e) => published = e.Argument as Tuple<List<IContentProperty>, List<ManualRelationLink>>;
            MessageEventBus.Instance.Subscribe(MessageTokens.CustomImportData, take);
            try
            {
                var wizard = new CustomImportViewModel();
                MapNamesToUnits(wizard, "t1", path);
                wizard.ImportCommand.Execute(null);

                // The row without a name gives neither a node nor a link; 张三's two rows one node.
                string[] names = { "张三", "李四", "王五", "甲公司", "乙公司", "丙公司" };
                Assert.Equal(names.OrderBy(n => n), published.Item1.Select(n => n.Name).OrderBy(n => n));
                Assert.All(published.Item1, n => Assert.IsType<GoodsInfoModel>(n));
                var pairs = published.Item2.Select(l => published.Item1.Single(n => n.Id == l.SourceId).Name + ">" + published.Item1.Single(n => n.Id == l.TargetId).Name);
                Assert.Equal(new[] { "张三>丙公司", "张三>甲公司", "李四>甲公司", "王五>乙公司" }.OrderBy(p => p), pairs.OrderBy(p => p));

                // Kept as the save dialog's confirm keeps it; the panel lists it and applies it.
                var panel = new CustomPanelViewModel();
                wizard.SaveTemplate("自定义 " + Guid.NewGuid().ToString("N"));
                templateId = panel.TemplateSource.Last().Dto.Id;
                var stored = panel.GetCustomData().Single(t => t.Dto.Id == templateId);
                var objs = SerializeHelp.BinaryDeserialize<List<object>>(stored.Dto.Content, new TmplateSerializationBinder());
                var template = Assert.IsType<CustomImportTemplate>(objs[0]);
                Assert.Equal(new[] { "姓名", "单位" }, template.HeaderTitleList);
                var reader = new CustomImportFileReader(path);
                var again = CustomImportTemplateConverter.Convert(reader.GetDataTable(reader.GetSheets()[0], 0, 0, -1, true), template);
                Assert.Equal(names.OrderBy(n => n), again.Item1.Select(n => n.Name).OrderBy(n => n));
                Assert.Equal(4, again.Item2.Count);
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.CustomImportData, take);
                if (templateId != null)
                {
                    Container.Resolve<IRelationshipDepict>().DeleteTemplates(new List<string> { templateId });
                }
                File.Delete(path);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task A_links_direction_colour_and_width_set_in_the_wizard_are_drawn_on_the_chart_and_kept_by_its_save()
        {
            var service = Container.Resolve<IRelationshipDepict>();
            var path = WriteWorkbook(new[] { "姓名", "单位", "方向" }, new[] { "张三", "甲公司", "右" }, new[] { "李四", "乙公司", "左" }, new[] { "王五", "丙公司", "双" });
            Tuple<List<IContentProperty>, List<ManualRelationLink>> published = null;
            MessageEventHandler take = (s, e) => published = e.Argument as Tuple<List<IContentProperty>, List<ManualRelationLink>>;
            MessageEventBus.Instance.Subscribe(MessageTokens.CustomImportData, take);
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "D-34" });
            var chart = service.AddRelationshipChart(new RelationshipChartDto { TaskId = task, Name = "关系图", DiagramData = "" });
            try
            {
                var wizard = new CustomImportViewModel();
                var map = MapNamesToUnits(wizard, task, path);
                // the link's 颜色 and 线宽 pickers: the pick lands in Value (two-way), then runs the command
                map.SelectedDiagramItem = map.DiagramSource.InternalLinks.Single();
                var colour = map.PropertyList.Single(p => p.DisplayName == "颜色");
                colour.Value = System.Windows.Media.Color.FromRgb(0x00, 0xB0, 0x50);
                map.SelectStrokeColorCommand.Execute(colour.Value);
                var width = map.PropertyList.Single(p => p.DisplayName == "线宽");
                width.Value = "3";
                map.SelectStrokeThicknessCommand.Execute(width.Value);
                // the direction as the direction dialog (a window) leaves it for 动态连线方向 on the 方向 column
                var direction = map.RuleDict["Link"].OfType<LinkDirectionRule>().Single();
                direction.IsFixedDirection = false;
                direction.ColumnName = "方向";
                direction.DirectionDict[CapDirection.SourceToTarget].Add("右");
                direction.DirectionDict[CapDirection.TargetToSource].Add("左");
                direction.DirectionDict[CapDirection.Both].Add("双");
                wizard.ImportCommand.Execute(null);

                var drawn = new RelationDiagramViewModel { TaskId = task, Id = chart };
                // it ends laying the chart out, which needs the page's drawn diagram control (not made under Mono)
                Assert.IsType<NullReferenceException>(Record.Exception(() => drawn.AddCustomImportData(published)));
                var expected = new[] { "张三>甲公司 SourceToTarget #FF00B050 3", "李四>乙公司 TargetToSource #FF00B050 3", "王五>丙公司 Both #FF00B050 3" };
                Assert.Equal(expected, LinkStyles(drawn.DiagramSource.InternalLinks.Select(L => ((ManualRelationLink)L.Content, (LineStyles)L.Styles["LineStyle"]))));
                await (System.Threading.Tasks.Task)drawn.Save();
                Assert.False(drawn.IsSaveError);

                // read back as reopening reads it; each saved link is drawn with its saved line style
                var reopened = new RelationDiagramViewModel();
                reopened.Deserialize(service.GetRSChart(chart).DiagramData);
                Assert.Equal(expected, LinkStyles(reopened.Info.Links.Select(L => ((ManualRelationLink)L.GetContent(), L.LineStyle))));
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.CustomImportData, take);
                service.DeleteRSChart(chart);
                service.DeleteSurveyArchive(task);
                File.Delete(path);
            }
        }

        /// <summary>The mapping step on a table of the columns, for the model type.</summary>
        private static CustomImportMapFieldViewModel MapStep(CustomModelType type, params string[] columns)
        {
            var table = new System.Data.DataTable();
            foreach (var column in columns) table.Columns.Add(column);
            var map = new CustomImportMapFieldViewModel();
            map.InitParm(new Dictionary<string, object> { { "data", new CustomImportSelectModelViewModel { DataTable = table, SelectedModel = new MapModel { ModelType = type } } } });
            return map;
        }

        [Fact]
        public void Direction_dialog_reopened_replaces_each_directions_values()
        {
            var map = MapStep(CustomModelType.OneToOne, "姓名", "单位", "方向");
            map.SelectedDiagramItem = map.DiagramSource.InternalLinks.Single();
            var direction = map.PropertyList.Single(p => p.DisplayName == "方向");
            // what the direction dialog's 确定 hands on (the dialog is a window): 左 moved to the right, then cleared
            var build = typeof(CustomImportMapFieldViewModel).GetMethod("BuildLinkRule", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (var (left, right) in new[] { ("左", "右"), ("", "右，左") })
            {
                build.Invoke(map, new object[] { direction, new SetLineDirectionDialogViewModel { DirectionType = "动态连线方向", SelectedColumn = "方向", LeftValue = left, RightValue = right } });
            }

            var rule = map.RuleDict["Link"].OfType<LinkDirectionRule>().Single();
            Assert.Empty(rule.DirectionDict[CapDirection.TargetToSource]);
            Assert.Equal(new[] { "右", "左" }, rule.DirectionDict[CapDirection.SourceToTarget]);
        }

        [Fact]
        public void Column_dropped_on_the_direction_row_gives_the_direction_with_its_values_kept()
        {
            var map = MapStep(CustomModelType.OneToOne, "姓名", "单位", "方向");
            map.SelectedDiagramItem = map.DiagramSource.InternalLinks.Single();
            var rule = map.RuleDict["Link"].OfType<LinkDirectionRule>().Single();
            rule.DirectionDict[CapDirection.SourceToTarget].Add("右");
            // what a drop of the 方向 header on the row does (a drag can't be made under Mono)
            var direction = map.PropertyList.Single(p => p.DisplayName == "方向");
            direction.Value = "方向";
            typeof(CustomImportMapFieldViewModel).GetMethod("BuildLinkRule", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(map, new object[] { direction, null });

            Assert.False(rule.IsFixedDirection);
            Assert.Equal("方向", rule.ColumnName);
            Assert.Equal(new[] { "右" }, rule.DirectionDict[CapDirection.SourceToTarget]);
        }

        [Fact]
        public void Event_time_column_applied_in_the_property_list_is_imported_from_it()
        {
            var map = MapStep(CustomModelType.Entity, "名称", "时间", "日期");
            var node = (NodeX)map.DiagramSource.InternalItems.Single();
            node.IconKey = "event";
            CustomImportPropertyFactory.BuildNodePropertyList(node);
            map.SelectedDiagramItem = node;
            var time = map.PropertyList.Single(p => p.Name == "EventTime");
            foreach (var column in new[] { "时间", "日期" })
            {
                time.Value = column;
                map.SinglePropertyValueChangedCommand.Execute(time);
            }

            Assert.Equal("日期", map.RuleDict["Single"].OfType<SingleColumnFieldRule>().Single(r => r.PropertyName == "EventTime").ColumnName);
        }

        /// <summary>Links as "source>target arrow colour width", as their line style draws them.</summary>
        private static string[] LinkStyles(IEnumerable<(ManualRelationLink Link, LineStyles Style)> links)
        {
            return links.Select(T => $"{T.Link.SourceName}>{T.Link.TargetName} {T.Style.CapType} {T.Style.Stroke} {T.Style.StrokeThickness}")
                .OrderBy(T => T, StringComparer.Ordinal).ToArray();
        }
    }
}
