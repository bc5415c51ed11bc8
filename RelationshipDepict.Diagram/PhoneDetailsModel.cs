/*
 * Wraps a phone details record for binding in a diagram view. Flag, IsChecked and ContextMenuList
 * raise change notifications so bound controls refresh. MapToModel builds an instance from a DTO
 * and starts it unchecked. InitContextMenu should run after SetTargetPhoneCommandExecute is
 * assigned, because the menu item's command takes the action at that moment.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using System.Collections.ObjectModel;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    [Obsolete]
    public class PhoneDetailsModel : ViewModelBase
    {
        private string _Flag = default(string);
        private bool _IsChecked = false;
        private ObservableCollection<ContextMenuItem> _ContextMenuList = default(ObservableCollection<ContextMenuItem>);

        public PhoneDetailsDto PhoneDetails { get; set; }

        public string Flag
        {
            get { return _Flag; }
            set
            {
                _Flag = value;
                OnPropertyChanged("Flag");
            }
        }

        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get { return _ContextMenuList; }
            set
            {
                _ContextMenuList = value;
                OnPropertyChanged("ContextMenuList");
            }
        }

        public Action<object> SetTargetPhoneCommandExecute { get; set; }

        public void InitContextMenu()
        {
            // Replaces any earlier list, so calling this again rebuilds the menu rather than
            // appending a second item.
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            var item = new ContextMenuItem { Header = "设为目标号码" };
            // The action is read now; assigning SetTargetPhoneCommandExecute afterwards leaves
            // this item's command unchanged.
            item.ClickedCommand = new DelegateCommand(SetTargetPhoneCommandExecute);
            ContextMenuList.Add(item);
        }
        #region 公有静态方法
        public static PhoneDetailsModel MapToModel(PhoneDetailsDto dto)
        {
            // A null DTO yields null rather than an empty model, so callers must check the result.
            if (dto == null)
            {
                return null;
            }
            // PhoneDetails holds the result of AutoMapperHelper, while Flag is read straight from
            // the given DTO through its notifying setter.
            var model = new PhoneDetailsModel
            {
                PhoneDetails = AutoMapperHelper.MapTo<PhoneDetailsDto>(dto),
                Flag = dto.Flag,
                IsChecked = false
            };
            return model;
        }
        #endregion
    }
}
