/*
 * Holds one partner for binding: the synced user, its group and relationship ids, a stranger flag,
 * a role number, and check and self flags. InitContextMenu builds a fresh menu with three flat
 * entries for remark, delete and move. It then adds a role submenu whose three items each carry an
 * authorization key and run one of the role delegates. Every menu action is an Action delegate the
 * owner assigns, and each entry wraps the value present when InitContextMenu runs, so the
 * delegates must be set first. CurrentRole is not stored but read from the ClientFuncAuth
 * singleton on each access.
 */
using Miverio.IA.Client.Common;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvroNix.Controls;
using EvroNix.DataSynchronization;
using Telerik.Windows.Controls;
using ContextMenuItem = Miverio.IA.Client.Controls.ContextMenuItem;
using SubItemContextMenu = RelationshipDepict.Diagram.SubItemContextMenu;

namespace RelationshipDepict.ThinkingMap.Model
{
    /// <summary>
    /// 用户模型
    /// </summary>
    public class ParnerModel : ViewModelBase
    {
        private SyncUserModel syncUser;

        public SyncUserModel SyncUser
        {
            get => syncUser;
            set
            {
                syncUser = value;
                // Replacing the synced user raises SyncUser, but changes made inside the existing
                // SyncUserModel do not pass through this setter.
                this.OnPropertyChanged("SyncUser");
            }
        }

        /// <summary>
        /// 伙伴分组ID
        /// </summary>
        public string GroupId { get; set; }

        private string id;
        /// <summary>
        /// 伙伴关系ID
        /// </summary>
        public string Id
        {
            get => id;
            set
            {
                id = value;
                this.OnPropertyChanged("Id");
            }
        }

        private bool isUnfamiliar;
        /// <summary>
        /// 陌生人
        /// </summary>
        public bool IsUnfamiliar
        {
            get => isUnfamiliar;
            set
            {
                isUnfamiliar = value;
                this.OnPropertyChanged("IsUnfamiliar");
            }
        }

        /// <summary>
        /// InitContextMenu discards this initial empty collection and assigns a new one.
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
        /// Builds a flat menu entry whose click runs the given action through HCommand; the entry
        /// is appended, so call order fixes menu order.
        /// </summary>
        private void AddContextMenuItem(string header, object icon, Action<object> execute)
        {
            // The parameterless constructor makes a flat entry; the role submenu container in
            // SetAuthMenu uses the constructor taking true instead.
            ContextMenuItem menu = new ContextMenuItem()
            {
                Header = header,
                Icon = icon,
            };
            menu.ClickedCommand = new HCommand(execute);
            ContextMenuList.Add(menu);
        }

        private ObservableCollection<RoleFunction> _RoleFunctionList = new ObservableCollection<RoleFunction>();
        /// <summary>
        /// 角色权限列表
        /// </summary>
        public ObservableCollection<RoleFunction> RoleFunctionList
        {
            get => _RoleFunctionList;
            set
            {
                _RoleFunctionList = value;
                this.OnPropertyChanged("RoleFunctionList");
            }
        }
 
