/*
 * Node view model for a Telerik diagram. Each node gets a GUID string Id in its constructor, and
 * its name, checked, edited, edit-mode, hidden and context-menu state raise property-change
 * notifications for binding. Styles holds string-keyed values that RefurbishStyle announces again
 * as a whole. Search, per-key actions, the deletion notice and drop handling come from outside
 * through delegates, an event and a command, so the node carries data and hooks but no diagram
 * logic.
 */
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    public class RelationshipNode
        : NodeViewModelBase
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        protected string _m_name = null;
        /// <summary>
        /// The change is raised under the literal name "Name", so renaming the property means
        /// changing this string too.
        /// </summary>
        public virtual string Name
        {
            get { return _m_name; }
            set
            {
                _m_name = value;
                OnPropertyChanged("Name");
            }
        }

 

        /// <summary>
        /// 自身类型
        /// </summary>
        public object Tag { get; set; }

        private bool _isChecked;
        /// <summary>
        /// 选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        private bool _isEdited;
        /// <summary>
        /// 是否编辑
        /// </summary>
        public bool IsEdited
        {
            get { return _isEdited; }
            set
            {
                _isEdited = value;
                OnPropertyChanged(() => IsEdited);
            }
        }

        private bool _isInEditModel;
        /// <summary>
        /// 是否输入节点,名称编辑状态
        /// </summary>
        public bool IsInEditModel
        {
            get { return _isInEditModel; }
            set
            {
                // The old value is captured before assignment so that IsInEditModeChanged receives
                // both old and new values. Notification and callback fire on every set, even when
                // the value is unchanged.
                bool inMolde = _isInEditModel;
                _isInEditModel = value;
                OnPropertyChanged(() => IsInEditModel);
                if (IsInEditModeChanged != null)
                    IsInEditModeChanged(this, inMolde, value);

            }
        }

        private bool _isHide;
        public bool IsHide
        {
            get { return _isHide; }
            set
            {
                _isHide = value;
                OnPropertyChanged(() => IsHide);

            }
        }


        /// <summary>
        /// There is no setter, so this one instance lasts for the node's lifetime; style edits go
        /// into it and RefurbishStyle announces them.
        /// </summary>
        private ObservableDictionary<string, object> _styles = new ObservableDictionary<string, object>();
        public int Sort { get; set; }

        public Action<RelationshipNode, bool, bool> IsInEditModeChanged;

        public ObservableDictionary<string, object> Styles
        {
            get
            {
                return _styles;
            }
        }

        /// <summary>
        /// 刷新样式
        /// </summary>
        public void RefurbishStyle()
        {
            this.OnPropertyChanged(() => this.Styles);

        }


        /// <summary>
        /// Receives the search text and this node.
        /// </summary>
        public Func<string, RelationshipNode, bool> SearchExecute;

        /// <summary>
        /// 更据搜索文本,判断对象是否符合搜索条件
        /// </summary>
        public virtual bool Search(string searchText)
        {
            // Without a delegate no node matches. Unlike RelationshipLink.Search, exceptions
            // thrown by the delegate are not caught and reach the caller.
            if (this.SearchExecute != null)
            {
                return SearchExecute(searchText, this);
            }
            else
            {
                return false;
            }
        }

        public RelationshipNode()
        {
            // Each node gets a distinct Id at construction; the public Id setter can replace it
            // afterwards.
            this.Id = Guid.NewGuid().ToString();
        }



        /// <summary>
        /// 删除事件
        /// </summary>
        public event Action<RelationshipNode> DeleteCompalted;

        /// <summary>
        /// Internal, so only this assembly can raise DeleteCompalted; with no subscribers the call
        /// does nothing.
        /// </summary>
        internal void Delete()
        {
            if (this.DeleteCompalted != null)
            {
                DeleteCompalted(this);
            }

        }


        #region ContextMenu


        private bool _IsContextMenuEnabled;
        /// <summary>
        /// 菜单有效
        /// </summary>
        public bool IsContextMenuEnabled
        {
            get { return _IsContextMenuEnabled; }
            set
            {
                _IsContextMenuEnabled = value;
                OnPropertyChanged(() => IsContextMenuEnabled);
            }
        }

        /// <summary>
        /// Starts as an empty collection. Assigning a new collection notifies bindings, while edits
        /// to the current one are reported by the collection itself.
        /// </summary>
        private ObservableCollection<ContextMenuItem> _ContextMenu = new ObservableCollection<ContextMenuItem>();
        public ObservableCollection<ContextMenuItem> ContextMenu
        {
            get { return _ContextMenu; }
            set
            {
                _ContextMenu = value;
                OnPropertyChanged(() => ContextMenu);
            }
        }
        #endregion

        /// <summary>
        /// 注册事件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="action"></param>
        public void RegisterAction(string key, Action action)
        {
            // Registering a key again replaces its action instead of adding a duplicate.
            if (this.ActionList.ContainsKey(key))
            {
                this.ActionList[key] = action;
            }
            else
            {
                this.ActionList.Add(key, action);
            }
        }

        /// <summary>
        /// Although declared after the methods, this instance field initializer runs before any
        /// constructor body. Nothing reassigns it, so it is never null.
        /// </summary>
        private Dictionary<string, Action> ActionList = new Dictionary<string, Action>();

        /// <summary>
        /// 获取事件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Action GetAction(string key)
        {
            // Returns null for keys never registered or removed by UnRegisterAction.
            if (this.ActionList.ContainsKey(key))
            {
                return this.ActionList[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 解除事件
        /// </summary>
        public void UnRegisterAction()
        {
            // Drops every registered action at once; there is no removal by key.
            ActionList.Clear();
        }

        /// <summary>
        /// 是否布局根
        /// </summary>
        public bool IsLayoutRoot { get; set; }

        /// <summary>
        /// 是否允许接收Drop
        /// </summary>
        public bool AllowDrop { get; set; }
        /// <summary>
        /// 是否允许Drag
        /// </summary>
        public bool AllowDrag { get; set; }

        /// <summary>
        /// 移动命令
        /// </summary>
        public DelegateCommand DropCompletedCommand { get; set; }

    }
}
