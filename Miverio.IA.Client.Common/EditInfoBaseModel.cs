/*
 * A base view-model that carries audit fields: a validity flag, the creation time and user, and
 * the modification time and user. Every setter raises PropertyChanged, even when the value has not
 * changed. Notifications use string names, so each string must match its property name. CreatID,
 * for example, is the property backed by _createID.
 */
using System;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Common
{
    public class EditInfoBaseModel : ViewModelBase
    {
        /// <summary>
        /// This flag is a string, not a bool, and nothing here limits which values it may hold.
        /// </summary>
        private string _isEnabled;      //是否有效
        /// <summary>
        /// Both DateTime fields stay at DateTime.MinValue until they are assigned.
        /// </summary>
        private DateTime _createTime;   //创建时间
        private string _createID;       //创建人    
        private DateTime _modifyTime;   //修改时间
        private string _modifyID;       //修改人
        /// <summary>  
        /// 是否有效    
        /// </summary>  
        public string IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>  
        /// 创建时间 
        /// </summary>  
        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                OnPropertyChanged("CreateTime");
            }
        }
        /// <summary>  
        /// 创建人   
        /// </summary>  
        public string CreatID
        {
            get { return _createID; }
            set
            {
                _createID = value;
                // This string must stay identical to the property name. If only one of them is
                // renamed, bound views stop updating.
                OnPropertyChanged("CreatID");
            }
        } /// <summary>  
          /// 修改时间 
          /// </summary>  
        public DateTime ModifyTime
        {
            get { return _modifyTime; }
            set
            {
                _modifyTime = value;
                OnPropertyChanged("ModifyTime");
            }
        }
        /// <summary>  
        /// 修改人 
        /// </summary>  
        public string ModifyID
        {
            get { return _modifyID; }
            set
            {
                _modifyID = value;
                OnPropertyChanged("ModifyID");
            }
        }
    }
}
