/*
 * Carries the state of one drag-and-drop indication for binding: the item being dragged, the item
 * currently under it, where the drop would land relative to that item, and a drop index. Three of
 * the four values raise change notifications through the Telerik view-model base, so bound visuals
 * refresh as the drag moves.
 */
namespace Miverio.IA.Client.Controls
{
    using Telerik.Windows.Controls;

    public class DropIndicationDetails : ViewModelBase
    {
        private object _currentDraggedItem;
        private DropPosition _currentDropPosition;
        private object _currentDraggedOverItem;
        public object CurrentDraggedOverItem
        {
            get
            {
                return this._currentDraggedOverItem;
            }
            set
            {
                // The comparison on object is by reference, so setting an equal but separately
                // boxed value still counts as a change and raises a notification.
                if (this._currentDraggedOverItem != value)
                {
                    this._currentDraggedOverItem = value;
                    base.OnPropertyChanged("CurrentDraggedOverItem");
                }
            }
        }

        public DropPosition CurrentDropPosition
        {
            get
            {
                return this._currentDropPosition;
            }
            set
            {
                if (this._currentDropPosition != value)
                {
                    this._currentDropPosition = value;
                    base.OnPropertyChanged("CurrentDropPosition");
                }
            }
        }

        /// <summary>
        /// This property raises no notification, so bindings do not see later changes to it.
        /// </summary>
        public int DropIndex { get; set; }

        public object CurrentDraggedItem
        {
            get
            {
                return this._currentDraggedItem;
            }
            set
            {
                if (this._currentDraggedItem != value)
                {
                    this._currentDraggedItem = value;
                    base.OnPropertyChanged("CurrentDraggedItem");
                }
            }
        }
    }
}