        /// <summary>
        /// 设置权限菜单
        /// </summary>
        private void SetAuthMenu()
        {
            // Items are added in this order, so the submenu follows the order organizer,
            // cooperator, reader, as named by the AuthKey constants.
            List<SubItemContextMenu> childs = new List<SubItemContextMenu>();
            // Each item pairs an AuthKey constant from Auth.Const with an HCommand over one role
            // delegate, and IsEnabled is set to true for all three here.
            Miverio.IA.Client.Auth.Control.AuthSubMenuItem isParner = new Miverio.IA.Client.Auth.Control.AuthSubMenuItem()
            {
                AuthKey = Miverio.IA.Client.Auth.Const.Brain_SetOrganizer_FriendMenuItem,
                Name = "组织者",
                IsEnabled = true,
                Icon = null,
                ClickCommand = new HCommand(this.SetJoinedAndToOrganizerCommandExecute)
            };
            childs.Add(isParner);

            Miverio.IA.Client.Auth.Control.AuthSubMenuItem snergy = new Miverio.IA.Client.Auth.Control.AuthSubMenuItem()
            {
                AuthKey = Miverio.IA.Client.Auth.Const.Brain_SetCooperator_FriendMenuItem,
                Name = "协作者",
                IsEnabled = true,
                Icon = null,
                ClickCommand = new HCommand(SetJoinedAndToSnergyCommandExecute)
            };
            childs.Add(snergy);

            Miverio.IA.Client.Auth.Control.AuthSubMenuItem reader = new Miverio.IA.Client.Auth.Control.AuthSubMenuItem()
            {
                AuthKey = Miverio.IA.Client.Auth.Const.Brain_SetReader_FriendMenuItem,
                Name = "围观者",
                IsEnabled = true,
                Icon = null,
                ClickCommand = new HCommand(SetJoinedAndToLookerCommandExecute)
            };
            childs.Add(reader);

            // The submenu container is created with the true constructor argument and holds the
            // three role items as SubChildren.
            ContextMenuItem rolemenu = new ContextMenuItem(true)
            {
                Header = "指定伙伴为",
                Icon = null,
                SubChildren = new SubItemContextMenu()
                {
                    Childs = childs
                }
            };
            // Only the container is added to ContextMenuList; the role items reach the menu
            // through its SubChildren.
            ContextMenuList.Add(rolemenu);
        }

        /// <summary>
        /// 初始化菜单
        /// </summary>
        public void InitContextMenu()
        {
            // Assigning a new collection instead of clearing raises ContextMenuList, so bindings
            // switch to the new instance. Repeated calls also start empty instead of stacking
            // entries.
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            // Every flat entry and submenu item gets a null icon.
            Object icon = null;
            AddContextMenuItem("修改备注", icon, AddFriendRemarkNameCommadExecute);
            AddContextMenuItem("删除伙伴", icon, DeleteParnerCommandExecute);
            AddContextMenuItem("移动到分组", icon, MoveGroupCommandExecute);
            // The role submenu is always added last, after the three flat entries.
            SetAuthMenu();
        }

        private int role;
        /// <summary>
        /// Role is a plain int that raises Role on each set; this class makes no mapping from it to
        /// CurrentRole or to the role submenu.
        /// </summary>
        public int Role
        {
            get => role;
            set
            {
                role = value;
                this.OnPropertyChanged("Role");
            }
        }

        /// <summary>
        /// Read on every access from ClientFuncAuth, with no backing field and no change
        /// notification.
        /// </summary>
        public Miverio.IA.Client.Auth.CurrentRole CurrentRole
        {
            get
            {
              return  Miverio.IA.Client.Auth.ClientFuncAuth.Instance.GetCurrentRole();
            }
        }

        /// <summary>
        /// Plain auto-property set from outside, with no change notification.
        /// </summary>
        public SynergyRoleDto CurentRoleDto { get; set; }

        /// <summary>
        /// Assigned by the owner; the value present when InitContextMenu runs is the one the menu
        /// calls.
        /// </summary>
        public Action<object> DeleteParnerCommandExecute { get; set; }

        /// <summary>
        /// Bound to the third flat entry, so set it before InitContextMenu along with the delete
        /// delegate.
        /// </summary>
        public Action<object> MoveGroupCommandExecute { get; set; }
        #region 身份设置

        /// <summary>
        /// The three role delegates feed the submenu items built in SetAuthMenu; like the
        /// flat-entry delegates, each is read once when InitContextMenu runs.
        /// </summary>
        public Action<object> SetJoinedAndToOrganizerCommandExecute { get; set; }

        public Action<object> SetJoinedAndToSnergyCommandExecute { get; set; }

        public Action<object> SetJoinedAndToLookerCommandExecute { get; set; }

        /// <summary>
        /// 添加备注名
        /// </summary>
        public Action<object> AddFriendRemarkNameCommadExecute { get; set; }

        private bool _IsMyself;
        /// <summary>
        /// IsMyself and IsChecked only store their value and notify; nothing in this class reads
        /// them.
        /// </summary>
        public bool IsMyself
        {
            get => _IsMyself;
            set
            {
                _IsMyself = value;
                this.OnPropertyChanged("IsMyself");
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        #endregion

    }
}
