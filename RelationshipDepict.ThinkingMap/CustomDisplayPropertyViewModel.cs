/*
 * A view model with no members of its own, tied by its registration attribute to the
 * CustomDisplayPropertyView view.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 属性栏视图模型
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(CustomDisplayPropertyView))]
    public class CustomDisplayPropertyViewModel : HViewModelBase
    {
        public CustomDisplayPropertyViewModel()
        {
        }

    }
}
