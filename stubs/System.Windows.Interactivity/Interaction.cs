// Stand-in for System.Windows.Interactivity.Interaction, BehaviorCollection and TriggerCollection
// of the outside assembly System.Windows.Interactivity: the attached lists of behaviors and
// triggers of an element; adding to a list attaches the item to the element, removing detaches it.
using System.Collections.Specialized;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject
    {
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            // Here a collection already attached to one element moves silently to a second one.
            // The library throws in that case.
            associatedObject = dependencyObject;
            foreach (T item in this)
            {
                ItemAdded(item);
            }
        }

        internal abstract void ItemAdded(T item);

        internal abstract void ItemRemoved(T item);

        /// <summary>
        /// A Reset, as from Clear, carries no OldItems, so cleared behaviors or triggers stay
        /// attached here, and the same item added twice is not refused. The library detaches on
        /// Reset and throws on duplicates.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (associatedObject == null)
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    ItemRemoved(item);
                }
            }
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                {
                    ItemAdded(item);
                }
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal override void ItemAdded(Behavior item)
        {
            item.Attach(AssociatedObject);
        }

        internal override void ItemRemoved(Behavior item)
        {
            item.Detach();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal override void ItemAdded(TriggerBase item)
        {
            item.Attach(AssociatedObject);
        }

        internal override void ItemRemoved(TriggerBase item)
        {
            item.Detach();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }
}
