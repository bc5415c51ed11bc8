using System;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 目标愿景主页：新建导图（可从模板新建）并显示它。
    /// </summary>
    [RegisterViewModelUrl(typeof(DiagramMainView))]
    public class DiagramMainViewModel : HViewModelBase
    {
        /// <summary>
        /// 主页正在关闭时为 true，推迟执行的界面工作据此跳过
        /// </summary>
        public static bool IsDisposing { get; set; }

        private string _chartId;
        /// <summary>
        /// 当前导图Id
        /// </summary>
        public string ChartId
        {
            get { return _chartId; }
            set { _chartId = value; OnPropertyChanged("ChartId"); }
        }

        /// <summary>
        /// 用模板的内容新建一张导图并保存，返回新导图的Id。
        /// </summary>
        public string AddDiagramWithTemplate(string name, TemplateModel template)
        {
            var now = DateTime.Now;
            var chart = new ThinkingChartDto
            {
                Id = Guid.NewGuid().ToString(),
                Name = name,
                DiagramData = template?.DiagramData,
                Creatorid = SystemContext.User?.UserID,
                Createtime = now,
                Modifyerid = SystemContext.User?.UserID,
                Modifytime = now,
                OpenTime = now
            };
            ThinkingMapServiceProxy.Instance.AddChart(chart);
            ChartId = chart.Id;
            Name = name;
            return chart.Id;
        }
    }
}
