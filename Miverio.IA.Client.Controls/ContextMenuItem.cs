/*
 * Holds the data for one context menu entry as a Telerik ViewModelBase. It raises change
 * notification for the header, icon, enabled state, sub-item flag, children and separator flag, so
 * a bound menu updates when they change. Every instance starts enabled. The sub-item and separator
 * flags can be set only from this class or a subclass, through the bool constructor or a derived
 * constructor such as SeparateItem's.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class ContextMenuItem : ViewModelBase
    {
        public ContextMenuItem()
        {
            IsEnabled = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so an item built with the sub-item flag
        /// still starts enabled.
        /// </summary>
        public ContextMenuItem(bool showSubItem):this()
        {
            IsShowSubItem = showSubItem;     
        }

        private string _Header;
        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
                OnPropertyChanged(() => Header);
            }
        }

        private object _icon;
        public object Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                OnPropertyChanged(() => Icon);
            }
        }

        /// <summary>
        /// Auto-property with no change notification, so it must be set before the menu binds to
        /// it; later assignments are not seen by the UI.
        /// </summary>
        public string InputGestureText
        {
            get;
            set;
        }

        /// <summary>
        /// Like InputGestureText, this raises no notification, so assign the command before the
        /// item is bound.
        /// </summary>
        public ICommand ClickedCommand
        {
            get;
            set;
        }

        private bool _IsEnabled;
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        private bool _IsShowSubItem;
        public bool IsShowSubItem
        {
            get
            {
                return _IsShowSubItem;
            }
            protected set
            {
                _IsShowSubItem = value;
                OnPropertyChanged(() => IsShowSubItem);
            }
        }

        /// <summary>
        /// Typed as object, so any value or collection can be assigned; nothing here checks its
        /// content.
        /// </summary>
        private object _SubChildren;
        public object SubChildren
        {
            get
            {
                return _SubChildren;
            }
            set
            {
                _SubChildren = value;
                OnPropertyChanged(() => SubChildren);
            }
        }

        private bool _IsSeparate;
        public bool IsSeparate
        {
            get
            {
                return _IsSeparate;
            }
            protected set
            {
                _IsSeparate = value;
                OnPropertyChanged(() => IsSeparate);


            }
        }
    }
}
