/*
 * Turns a navigation Uri into a view-model instance. CreateModelManager checks two key forms of
 * the Uri against the registered type map and picks a manager subclass. The transient form is the
 * original string before '?', and the stationary form is host plus absolute path; both are
 * lower-cased. RealUri then creates the registered type and copies query values and an optional
 * data object into its properties by reflection. The manager keeps the caller's dictionary
 * reference, so types registered later are visible to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 界面Uri解析处理类
    /// </summary>
    public abstract class ModelManager
    {
        /// <summary>
        /// 实例化集合
        /// </summary>
        /// <param name="registerModelTypes"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static ModelManager CreateModelManager(Dictionary<string, Type> registerModelTypes, Uri uri)
        {
            // Example: "Orders/List?id=5" gives the key "orders/list", and a Uri without '?' keeps
            // its whole original string.
            var relativepath = uri.OriginalString.Split('?')[0].ToLower();

            if (registerModelTypes.ContainsKey(relativepath))
            {
                return new TransientModelManager(registerModelTypes);
            }
            else if (registerModelTypes.ContainsKey(uri.Host.ToLower() + uri.AbsolutePath.ToLower()))
            {
                return new StationaryModelManager(registerModelTypes);
            }
            else
            {
                // An unknown path still gets a transient manager, whose RealUri then throws
                // "no permission for this module".
                return new TransientModelManager(registerModelTypes);
            }
        }
        /// <summary>
        /// Registration map looked up with lower-cased path keys; it is the same dictionary
        /// instance NavigationService fills.
        /// </summary>
        protected Dictionary<string, Type> _BaseModelTypes;
        public ModelManager(Dictionary<string, Type> registerModels)
        {
            this._BaseModelTypes = registerModels;
        }
        public virtual HViewModelBase RealUri(Uri uri, object data, out Uri newuri, out Action initializedAction, HViewModelBase parentmodel = null)
        {
            // Unescaping comes before splitting. For "?a=1&b=x", Split gives "", "a=1" and "b=x",
            // and Skip(1) drops the empty first part. A repeated key, or a part with no '=',
            // throws here before any model is created.
            var relativepath = uri.OriginalString.Split('?')[0].ToLower();
            // Keys are lower-cased; values keep their original case, so a string property set from
            // the query gets the text as given.
            var pathparames = Uri.UnescapeDataString(uri.Query).Split('?', '&').Skip(1).ToDictionary(T => T.Substring(0, T.IndexOf('=')).ToLower(), T => (object)T.Substring(T.IndexOf('=') + 1));

            if (_BaseModelTypes.ContainsKey(relativepath))
            {
                // Activator needs a public parameterless constructor. A registered type that is
                // not an HViewModelBase yields null through 'as'.
                var model = Activator.CreateInstance(_BaseModelTypes[relativepath]) as HViewModelBase;

                initializedAction = null;
                newuri = null;
                foreach (var p in pathparames)
                {
                    // IgnoreCase lets the lower-cased query keys match PascalCase property names,
                    // and NonPublic makes private properties settable too.
                    var pro = model.GetType().GetProperty(p.Key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                    if (pro != null)
                    {
                        try
                        {
                            // ChangeType converts a string such as "5" to an int property. A
                            // failed conversion or setter is swallowed by the empty catch, and the
                            // property keeps its previous value.
                            var t = p.Value.GetType();
                            if (t == typeof(string))
                            {
                                pro.SetValue(model, Convert.ChangeType(p.Value, pro.PropertyType, null), null);
                            }
                            else
                            {
                                pro.SetValue(model, p.Value, null);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // Data goes to a property named Data when one exists; unlike the query loop,
                // errors here are not caught and reach the caller.
                if (data != null)
                {
                    var pro = model.GetType().GetProperty("Data", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                    if (pro != null)
                    {
                        var t = data.GetType();
                        if (t == typeof(string))
                        {
                            pro.SetValue(model, Convert.ChangeType(data, pro.PropertyType, null), null);
                        }
                        else
                        {
                            pro.SetValue(model, data, null);
                        }
                    }
                }

                // On success both out values are null.
                return model;
            }
            else
            {
                throw new Exception(string.Format("无法打开界面以及无法找到外部程序【{0}】", uri.ToString()));
            }
        }
    }
}
