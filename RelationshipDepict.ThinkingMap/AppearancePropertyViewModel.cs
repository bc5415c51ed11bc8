/*
 * A view model with no members of its own, tied by its registration attribute to the
 * AppearancePropertyGrid view.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 外观属性编辑界面视图模型
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(AppearancePropertyGrid))]
    public class AppearancePropertyViewModel : HViewModelBase
    {
        public AppearancePropertyViewModel()
        {
        }
    }
}
