/*
 * Wraps one bank account's details for binding, with change-notifying flags and two right-click
 * menus: one for the account and one for the counterpart account. Both Init methods read
 * BankCardDetails, so it must be assigned before either is called, and
 * SetTargetBankAccountCommandExecute should be assigned first too. Each Init method either builds
 * a one-item "设为目标账户" menu or hides its menu.
 */
using System;
using System.Collections.ObjectModel;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    [Obsolete]
    public class BankCardDetailsModel : ViewModelBase
    {
        /// <summary>
        /// 银行账户详情
        /// </summary>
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
        private ObservableCollection<ContextMenuItem> _ContextMenuList;
        /// <summary>
        /// 右键菜单
        /// </summary>
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get { return _ContextMenuList; }
            set
            {
                _ContextMenuList = value;
                OnPropertyChanged("ContextMenuList");
            }
        }
        private ObservableCollection<ContextMenuItem> _OtherAccountContextMenuList;
        /// <summary>
        /// 对方账号右键菜单
        /// </summary>
        public ObservableCollection<ContextMenuItem> OtherAccountContextMenuList
        {
            get { return _OtherAccountContextMenuList; }
            set
            {
                _OtherAccountContextMenuList = value;
                OnPropertyChanged("OtherAccountContextMenuList");
            }
        }

        /// <summary>
        /// Starts true so the menu shows by default; InitContextMenu can only turn it off, never
        /// back on.
        /// </summary>
        private bool _IsShowContextMenu = true;
        public bool IsShowContextMenu
        {
            get { return _IsShowContextMenu; }
            set
            {
                _IsShowContextMenu = value;
                OnPropertyChanged("IsShowContextMenu");
            }
        }

        private bool _IsShowOtherContextMenu = true;
        public bool IsShowOtherContextMenu
        {
            get { return _IsShowOtherContextMenu; }
            set
            {
                _IsShowOtherContextMenu = value;
                OnPropertyChanged("IsShowOtherContextMenu");
            }
        }

        /// <summary>
        /// 设为目标账户操作
        /// </summary>
        public Action<object> SetTargetBankAccountCommandExecute { get; set; }
        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        public void InitContextMenu()
        {
            // A new collection is built on every call, so calling again does not duplicate the
            // item; the setter raises notification so bound menus pick up the new list.
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            // For example, a non-empty number with IsFollow 0 gets the single item; an empty
            // number, or any IsFollow other than 0, leaves the list empty and hides the menu.
            if (string.IsNullOrEmpty(BankCardDetails.AccountNumber)==false && BankCardDetails.IsFollow == 0)
            {
                ContextMenuItem cluetips = new ContextMenuItem { Header = "设为目标账户" };
                // The command wraps the delegate value current at this moment, so assigning
                // SetTargetBankAccountCommandExecute after this call does not change this item.
                cluetips.ClickedCommand = new DelegateCommand(SetTargetBankAccountCommandExecute);
                ContextMenuList.Add(cluetips);
            }
            else
            {
                // The empty list is still assigned; only this flag keeps the menu from showing.
                IsShowContextMenu = false;
            }
        }

        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        public void InitOtherAccountContextMenu()
        {
            // Same steps as InitContextMenu, but it reads the counterpart account's number and
            // follow flag and writes the counterpart menu fields.
            OtherAccountContextMenuList = new ObservableCollection<ContextMenuItem>();
            if (string.IsNullOrEmpty(BankCardDetails.OtherAccountNumber) == false && BankCardDetails.OtherIsFollow == 0)
            {
                ContextMenuItem cluetips = new ContextMenuItem { Header = "设为目标账户" };
                cluetips.ClickedCommand = new DelegateCommand(SetTargetBankAccountCommandExecute);
                OtherAccountContextMenuList.Add(cluetips);
            }
            else
            {
                // Once this is false, nothing in this class sets it back to true.
                IsShowOtherContextMenu = false;
            }
        }
    }
}
