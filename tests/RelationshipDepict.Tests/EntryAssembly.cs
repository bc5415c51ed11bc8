using System;
using System.Reflection;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The program's view models read the name and version of the entry assembly, which a test
    /// host's domain lacks. The tests' own assembly, run once with this empty Main, becomes it.
    /// </summary>
    public static class EntryAssembly
    {
        public static void Main()
        {
        }

        public static void Ensure()
        {
            if (Assembly.GetEntryAssembly() == null)
            {
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(EntryAssembly).Assembly.Location);
            }
        }
    }
}
