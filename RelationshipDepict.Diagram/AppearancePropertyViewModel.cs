/*
 * View model with no state or behaviour, registered for AppearancePropertyGrid by its attribute.
 */
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.Diagram
{
    [RegisterViewModelUrlAttribute(typeof(AppearancePropertyGrid), null, false)]
    public class AppearancePropertyViewModel : HViewModelBase
    {
        public AppearancePropertyViewModel()
        {
        }
    }
}
