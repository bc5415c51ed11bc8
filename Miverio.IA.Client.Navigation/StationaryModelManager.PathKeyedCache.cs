/*
 * Keeps one model instance per key (host plus absolute path, lower-cased) in a static list, so a
 * stationary Uri yields the same view-model each time. Each RealUri call re-applies query values
 * and data to that instance, then calls InitStationaryViewModel with the parent model. Clear
 * evicts and disposes an instance; NavigationService calls it when a stationary window closes or
 * is disposed explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Navigation
{
    public class StationaryModelManager : ModelManager
    {
        static object tokenmodel = new object();
        public StationaryModelManager(Dictionary<string, Type> registerModels) : base(registerModels)
        {

        }
        public override HViewModelBase RealUri(Uri uri, object data, out Uri newuri, out Action initializedAction, HViewModelBase parentmodel = null)
        {
            var modelkeyname = uri.Host.ToLower() + uri.AbsolutePath.ToLower();
            // Keys and values are unescaped after splitting, so an encoded '&' or '=' stays inside
            // its value, unlike in the base parser.
            var pathparames = uri.Query.Split('?', '&').Skip(1).ToDictionary(T => Uri.UnescapeDataString(T.Substring(0, T.IndexOf('='))).ToLower(), T => (object)Uri.UnescapeDataString(T.Substring(T.IndexOf('=') + 1)));

            // Cache hits are found by comparing each model's Key with the path key.
            var model = _stationaryModels.Find(T => T.Key == modelkeyname);
            if (model == null)
            {
                // Searching again under the lock keeps two threads from both creating and adding a
                // model for the same key.
                lock (tokenmodel)
                {
                    model = _stationaryModels.Find(T => T.Key == modelkeyname);
                    if (model == null)
                    {
                        model = Activator.CreateInstance(registerModelTypes[modelkeyname]) as HViewModelBase;
                        _stationaryModels.Add(model);
                    }
                }
            }
            // Conversion or setter errors here are not caught and reach the navigation caller.
            foreach (var p in pathparames)
            {
                var pro = model.GetType().GetProperty(p.Key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (pro != null)
                {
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
            }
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
            // Runs on every resolution, including cache hits.
            model.InitStationaryViewModel(parentmodel);
            initializedAction = null;
            newuri = null;
            return model;

        }
        static List<HViewModelBase> _stationaryModels = new List<HViewModelBase>();
        /// <summary>
        /// Removal is by reference; the model is disposed and flagged even if it was not in the
        /// cache.
        /// </summary>
        public static void Clear(HViewModelBase model)
        {
            _stationaryModels.Remove(model);
            model.Dispose();
            model.DisposeState = true; //强制标识Dispose成功
        }

    }
}
