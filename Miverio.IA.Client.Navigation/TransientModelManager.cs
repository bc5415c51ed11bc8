/*
 * Resolves a Uri through its base manager, then calls InitTransientModel on the new model with the
 * given parent. Navigate passes the hosting window's model as that parent, and OpenWindow passes
 * null.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows;

namespace Miverio.IA.Client.Navigation
{
    internal class TransientModelManager : DynamicModelManager
    {
        public TransientModelManager(Dictionary<string, Type> registerModels) : base(registerModels) { }
        public override HViewModelBase RealUri(Uri uri, object data, out Uri newuri, out Action initializedAction, HViewModelBase parentmodel = null)
        {
            var model = base.RealUri(uri, data, out newuri, out initializedAction, parentmodel);
            model.InitTransientModel(parentmodel);
            return model;
        }
    }
}
