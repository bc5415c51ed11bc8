/*
 * View model for one bank card detail record that builds the context menus for its own account and
 * for the counterpart account. A caller assigns BankCardDetails and
 * SetTargetBankAccountCommandExecute, then calls InitContextMenu and InitOtherAccountContextMenu.
 * Each of these builds a fresh list holding one menu item, or hides its menu instead. Setters
 * raise change notifications so bound views refresh.
 */
using Miverio.IA.Client.Controls;
using RelationshipDepict.Dto;
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    [Obsolete]
    public class BankCardDetailsModel : ViewModelBase
    {

        public BankCardDetailsDto BankCardDetails { get; set; }

        private string _Flag;
        public string Flag
        {
            get { return _Flag; }
            set
            {
                _Flag = value;
                OnPropertyChanged("Flag");
            }
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Starts true, so the menu shows until InitContextMenu turns it off; neither Init method
        /// sets it back to true.
        /// </summary>
        private bool _IsShowContextMenu = true;

        private ObservableCollection<ContextMenuItem> _ContextMenuList;
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get { return _ContextMenuList; }
            set
            {
                _ContextMenuList = value;
                OnPropertyChanged("ContextMenuList");
            }
        }

        private bool _IsShowOtherContextMenu = true;
        private ObservableCollection<ContextMenuItem> _OtherAccountContextMenuList;
        public ObservableCollection<ContextMenuItem> OtherAccountContextMenuList
        {
            get { return _OtherAccountContextMenuList; }
            set
            {
                _OtherAccountContextMenuList = value;
                OnPropertyChanged("OtherAccountContextMenuList");
            }
        }
        public bool IsShowContextMenu
        {
            get
            {
                return _IsShowContextMenu;
            }

            set
            {
                _IsShowContextMenu = value;
                OnPropertyChanged("IsShowContextMenu");
            }
        }
        public bool IsShowOtherContextMenu
        {
            get
            {
                return _IsShowOtherContextMenu;
            }

            set
            {
                _IsShowOtherContextMenu = value;
                OnPropertyChanged("IsShowOtherContextMenu");
            }
        }

        /// <summary>
        /// Must be assigned before the Init methods run, because each one wraps the value held at
        /// that moment in a new DelegateCommand.
        /// </summary>
        public Action<object> SetTargetBankAccountCommandExecute { get; set; }

        /// <summary>
        /// Requires BankCardDetails to be set, since AccountNumber and IsFollow are read directly.
        /// The item is added only when AccountNumber is non-empty and IsFollow is 0; otherwise the
        /// list stays empty and the menu is hidden. Example: an account number with IsFollow 1
        /// gives an empty, hidden menu.
        /// </summary>
        public void InitContextMenu()
        {
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            if (!string.IsNullOrEmpty(BankCardDetails.AccountNumber) && BankCardDetails.IsFollow == 0)
            {
                ContextMenuItem item = new ContextMenuItem()
                {
                    Header = "设为目标账户",
                };
                item.ClickedCommand = new DelegateCommand(SetTargetBankAccountCommandExecute);
                ContextMenuList.Add(item);
            }
            else
            {
                IsShowContextMenu = false;
            }



        }
        /// <summary>
        /// Same rule as InitContextMenu, applied to OtherAccountNumber and OtherIsFollow; both
        /// menus call the same SetTargetBankAccountCommandExecute action.
        /// </summary>
        public void InitOtherAccountContextMenu()
        {
            OtherAccountContextMenuList = new ObservableCollection<ContextMenuItem>();
            if (!string.IsNullOrEmpty(BankCardDetails.OtherAccountNumber) && BankCardDetails.OtherIsFollow == 0)
            {
                ContextMenuItem item = new ContextMenuItem()
                {
                    Header = "设为目标账户",
                };
                item.ClickedCommand = new DelegateCommand(SetTargetBankAccountCommandExecute);
                OtherAccountContextMenuList.Add(item);
            }
            else
            {
                IsShowOtherContextMenu = false;
            }

        }

    }
}
