/*
 * Link view model connecting two RelationshipNode instances for a Telerik diagram. Each link gets
 * a fresh GUID string as Id, exposes its end nodes' Ids, and raises property-change notifications
 * for its highlight, hide and edit-mode flags. Styles is a string-keyed observable dictionary that
 * RefurbishStyle announces again as a whole. Search and per-key actions come from outside as
 * delegates, so the link holds no search or event logic of its own.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.Diagram
{
    public class RelationshipLink : LinkViewModelBase<RelationshipNode>
    {
        private ObservableDictionary<string, object> _styles = new ObservableDictionary<string, object>();

        private bool _IsInEditMode;
        /// <summary>
        /// Called after every IsInEditMode assignment with the link, the old value and the new
        /// value, even when the two are equal.
        /// </summary>
        public Action<RelationshipLink, bool, bool> IsInEditModeChanged;
        private bool _isHighlight;
        private bool _isHide;
        /// <summary>
        /// Named callbacks stored by RegisterAction; each key maps to one action, the one
        /// registered last.
        /// </summary>
        private Dictionary<string, Action> ActionList = new Dictionary<string, Action>();


        public RelationshipLink(RelationshipNode source, RelationshipNode target) : base(source, target)
        {
        }

        public RelationshipLink()
        {
        }

        /// <summary>
        /// 连线标识
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 起点节点 Id
        /// </summary>
        public string SourceId
        {
            // Null while the link has no source node; TargetId behaves the same way for the
            // target.
            get { return Source?.Id; }
        }

        /// <summary>
        /// 终点节点 Id
        /// </summary>
        public string TargetId
        {
            get { return Target?.Id; }
        }

        /// <summary>
        /// 隐藏节点时随之临时隐藏
        /// </summary>
        public bool TempIsHide { get; set; }

        public string GetKey
        {
            get
            {
                // Adds the two Ids' hash codes, wrapping on overflow, so an A-to-B link and a
                // B-to-A link get the same key. If either end is null, the nullable sum is null.
                return string.Format("{0}", this.Target?.Id.GetHashCode() + this.Source?.Id.GetHashCode());
            }
        }

        public bool IsInEditMode
        {
            get
            {
                return this._IsInEditMode;
            }
            set
            {
                bool inMolde = this._IsInEditMode;
                this._IsInEditMode = value;
                this.OnPropertyChanged(() => this.IsInEditMode);
                if (this.IsInEditModeChanged != null)
                {
                    this.IsInEditModeChanged(this, inMolde, value);
                }
            }
        }



        /// <summary>
        /// 是否高亮
        /// </summary>

        public bool IsHighlight
        {
            get
            {
                return this._isHighlight;
            }
            set
            {
                this._isHighlight = value;
                this.OnPropertyChanged(() => this.IsHighlight);
            }
        }
        /// <summary>
        /// 是否隐藏
        /// </summary>
        public bool IsHide
        {
            get
            {
                return this._isHide;
            }
            set
            {
                this._isHide = value;
                this.OnPropertyChanged(() => this.IsHide);
            }
        }


        public ObservableDictionary<string, object> Styles
        {
            get
            {
                return this._styles;
            }
        }

        public string Tag { get; internal set; }

        /// <summary>
        /// 刷新样式
        /// </summary>
        public void RefurbishStyle()
        {
            // Raises a change for Styles although the dictionary instance stays the same, so
            // bindings read its entries again after edits.
            this.OnPropertyChanged(() => this.Styles);
        }

        public Func<string, bool> SearchAction;

        /// <summary>
        /// 更据搜索文本,判断对象是否符合搜索条件
        /// </summary>
        public virtual bool Search(string searchText)
        {
            // A missing delegate gives false, and so does any exception thrown by the delegate,
            // which then counts as no match.
            try
            {
                if (this.SearchAction != null)
                {
                    return SearchAction(searchText);
                }
            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// 注册事件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="action"></param>
        public void RegisterAction(string key, Action action)
        {
            // Registering a key again replaces its action; Dictionary.Add alone would throw on a
            // duplicate key.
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
        /// 获取事件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Action GetAction(string key)
        {
            // Returns null for unknown keys, so callers must check before invoking.
            if (this.ActionList.ContainsKey(key))
            {
                return this.ActionList[key];
            }
            else
            {
                return null;
            }
        }

    }
}
