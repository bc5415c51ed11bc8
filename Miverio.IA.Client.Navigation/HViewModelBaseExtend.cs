/*
 * Extension that builds a new NavigationService bound to the model's Key on every call.
 */
namespace Miverio.IA.Client.Navigation
{
    public static class HViewModelBaseExtend
    {
        public static NavigationService NavigationService(this HViewModelBase model)
        {
            return new NavigationService(model.Key);
        }
    }
}
