using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The relationship diagram page's jobs through RelationDiagramViewModel (it loads under Mono
    /// with the WPF stand-in): undo/redo of the diagram's steps, and a diagram saved and read back
    /// through the service from the container, against MariaDB on 127.0.0.1.
    /// </summary>
    public class DiagramJobTests
    {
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
            var person = new PersonInfoModel { Id = Guid.NewGuid().ToString(), Name = name };
            var node = new RelationshipNode { Id = person.Id, Content = person };
            model.DiagramSource.AddNode(node);
            return node;
        }

        [Fact]
        public void A_link_drawn_on_the_diagram_is_undone_redone_and_leaves_the_page_asking_to_save()
        {
            var model = new RelationDiagramViewModel();
            var link = new RelationshipLink(Person(model, "张三"), Person(model, "李四"));
            model.DiagramSource.AddLinkItem(link);
            var undo = model.GetUndoRedoService();

            Assert.True(model.IsNeedSave());
            Assert.True(undo.CanUndo());
            undo.Undo();
            Assert.DoesNotContain(link, model.DiagramSource.InternalLinks);
            undo.Redo();
            Assert.Contains(link, model.DiagramSource.InternalLinks);
        }

        [Fact]
        public async System.Threading.Tasks.Task A_saved_diagram_reopens_with_the_nodes_drawn_but_never_edited()
        {
            var service = ScreenService();
            var db = Container.Resolve<Data.IMysqlDb>();
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "D-24" });
            var chart = service.AddRelationshipChart(new RelationshipChartDto { TaskId = task, Name = "关系图", DiagramData = "{\"Nodes\":[]}" });
            try
            {
                // nodes as target analysis adds them: drawn, never put in UpdateCacheItems
                var model = new RelationDiagramViewModel { TaskId = task, Id = chart };
                var a = Person(model, "甲");
                var b = Person(model, "乙");
                model.DiagramSource.AddLinkItem(new RelationshipLink(a, b));
                await (System.Threading.Tasks.Task)model.Save();
                Assert.False(model.IsSaveError);

                var reopened = new RelationDiagramViewModel();
                reopened.Deserialize(service.GetRSChart(chart).DiagramData);
                Assert.Equal(new[] { a.Id, b.Id }.OrderBy(T => T), reopened.Info.Nodes.Select(T => T.Id).OrderBy(T => T));
                Assert.Single(reopened.Info.Links);
            }
            finally
            {
                db.SqlDapper.ExecuteCommand("delete from t_rs_object_relation where Objectone=@Chart", new { Chart = chart });
                service.DeleteRSChart(chart);
                service.DeleteSurveyArchive(task);
            }
        }
    }
}
