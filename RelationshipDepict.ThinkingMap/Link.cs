using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图连线视图模型
    /// </summary>
    public class Link : LinkViewModelBase<OrgTeamViewModel>
    {
        public Link()
        {
        }

        public Link(OrgTeamViewModel source, OrgTeamViewModel target) : base(source, target)
        {
        }

        public string Id { get; set; }

        public NodeLevelEnum Level { get; set; }

        public int Index { get; set; }

        public double Opacity { get; set; } = 1;

        public ObservableDictionary<string, object> Styles { get; set; } = new ObservableDictionary<string, object>();
    }
}
