/*
 * Lazily creates one IGetResource by loading an assembly by name and instantiating a type in it
 * through reflection. Double-checked locking makes concurrent first callers share a single
 * creation.
 */
using Miverio.IA.Client.Windows;
using System.Reflection;

namespace RelationshipDepict.Diagram
{
    public class ExternalResourceHelper
    {

        private static object obj = new object();
        private static IGetResource _Instance;
        public static IGetResource Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (obj)
                    {
                        if (_Instance == null)
                        {
                            _Instance = GetInstance();
                        }
                    }
                }

                return _Instance;
            }
        }

        static IGetResource GetInstance()
        {
            Assembly asm = Assembly.Load("Miverio.IA.Client.Plugins.ImageResource");
            var bd = asm.CreateInstance("Application.ImageResource.GetResource");
            // A missing type, or one that does not implement IGetResource, gives null, and the
            // next Instance read tries again.
            return bd as IGetResource;
        }
    }
}
