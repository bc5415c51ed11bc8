/*
 * Copies SystemContext.IconResource into a string-keyed dictionary on first access and returns
 * that same cached dictionary afterwards, so later changes to the resource are not seen.
 */
using Miverio.IA.Client.Common;
using System.Collections.Generic;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// The icon templates of SystemContext.IconResource by icon key, read once on first use.
    /// </summary>
    public static class IconResolveUtil
    {
        private static Dictionary<string, object> _iconDict;

        public static Dictionary<string, object> IconDict
        {
            get
            {
                if (_iconDict == null)
                {
                    var dict = new Dictionary<string, object>();
                    foreach (var key in SystemContext.IconResource.Keys)
                    {
                        // Entries whose key is not a string are left out.
                        if (key is string k)
                        {
                            dict[k] = SystemContext.IconResource[key];
                        }
                    }
                    // The field is set only after the loop, so an exception while copying leaves
                    // it null and the next access tries again.
                    _iconDict = dict;
                }
                return _iconDict;
            }
        }
    }
}
