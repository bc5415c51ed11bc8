/*
 * Holds the single NavigationBehavior used by navigation, defaulting to the base class; the
 * write-only Behavior property replaces it, and ContainerToken delegates to it.
 */
namespace Miverio.IA.Client.Navigation
{
    public class NavigationConfig
    {
        static NavigationBehavior behavior = new NavigationBehavior();

        internal static NavigationBehavior NavigationBehavior
        {
            get { return behavior; }
        }

        public static NavigationBehavior Behavior
        {
            set
            {
                // Null is ignored, so the behavior is never null.
                if (value != null)
                {
                    behavior = value;
                }
            }
        }

        public static bool ContainerToken(string token)
        {
            return behavior.ContainerToken(token);
        }
    }
}
