/*
 * Tests the custom import path and the community archive. A template with its rules is saved with
 * binary serialization, read back with the template binder, and matched to a title row.
 * CustomImportTemplateConverter.Convert turns a table into nodes (Item1) and links (Item2),
 * merging rows that share a name or a pair. Titles are made unique, and each rule writes to JSON
 * only the fields of its own mode. Archives are zipped and encrypted as an export packs them.
 * ImportCommunityFile reverses that and refuses the whole archive when any entry points outside
 * its folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Miverio.IA.Infrastructure.Core.Serializer;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Community.Utils;
using RelationshipDepict.CustomImport;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using Xunit;

namespace RelationshipDepict.Tests
{
    // These tests start from the table as CustomImportFileReader gives it; CustomImportWizardTests
    // reads a workbook and converts it into diagram objects.
    public class CustomImportTests
    {
        [Fact]
        public void SavedTemplateComesBackWithItsRulesAndMatchesTheTitleRow()
        {
            // A sheet as CustomImportFileReader.GetDataTable(sheet, 0, 0, -1, true) returns it: the
            // titles are the column names and come again as row 0.
            var dt = new DataTable();
            foreach (var title in new[] { "姓名", "公司", "关系", "方向" })
            {
                dt.Columns.Add(title);
            }
            // After AddTitleAsFirstRow, dt.Rows[0] is the title row and this data row moves down.
            // The last assertion relies on that.
            dt.Rows.Add("张三", "甲公司", "同事", "右");
            CustomImportFileReader.AddTitleAsFirstRow(dt);

            // IsFixedDirection false takes the direction from the "方向" column. A cell reading "右"
            // then means source to target. The list under SourceToTarget is indexed without being
            // added, so the rule must create it.
            var direction = new LinkDirectionRule { PropertyName = "CapDirection", IsFixedDirection = false, ColumnName = "方向" };
            direction.DirectionDict[CapDirection.SourceToTarget].Add("右");
            // The assertions below read rules by position (Source[1], Link[0], Link[2]), so this
            // order must stay as written.
            var template = new CustomImportTemplate
            {
                HeaderTitleList = CustomImportFileReader.GetHeaderListFromColumnName(dt),
                TitleIndex = 0,
                ModelType = CustomModelType.OneToOne,
                RuleDict = new Dictionary<string, List<CustomImportRuleBase>>
                {
                    ["Source"] = new List<CustomImportRuleBase> { new FixedValueRule { PropertyName = "Icon", FixedValue = "person" }, new DynamicMapRule { PropertyName = "Name", ColumnName = "姓名", IgnoreEmpty = false, FixedValueOnEmpty = "未知" } },
                    ["Target"] = new List<CustomImportRuleBase> { new FixedValueRule { PropertyName = "Icon", FixedValue = "company" }, new DynamicMapRule { PropertyName = "Name", ColumnName = "公司" } },
                    ["Link"] = new List<CustomImportRuleBase> { new LinkRemarkRule { PropertyName = "Content", LinkRemarkType = LinkRemarkType.MultiColumn, Value = "关系" }, new FixedValueRule { PropertyName = "ConnectionMode", FixedValue = "单一的" }, direction },
                },
            };

            // Saved as the template's content and read back as the custom panel reads it.
            var saved = new CusTemplateModel(new DataTemplateDto { Name = "人员-公司", Content = SerializeHelp.BinarySerializer(new List<object> { template }) });
            // Reading back needs TmplateSerializationBinder to resolve the saved types. The list's
            // first item must come back as a CustomImportTemplate.
            var objs = SerializeHelp.BinaryDeserialize<List<object>>(saved.Dto.Content, new TmplateSerializationBinder());
            var back = Assert.IsType<CustomImportTemplate>(objs[0]);

            Assert.Equal(CustomModelType.OneToOne, back.ModelType);
            Assert.Equal(template.HeaderTitleList, back.HeaderTitleList);
            var source = Assert.IsType<DynamicMapRule>(back.RuleDict["Source"][1]);
            Assert.Equal("姓名", source.ColumnName);
            Assert.False(source.IgnoreEmpty);
            Assert.Equal("未知", source.FixedValueOnEmpty);
            // MapType is never set here, so Dynamic must follow from DynamicMapRule itself and
            // survive the round trip.
            Assert.Equal(PropertyMapType.Dynamic, source.MapType);
            var remark = Assert.IsType<LinkRemarkRule>(back.RuleDict["Link"][0]);
            Assert.Equal(LinkRemarkType.MultiColumn, remark.LinkRemarkType);
            var dir = Assert.IsType<LinkDirectionRule>(back.RuleDict["Link"][2]);
            Assert.Equal(new[] { "右" }, dir.DirectionDict[CapDirection.SourceToTarget]);
            // A file is taken for the template when one of its rows reads as its titles.
            Assert.Equal(back.HeaderTitleList, CustomImportFileReader.GetHeaderListFromDataRow(dt.Rows[0]));
        }

        [Fact]
        public void EventOfAFixedNameTakesItsTimeFromSeveralRows()
        {
            // TitleIndex -1 means no title row, so both rows are data. Because the name is fixed
            // to "会议", both rows map to one event, and its time must come from the first row,
            // 2024-03-01.
            var dt = new DataTable();
            dt.Columns.Add("时间");
            dt.Rows.Add("2024-03-01");
            dt.Rows.Add("2024-03-02");
            var template = new CustomImportTemplate
            {
                HeaderTitleList = new List<string> { "时间" },
                TitleIndex = -1,
                ModelType = CustomModelType.Entity,
                RuleDict = new Dictionary<string, List<CustomImportRuleBase>>
                {
                    ["Single"] = new List<CustomImportRuleBase> { new FixedValueRule { PropertyName = "Icon", FixedValue = "event" }, new DynamicMapRule { PropertyName = "Name", IsFixedValue = true, FixedValue = "会议" }, new SingleColumnFieldRule { PropertyName = "EventTime", ColumnName = "时间" } },
                },
            };

            // Single() also checks that the two rows were merged into exactly one node.
            var node = Assert.IsType<EventInfoModel>(CustomImportTemplateConverter.Convert(dt, template).Item1.Single());
            Assert.Equal(new DateTime(2024, 3, 1), node.EventTime);
        }

        [Fact]
        public void EventTimeIsKeptWhenALaterRowOfTheSameNameHasNone()
        {
            var dt = new DataTable();
            dt.Columns.Add("名称");
            dt.Columns.Add("时间");
            dt.Rows.Add("会议", "2024-03-01");
            // The same name again with an empty time cell must not clear the 2024-03-01 already
            // set on the merged node.
            dt.Rows.Add("会议", "");
            var template = new CustomImportTemplate
            {
                HeaderTitleList = new List<string> { "名称", "时间" },
                TitleIndex = -1,
                ModelType = CustomModelType.Entity,
                RuleDict = new Dictionary<string, List<CustomImportRuleBase>>
                {
                    ["Single"] = new List<CustomImportRuleBase> { new FixedValueRule { PropertyName = "Icon", FixedValue = "event" }, new DynamicMapRule { PropertyName = "Name", ColumnName = "名称" }, new SingleColumnFieldRule { PropertyName = "EventTime", ColumnName = "时间" } },
                },
            };

            var node = Assert.IsType<EventInfoModel>(CustomImportTemplateConverter.Convert(dt, template).Item1.Single());
            Assert.Equal(new DateTime(2024, 3, 1), node.EventTime);
        }

        [Fact]
        public void RowsOfAPairInBothOrdersGiveOneLinkWithBothDirections()
        {
            var dt = new DataTable();
            foreach (var title in new[] { "甲方", "乙方", "方向" })
            {
                dt.Columns.Add(title);
            }
            // Both rows read "右", so each is source to target for its own order: 张三→李四, then
            // 李四→张三. Merged into one link, the pair runs both ways.
            dt.Rows.Add("张三", "李四", "右");
            dt.Rows.Add("李四", "张三", "右");
            var direction = new LinkDirectionRule { PropertyName = "CapDirection", IsFixedDirection = false, ColumnName = "方向" };
            direction.DirectionDict[CapDirection.SourceToTarget].Add("右");
            var template = new CustomImportTemplate
            {
                HeaderTitleList = new List<string> { "甲方", "乙方", "方向" },
                TitleIndex = -1,
                ModelType = CustomModelType.OneToOne,
                RuleDict = new Dictionary<string, List<CustomImportRuleBase>>
                {
                    ["Source"] = new List<CustomImportRuleBase> { new FixedValueRule { PropertyName = "Icon", FixedValue = "person" }, new DynamicMapRule { PropertyName = "Name", ColumnName = "甲方" } },
                    ["Target"] = new List<CustomImportRuleBase> { new FixedValueRule { PropertyName = "Icon", FixedValue = "person" }, new DynamicMapRule { PropertyName = "Name", ColumnName = "乙方" } },
                    ["Link"] = new List<CustomImportRuleBase> { new LinkRemarkRule { PropertyName = "Content", LinkRemarkType = LinkRemarkType.Empty }, new FixedValueRule { PropertyName = "ConnectionMode", FixedValue = "单一的" }, direction },
                },
            };

            // Item2.Single() requires the two rows to have become exactly one link.
            Assert.Equal(CapDirection.Both, CustomImportTemplateConverter.Convert(dt, template).Item2.Single().CapDir);
        }

        [Fact]
        public void TitlesOfBlankCellsAndRepeatsBecomeUnique()
        {
            var dt = new DataTable();
            for (int i = 0; i < 6; i++)
            {
                dt.Columns.Add();
            }
            // Worked case: the first "A" stays "A"; the repeat in column 2 becomes "A_2"; the
            // blank and DBNull cells become "列3" and "列4" from their 1-based column; "A_3" is
            // kept; the last "A" in column 6 becomes "A_6".
            dt.Rows.Add("A", "A", " ", DBNull.Value, "A_3", "A");

            Assert.Equal(new[] { "A", "A_2", "列3", "列4", "A_3", "A_6" }, CustomImportFileReader.GetHeaderListFromDataRow(dt.Rows[0]));
        }

        [Fact]
        public void TemplateJsonWritesOnlyTheFieldsOfEachRulesMode()
        {
            // In fixed-value mode only FixedValue is written, even though ColumnName was also set.
            var fixedName = JObject.FromObject(new DynamicMapRule { PropertyName = "Name", IsFixedValue = true, FixedValue = "专案组", ColumnName = "姓名" });
            Assert.Equal("专案组", (string)fixedName["FixedValue"]);
            Assert.Null(fixedName["ColumnName"]);
            Assert.Null(fixedName["IgnoreEmpty"]);

            // From a column with a fallback for empty cells: the fallback is kept.
            var fallback = JObject.FromObject(new DynamicMapRule { PropertyName = "Name", ColumnName = "姓名", IgnoreEmpty = false, FixedValueOnEmpty = "未知" });
            Assert.Null(fallback["FixedValue"]);
            Assert.Equal("姓名", (string)fallback["ColumnName"]);
            Assert.Equal("未知", (string)fallback["FixedValueOnEmpty"]);
            // With IgnoreEmpty left at its default, the fallback is not written at all.
            Assert.Null(JObject.FromObject(new DynamicMapRule { PropertyName = "Name", ColumnName = "姓名", FixedValueOnEmpty = "未知" })["FixedValueOnEmpty"]);

            // With a fixed direction, the per-value DirectionDict is left out of the JSON.
            var fixedDirection = JObject.FromObject(new LinkDirectionRule { FixedDirection = CapDirection.Both });
            Assert.NotNull(fixedDirection["FixedDirection"]);
            Assert.Null(fixedDirection["DirectionDict"]);
            // A Count remark writes no Value, even when one is set.
            Assert.Null(JObject.FromObject(new LinkRemarkRule { LinkRemarkType = LinkRemarkType.Count, Value = "x" })["Value"]);
        }
    }

    /// <summary>
    /// xUnit runs tests of one collection one after another, so these tests never share the
    /// extraction folders at the same time.
    /// </summary>
    [Collection("Community archive folders")]
    public class CommunityTests
    {
        // Packs a folder as CommunityExport.ExportTask packs the upload file: a zip with the
        // archive's password, then AES over the whole zip.
        private static byte[] Pack(string dir)
        {
            // The ZipOutputStream is disposed before ms.ToArray() so the archive is finished in
            // memory. ToArray still works on a closed MemoryStream.
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipOutputStream(ms))
                {
                    zip.Password = "<ZIP_PASSWORD>";
                    zip.SetLevel(9);
                    // The prefix is empty, so the test expects the entries at the root of the
                    // extracted folder.
                    FileHelper.ZipMultiFiles(dir, zip, "");
                }
                return AESHelper.Encrypt("<AES_KEY>", ms.ToArray());
            }
        }

        [Fact]
        public void SharedArchiveIsReadBackAsItWasPacked()
        {
            // A unique folder per run. The finally block removes it even when an assertion fails.
            var dir = Path.Combine(Path.GetTempPath(), "community-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Files"));
            try
            {
                File.WriteAllText(Path.Combine(dir, "ExportInfo.json"), "{\"TaskId\":\"t1\",\"IsOnlyExportDiagram\":false}");
                File.WriteAllBytes(Path.Combine(dir, "Files", "f1.hrstfile"), new byte[] { 1, 2, 3 });

                // ImportCommunityFile returns the folder it extracted to, and the files are read
                // back from there.
                var readDir = new CommunityExport().ImportCommunityFile(Pack(dir));

                Assert.Equal("{\"TaskId\":\"t1\",\"IsOnlyExportDiagram\":false}", File.ReadAllText(Path.Combine(readDir, "ExportInfo.json")));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(readDir, "Files", "f1.hrstfile")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ArchiveWithAnEntryOutsideItsFolderIsRefusedWholly()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipOutputStream(ms))
                {
                    zip.Password = "<ZIP_PASSWORD>";
                    // The harmless entry comes first, so a refusal shows the whole archive was
                    // rejected rather than extraction stopping partway.
                    foreach (var name in new[] { "ok.txt", "../outside.txt" })
                    {
                        zip.PutNextEntry(new ZipEntry(name));
                        zip.Write(new byte[] { 7 }, 0, 1);
                        zip.CloseEntry();
                    }
                }
                data = AESHelper.Encrypt("<AES_KEY>", ms.ToArray());
            }
            var import = new CommunityExport();

            // The whole import must fail with InvalidDataException rather than skip the bad entry.
            Assert.Throws<InvalidDataException>(() => import.ImportCommunityFile(data));

            // The check runs before extraction: not even the harmless entry is written.
            var applyDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ThinkTool", "CommunityApply", "ImportTempFiles");
            Assert.False(File.Exists(Path.Combine(applyDir, "ok.txt")));
            Assert.False(File.Exists(Path.Combine(applyDir, "..", "outside.txt")));
        }
    }
}
