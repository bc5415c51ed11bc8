/*
 * Abstract base for target view models: subclasses supply Refresh for a task id and
 * GetTargetCount, and NeedRefresh starts as true.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Analysis.View
{
    public abstract class BaseTargetViewModel 
        : HViewModelBase
    {
        public bool NeedRefresh { get; set; } = true;
        public abstract void Refresh(string taskId);

        protected abstract void GetTargetCount();
       
    }
}
