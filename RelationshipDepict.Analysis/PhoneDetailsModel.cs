/*
 * Wraps a PhoneDetailsDto for display with a bindable source flag, a check state and a right-click
 * menu, and is marked Obsolete so the compiler warns wherever it is used. MapToModel builds it
 * from a dto. InitContextMenu builds the single menu entry from SetTargetPhoneCommandExecute, so
 * that delegate has to be set before InitContextMenu runs.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 通话详单Model
    /// </summary>
    [Obsolete]
    public class PhoneDetailsModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// 通话详单基本信息
        /// </summary>
        public PhoneDetailsDto PhoneDetails { get; set; }
        /// <summary>
        /// 数据来源标识(当类型为导入数据时，使用用于表示关联来源方式)
        /// </summary>
        private string _Flag;
        /// <summary>
        /// 数据来源标识(当类型为导入数据时，使用用于表示关联来源方式)
        /// </summary>
        public string Flag
        {
            get { return _Flag; }
            set
            {
                _Flag = value;
                OnPropertyChanged("Flag");
            }
        }
        /// <summary>
        /// 是否开启通联记录生成(用于前台绑定，防止扰乱原数据顺序|控制协议合成时会超过最大阈值)
        /// </summary>
        private bool _IsChecked;
        /// <summary>
        /// 是否开启通联记录生成(用于前台绑定，防止扰乱原数据顺序|控制协议合成时会超过最大阈值)
        /// </summary>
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
        /// 右键菜单集合
        /// </summary>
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
        /// <summary>
        /// 设为目标电话执行
        /// </summary>
        public Action<object> SetTargetPhoneCommandExecute { get; set; }

        #endregion

        #region 功能函数

        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        public void InitContextMenu()
        {
            // Each call replaces the whole list, so calling it again does not duplicate the entry.
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            //设为目标电话
            ContextMenuItem targetMenu = new ContextMenuItem
            {
                Header = "设为目标号码"
            };
            // The command takes the delegate the property holds at this moment; assigning
            // SetTargetPhoneCommandExecute afterwards does not change what the menu runs.
            targetMenu.ClickedCommand = new DelegateCommand(SetTargetPhoneCommandExecute);
            ContextMenuList.Add(targetMenu);
        }
        /// <summary>
        /// 将电话通话详单Dto转为Model
        /// </summary>
        public static PhoneDetailsModel MapToModel(PhoneDetailsDto dto)
        {
            // A null dto gives null rather than an empty model.
            if (dto == null)
            {
                return null;
            }
            // IsChecked starts false for every mapped model; Flag is taken from the dto and raises
            // its notification through the setter, and PhoneDetails is the result of dto.MapTo.
            return new PhoneDetailsModel
            {
                PhoneDetails = dto.MapTo<PhoneDetailsDto>(),
                Flag = dto.Flag,
                IsChecked = false
            };
        }

        #endregion
    }
}
