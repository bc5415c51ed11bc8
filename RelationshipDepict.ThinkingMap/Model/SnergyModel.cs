/*
 * Holds one synergy diagram entry for binding: its id, the releasing and owning users, synced user
 * and synergy data, diagram ids, timestamps, version fields and an open flag. Setting
 * MasterDiagramId to a non-empty id looks up the role for that diagram through ClientFuncAuth and
 * assigns it to CurrentRole, which raises its change notification. The context menu starts empty,
 * and callers fill it through the public AddContextMenuItem; each entry wraps the delegate passed
 * at that moment.
 */
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using System;
using System.Collections.ObjectModel;
using EvroNix.Controls;
using EvroNix.DataSynchronization;
using Telerik.Windows.Controls;
using ContextMenuItem = Miverio.IA.Client.Controls.ContextMenuItem;

namespace RelationshipDepict.ThinkingMap.Model
{
    public class SnergyModel : ViewModelBase
    {
        private string id;

        public string Id
        {
            get => id;
            set
            {
                id = value;
                this.OnPropertyChanged("Id");
            }
        }

        public string ReleaseUserId { get; set; }
        private SyncUserModel syncUser;

        public SyncUserModel SyncUser
        {
            get => syncUser;
            set
            {
                syncUser = value;
                this.OnPropertyChanged("SyncUser");
            }
        }


        private CurrentRole currentRole;

        /// <summary>
        /// Set either directly or by the MasterDiagramId setter; both paths raise CurrentRole.
        /// </summary>
        public CurrentRole CurrentRole
        {
            get => currentRole;
            set
            {
                currentRole = value;
                this.OnPropertyChanged("CurrentRole");
            }
        }


        private SyncSnergyModel syncSnergy;

        public SyncSnergyModel SyncSnergy
        {
            get => syncSnergy;
            set
            {
                syncSnergy = value;
                this.OnPropertyChanged("SyncSnergy");
            }
        }

        /// <summary>
        /// Starts empty and stays so until a caller adds entries; nothing here clears it, so
        /// repeated additions accumulate.
        /// </summary>
        private ObservableCollection<ContextMenuItem> _ContextMenuList = new ObservableCollection<ContextMenuItem>();

        /// <summary>
        /// 上下文菜单列表
        /// </summary>
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get => _ContextMenuList;
            set
            {
                _ContextMenuList = value;
                this.OnPropertyChanged("ContextMenuList");
            }
        }

        /// <summary>
        /// Public, unlike the private helper in the partner models, so callers build this menu from
        /// outside.
        /// </summary>
        public void AddContextMenuItem(string header, object icon, Action<object> execute)
        {
            ContextMenuItem menu = new ContextMenuItem()
            {
                Header = header,
                Icon = icon,
            };
            // HCommand holds the delegate given here, so the entry runs that action even if the
            // caller's own reference changes later.
            menu.ClickedCommand = new HCommand(execute);
            ContextMenuList.Add(menu);
        }

        /// <summary>
        /// Unlike MasterDiagramId, setting DiagramId triggers no role lookup.
        /// </summary>
        public string DiagramId { get; set; }

        private string _MasterDiagramId;
        public string MasterDiagramId
        {
            get => _MasterDiagramId;
            set
            {
                // The value is stored before the check, so the getter returns null or empty ids as
                // given.
                _MasterDiagramId = value;
                // A null or empty id leaves the previous role in place rather than clearing it.
                if (!string.IsNullOrEmpty(_MasterDiagramId))
                {
                    // Assigning through the CurrentRole property rather than the field is what
                    // raises the role change for bindings.
                    CurrentRole = ClientFuncAuth.Instance.GetRole(_MasterDiagramId);
                }
            }
        }
        /// <summary>
        /// These auto-properties raise no change notification, so bound views do not refresh when
        /// they are reassigned.
        /// </summary>
        public DateTime CreateTime { get; set; }
        public DateTime Modifytime { get; set; }
        public bool IsMaster { get; set; }
        public string Remark { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string Versions { get; set; }

        public bool IsSelfReleaseMaster { get; set; }

        /// <summary>
        /// Backing field for IsOpened, the only bool property in the class that raises a change
        /// notification.
        /// </summary>
        private bool _isIsOpened;
        /// <summary>
        /// 是否打开
        /// </summary>
        public bool IsOpened
        {
            get => _isIsOpened;
            set
            {
                _isIsOpened = value;
                this.OnPropertyChanged("IsOpened");
            }
        }

        public string ParentDiagramId { get; set; }
        public string ParentReleaseId { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; internal set; }
    }
}
