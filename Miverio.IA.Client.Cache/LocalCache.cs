/*
 * Declares an empty class with no state or members beyond a constructor.
 */
namespace Miverio.IA.Client.Cache
{
    public class LocalCache
    {
        public LocalCache()
        {

        }
    }
}
