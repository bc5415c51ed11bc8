using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The scripting shell object (ProgID WScript.Shell), reached late-bound; CreateShortcut returns
    /// the COM shortcut object, which casts to IWshShortcut.
    /// </summary>
    public class WshShell
    {
        private readonly object shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));

        public object CreateShortcut(string pathLink)
        {
            return shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { pathLink });
        }
    }
}
