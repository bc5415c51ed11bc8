/*
 * Keeps one view model per exact URI string in a static cache shared by all managers. The first
 * request builds the model through DynamicModelManager and caches it. Later requests return that
 * instance, mark it stationary and call InitStationaryContent; the data argument is ignored and no
 * Initialized callback is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Miverio.IA.Client.Navigation
{
    internal class StationaryModelManager : ModelManager
    {
        public StationaryModelManager(Dictionary<string, Type> modelTypes) : base(modelTypes)
        {
            this._BaseModelTypes = modelTypes;
        }

        static Dictionary<string, HViewModelBase> m_Models = new Dictionary<string, HViewModelBase>();

        public override HViewModelBase RealUri(Uri uri, object data, out Uri nextUrl, out Action initialized, HViewModelBase mainViewmodel = null)
        {
            nextUrl = null;
            initialized = null;

            // The lookup is case-sensitive on OriginalString, so URIs that differ only in case or
            // query order get separate models.
            if (m_Models.ContainsKey(uri.OriginalString))
            {
                var model = m_Models[uri.OriginalString];
                model.IsStationary = true;
                model.InitStationaryContent();
                return model;
            }

            var dynmanager = new DynamicModelManager(_BaseModelTypes);
            var dynMode = dynmanager.RealUri(uri, data, out nextUrl, out initialized, mainViewmodel);
            // Cached only after a successful build; a failing RealUri leaves nothing stored.
            m_Models.Add(uri.OriginalString, dynMode);
            dynMode.IsStationary = true;
            return dynMode;
        }

        public static void Clear()
        {
            // A copy is iterated so the dictionary may change during Dispose.
            foreach (var item in m_Models.Values.ToList())
            {
                item.Dispose();
            }
            m_Models.Clear();
        }

        public static void Clear(HViewModelBase model)
        {
            // Matches only if model.Url holds the same original string the model was cached under.
            m_Models.Remove(model.Url.OriginalString);
        }
    }
}
