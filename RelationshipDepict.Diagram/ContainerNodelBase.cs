/*
 * Diagram container node that holds child items of type TNode in an observable collection. The
 * diagram reads that collection through IContainerItem.Items. AddItem and RemoveItem accept only
 * objects of type TNode and report success as a bool. Text, Describe and IsCollapsed raise change
 * notifications through the base OnPropertyChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Telerik.Windows.Diagrams.Core;
using ICommand = System.Windows.Input.ICommand;

namespace RelationshipDepict.Diagram
{
    public class ContainerNodelBase<TNode> : RelationshipNode, IContainerItem
    {
        public ContainerNodelBase()
        {
            // The collection is created here and has a private setter, so Items is never null.
            this.InternalItems = new ObservableCollection<TNode>();
        }

        public ObservableCollection<TNode> InternalItems { get; private set; }

        /// <summary>
        /// Explicit implementation hands the same collection to the diagram, so adding to
        /// InternalItems directly is also visible there.
        /// </summary>
        IEnumerable IContainerItem.Items
        {
            get { return this.InternalItems; }
        }

        /// <summary>
        /// 是否收起
        /// </summary>
        public ICommand IsCollapsedCommand { get; set; }

        public virtual bool AddItem(object item)
        {
            // The is test also fails for null, so null is refused with false.
            if (!(item is TNode))
            {
                return false;
            }
            this.InternalItems.Add((TNode)item);
            return true;
        }

        public virtual bool RemoveItem(object item)
        {
            if (!(item is TNode))
            {
                return false;
            }

            // Returns false when the item is a TNode but not in the collection.
            return this.InternalItems.Remove((TNode)item);
        }

        private string text;
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged(() => Text);
            }
        }

        private string describe;
        public string Describe
        {
            get { return describe; }
            set
            {
                describe = value;
                OnPropertyChanged(() => Describe);
            }
        }

        private bool isCollapsed;
        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set
            {
                isCollapsed = value;
                base.OnPropertyChanged(() => IsCollapsed);
            }
        }
    }
}
