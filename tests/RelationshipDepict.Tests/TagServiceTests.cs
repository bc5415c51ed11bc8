/*
 * Exercises tag, chart export and thinking-map calls on IRelationshipDepict, with each test
 * creating its own rows under fresh GUIDs and removing them at its end. The tag tests save
 * applications built by Applies and read them back by tag id, by task, by value and across all
 * tasks. They then delete tags by id and clear a task's applications whose tag is missing. The
 * export test attaches a file to a new chart in a new archive, reads both back, and exports the
 * archive as CSV files into a temporary folder. The thinking-map test saves a chart through the
 * business manager, updates it through the service and reads its tab name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The tag jobs as Miverio.IA.Client.Controls's tag client and caches call them on IRelationshipDepict, against
    /// MariaDB on 127.0.0.1.
    /// </summary>
    public class TagServiceTests
    {
        /// <summary>
        /// Uses the same lazy container start as the other test classes, initialised once while
        /// Container.Current is null.
        /// </summary>
        private static IRelationshipDepict Service()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            return Container.Resolve<IRelationshipDepict>();
        }

        /// <summary>One new tag applied to objects, as CustomTagClient.CreateOrUpdateTags sends it (Id empty, BusType 1).</summary>
        private static List<TagTitleAplyDto> Applies(string taskId, string title, string id, params string[] values)
        {
            // Builds one DTO per value, all sharing the given id, title and task, so together they
            // form a single tag's applications.
            return values.Select(v => new TagTitleAplyDto
            {
                Id = id, Title = title, TitleType = 5, BusType = 1, Color = "#FF0000",
                UpdateTime = DateTime.Now, Creater = "", TaskId = taskId, TagValue = v, ObjectType = 0
            }).ToList();
        }

        [Fact]
        public void TagsAreAppliedReadBackAndDeletedWithTheirApplications()
        {
            var service = Service();
            var taskId = Guid.NewGuid().ToString();
            var applies = Applies(taskId, "标签 " + Guid.NewGuid().ToString("N"), "", "13800000001", "13800000002");

            service.AddTitleAplyList(applies);
            // The client reads the new tag's id back from the DTOs it passed.
            var tagId = applies[0].Id;
            Assert.False(string.IsNullOrEmpty(tagId));
            // Every DTO in the batch received the same id, so both values hang off one tag.
            Assert.All(applies, a => Assert.Equal(tagId, a.Id));

            Assert.Equal(applies[0].Title, service.GetTagTitleList(0, new List<string> { tagId }).Single().Title);
            Assert.Contains(service.GetTagTitleList(0, null), t => t.Id == tagId);
            // The two calls differ only in the string argument: "1" finds both of this task's
            // applications of the tag, and "0" finds none of the task's.
            Assert.Equal(2, service.GetAllApplyDtosByTaskId(taskId, "1").Count(a => a.Titleid == tagId));
            Assert.Empty(service.GetAllApplyDtosByTaskId(taskId, "0"));
            Assert.Equal("13800000002", service.GetTitleApliesByTagValue(taskId, new List<string> { "13800000002" }).Single().Tagvalue);
            // The archive-wide list spans every task, so it is narrowed to this test's task id,
            // where two rows match.
            Assert.Equal(2, service.GetArchiveTagApply().Count(a => a.Taskid == taskId));

            var deleted = service.DelTagAndGetApply(new List<string> { tagId });
            // Deleting the tag returns the applications it removed, and sorting removes any
            // dependence on the order they come back in.
            Assert.Equal(new[] { "13800000001", "13800000002" }, deleted.Select(d => d.TagValue).OrderBy(v => v));
            Assert.All(deleted, d => { Assert.Equal(tagId, d.TagId); Assert.Equal(taskId, d.TaskId); });
            Assert.Empty(service.GetTagTitleList(0, new List<string> { tagId }));
            // After deletion neither the title nor any of the task's applications remain.
            Assert.DoesNotContain(service.GetArchiveTagApply(), a => a.Taskid == taskId);
        }

        [Fact]
        public void ClearUselessRelationDropsOnlyTheTasksApplicationsOfMissingTags()
        {
            var service = Service();
            var taskId = Guid.NewGuid().ToString();
            var otherTaskId = Guid.NewGuid().ToString();
            var live = Applies(taskId, "标签 " + Guid.NewGuid().ToString("N"), "", "live");
            service.AddTitleAplyList(live);
            // This id is chosen here and used for applications with title "gone" in both tasks,
            // and the clearing call is expected to treat it as a missing tag.
            var goneTagId = Guid.NewGuid().ToString();
            service.AddTitleAplyList(Applies(taskId, "gone", goneTagId, "orphan"));
            service.AddTitleAplyList(Applies(otherTaskId, "gone", goneTagId, "orphan"));
            try
            {
                service.ClearUselessRelation(taskId);

                // Only the live tag's application is left for taskId while the same orphan under
                // otherTaskId is still found, so clearing is limited to the task passed.
                Assert.Equal(new[] { "live" }, service.GetArchiveTagApply().Where(a => a.Taskid == taskId).Select(a => a.Tagvalue));
                Assert.Single(service.GetTitleApliesByTagValue(otherTaskId, new List<string> { "orphan" }));
            }
            finally
            {
                // Cleanup goes by tag id and names both tags.
                service.DelTagAndGetApply(new List<string> { live[0].Id, goneTagId });
            }
        }
    }
    /// <summary>
    /// The community export's service calls (RelationshipDepict.Community CommunityExport), against MariaDB on 127.0.0.1.
    /// </summary>
    public class CommunityExportServiceTests
    {
        [Fact]
        public void ChartFilesAndArchiveAreExported()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            var service = Container.Resolve<IRelationshipDepict>();
            var taskId = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "C-1" });
            var chartId = service.AddRelationshipChart(new RelationshipChartDto { TaskId = taskId, Name = "图", DiagramData = "{\"FileID\":\"x\"}" });
            var fileId = service.AddAttachFile(new FileInfoDTO { Id = Guid.NewGuid().ToString(), Name = "p", Extension = ".png", Filepath = "/tmp", MasterDiagramId = chartId });
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Assert.Equal("{\"FileID\":\"x\"}", service.GetRSChartList(taskId, true).Single().DiagramData);
                // With false the chart list comes back without DiagramData, and with true it
                // carries the saved text.
                Assert.Null(service.GetRSChartList(taskId, false).Single().DiagramData);
                // The file is linked to the chart by MasterDiagramId yet is found through the task
                // id; a second argument of 0 returns it and 1 returns nothing.
                Assert.Equal(".png", service.GetFilesByTaskId(taskId, 0).Single().Extension);
                Assert.Empty(service.GetFilesByTaskId(taskId, 1));
                // An id with no stored file is skipped rather than failing the call.
                Assert.Equal(fileId, service.GetFilesByIds(new List<string> { fileId, "none" }).Single().Id);

                // The export takes the chart id and writes CSV files named after tables into dir,
                // while a chart id that was never saved makes it return false.
                Assert.True(service.CommunityExportSurveyArchive(chartId, dir));
                Assert.Contains(taskId, System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "t_rs_surveyarchive.csv")));
                Assert.Contains(chartId, System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "t_rs_relationshipchart.csv")));
                Assert.False(service.CommunityExportSurveyArchive(Guid.NewGuid().ToString(), dir));
            }
            finally
            {
                service.DeleteAttachFile(fileId);
                service.DeleteSurveyArchive(taskId);
                if (System.IO.Directory.Exists(dir)) System.IO.Directory.Delete(dir, true);
            }
        }
    }
    /// <summary>
    /// The thinking map's (RelationshipDepict.ThinkingMap) save and tab title on IRelationshipDepict, against MariaDB on 127.0.0.1.
    /// </summary>
    public class ThinkingChartServiceTests
    {
        [Fact]
        public void SavedChartTakesItsSubjectAsTabName()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            var service = Container.Resolve<IRelationshipDepict>();
            var charts = Container.Resolve<Business.IThinkingChartManager>();
            var chart = new ThinkingChartDto { Id = Guid.NewGuid().ToString(), Name = "导图", DiagramData = "<diagram/>", Creatorid = "u1", Createtime = DateTime.Now, Modifytime = DateTime.Now, OpenTime = DateTime.Now };
            charts.AddChart(chart);
            try
            {
                chart.DiagramData = "<diagram2/>";
                chart.Subject = "主题";
                service.UpdateChart(chart);
                Assert.Equal("<diagram2/>", charts.GetChart(chart.Id).DiagramData);
                // The tab name comes back as the Subject set before the update, not as the chart's
                // Name.
                Assert.Equal("主题", service.GetChartTabName(chart.Id));
            }
            finally
            {
                charts.DeleteMasterChart(chart.Id);
            }
        }
    }
}
