/*
 * An empty view model registered as the navigation partner of WidgetsView.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.ThinkingMap
{
    [RegisterViewModelUrl(typeof(WidgetsView), null, false)]
    public class WidgetsViewModel : HViewModelBase
    {
       
    }
}
