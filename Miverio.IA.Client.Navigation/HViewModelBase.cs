/*
 * Base view model for navigable pages and frames. Navigate places a child model into Content; for
 * a stationary child it reuses one cached UserControl per model type and only rebinds its
 * DataContext. IsBusy tallies busy requests in a bag. While IsGlobalBusy is set and a parent
 * exists, busy values and BusyContent go up to MailWindowModel instead. Navigated raises
 * Navigating so handlers can veto a change, and BeginInvokeOnUIThread skips work once DisposeState
 * is set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Miverio.IA.Client.Navigation
{
    public class HViewModelBase : Telerik.Windows.Controls.ViewModelBase
    {
        #region private
        private bool _IsGlobalBusy = false;
        private string _name;
        private object _content;
        private System.Uri _url;
        private WindowModelBase _windowbase;
        
        NavigationService _NavigationService;
        /// <summary>
        /// Cache of controls for stationary children, keyed by lower-cased type name; only
        /// ClearStaticControls empties it.
        /// </summary>
        Dictionary<string, UserControl> staticControl = new Dictionary<string, UserControl>();
        public Action GotoPage;

        #endregion
        public HViewModelBase()
        {
            // Every instance starts with its own WindowModelBase.
            Windowbase = new WindowModelBase();
        }

        /// <summary>
        /// 父框架容器;页面框架中的框架ViewModel为父容器作为自己的主要Url导航菜单
        /// </summary>
        internal HViewModelBase MailWindowModel { get; set; }

        /// <summary>
        /// 全局忙碌状态
        /// </summary>
        public bool IsGlobalBusy
        {
            get
            {
                return _IsGlobalBusy;
            }
            set
            {
                // Clearing global busy also clears local busy, so a page does not stay busy after
                // the global overlay ends. The flag is set first, so IsBusy takes its local branch.
                _IsGlobalBusy = value;
                if (value == false)
                {
                    this.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// 是否静态框架下方的静态控件，若是，不作销毁处理,此处用于静态框架优化
        /// </summary>
        public bool IsStationary
        {
            // StationaryModelManager sets this to true when it hands out a cached model, and
            // InitTransientModel sets it back to false.
            get;
            internal set;
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.OnPropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// 构造参数
        /// </summary>
        public object Context
        {
            get;
            protected set;
        }

        /// <summary>
        /// Internal route to Context, whose setter is protected.
        /// </summary>
        internal void SetContext(object context)
        {
            this.Context = context;
        }

        /// <summary>
        /// 子内容
        /// </summary>
        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                this.OnPropertyChanged(() => this.Content);
            }
        }

        /// <summary>
        /// url
        /// </summary>
        public System.Uri Url
        {
            get { return _url; }
            set
            {
                _url = value;
                this.OnPropertyChanged(() => this.Url);
            }
        }

        /// <summary>
        /// 窗体基本管理
        /// </summary>
        public virtual WindowModelBase Windowbase
        {
            get { return _windowbase; }
            set
            {
                _windowbase = value;
                this.OnPropertyChanged(() => this.Windowbase);
            }
        }

        /// <summary>
        /// 父框架，如果自身是窗体，则父框架为空
        /// </summary>
        public HViewModelBase Parent { get; set; }

        /// <summary>
        /// 转入最新的导航资源
        /// </summary>
        public virtual void Navigate(HViewModelBase content, string frame_name)
        {
            #region 判断是否静态转跳，如果是静态转跳，判断是否拥有静态页面，有的话保持，没有的话根据Viewmodel生成静态页面，存储生成的静态页面并overwrite Content

            if (content.IsStationary)
            {
                // Keyed by the simple type name, so two view-model types with the same name in
                // different namespaces share one cached control.
                var key = content.GetType().Name.ToLower();

                UserControl c = null;
                // A cached control is reused with the new model as its DataContext, so the control
                // instance survives across navigations.
                if (this.staticControl.TryGetValue(key, out c))
                {
                    c.DataContext = content;
                    this.Content = c;
                    return;
                }

                var control = this.NavigationService.GetStaticViewModelType(key);
                // With no control type for this key, the model itself becomes Content and nothing
                // is cached, so the lookup repeats on the next navigation.
                if (control == null)
                {
                    this.Content = content;
                    return;
                }

                c = Activator.CreateInstance(control) as UserControl;
                c.DataContext = content;
                this.Content = c;
                this.staticControl.Add(key, c);
                return;
            }

            #endregion

            // Non-stationary models are set as Content directly, without a cached control.
            this.Content = content;
        }

        /// <summary>
        /// 初始化传入参数
        /// </summary>
        public virtual void InitParm(Dictionary<string, object> param = null)
        {
        }

        /// <summary>
        /// 初始化传入参数后加载内容
        /// </summary>
        public virtual void Initialized()
        { }

        /// <summary>
        /// 导航服务
        /// </summary>
        public NavigationService NavigationService
        {
            get
            {
                // Created once per instance on first use and bound to this model's Key; the
                // HViewModelBaseExtend method instead builds a new one on each call.
                if (_NavigationService == null)
                {
                    _NavigationService = new NavigationService(this.Key);
                }
                return _NavigationService;
            }
        }

        /// <summary>
        /// 初始化已经静态化的ViewModel
        /// </summary>
        public virtual void InitStationaryContent()
        {

        }

        /// <summary>
        /// 初始化非静态（每次新建）的ViewModel
        /// </summary>
        internal void InitTransientModel(HViewModelBase parentmodel)
        {
            this.IsStationary = false;
            this.MailWindowModel = parentmodel;
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get
            {
                // While global busy with a parent present, this model reports not busy and leaves
                // the busy display to the parent.
                if (this.IsGlobalBusy && MailWindowModel != null)
                    return false;
                return _isBusy;
            }
            set
            {
                lock (_lock)
                {
                    // Changes apply only when the value differs and global busy is off. Otherwise,
                    // under global busy with a parent, the request goes to the parent.
                    if (value != _isBusy && !IsGlobalBusy)
                    {
                        if (value == true)
                        {
                            // Each accepted true adds one tally entry.
                            this.m_BusyTally_True.Add(1);
                            _isBusy = value;
                            this.OnPropertyChanged(() => this.IsBusy);
                        }
                        else
                        {
                            int tallytrue = 0; ;
                            // A false removes one tally entry and clears the flag only when none
                            // remain. For example, with one entry left, TryTake empties the bag,
                            // TryPeek fails and _isBusy becomes false. The change is announced
                            // even when the flag stays true.
                            this.m_BusyTally_True.TryTake(out tallytrue);
                            if (!m_BusyTally_True.TryPeek(out tallytrue))
                            {
                                _isBusy = value;
                            }
                            this.OnPropertyChanged(() => this.IsBusy);
                        }
                    }
                    else
                    {
                        if (this.IsGlobalBusy && MailWindowModel != null)
                        {
                            // Forwarded to the parent, whose own setter applies the same rules.
                            this.MailWindowModel.IsBusy = value;
                        }
                    }
                }
            }
        }
        private string _busyContent;
        public string BusyContent
        {
            get { return _busyContent; }
            set
            {
                if (value != _busyContent)
                {
                    _busyContent = value;
                    this.OnPropertyChanged(() => this.BusyContent);
                }

                // During global busy the text is passed to the parent every time, even when it did
                // not change locally.
                if (this.IsGlobalBusy && MailWindowModel != null)
                {
                    this.MailWindowModel.BusyContent = value;
                }
            }
        }

        /// <summary>
        /// 私钥
        /// </summary>
        public string Key = Guid.NewGuid().ToString();
        /// <summary>
        /// 导航转入要素变化事件处理
        /// </summary>
        public event Action<NavigatedEventArgs> Navigating;

        /// <summary>
        /// Returns false only if a handler sets Cancel without throwing. With no handlers, or when
        /// a handler throws, navigation is allowed and the exception is dropped.
        /// </summary>
        public bool Navigated(HViewModelBase oldModel)
        {
            if (this.Navigating != null)
            {
                var e = new NavigatedEventArgs { OldValue = oldModel };
                try
                {
                    this.Navigating(e);
                    if (e.Cancel)
                    {
                        return false;
                    }
                }
                catch
                {
                }
            }
            return true;
        }

        /// <summary>
        /// 虚拟释放状态，正式释放时需改为true
        /// </summary>
        public bool DisposeState
        {
            get;
            internal set;
        }

        object _lock = new object();

        /// <summary>
        /// Holds one entry per outstanding busy request; only the count matters, and every value is
        /// 1.
        /// </summary>
        ConcurrentBag<int> m_BusyTally_True = new ConcurrentBag<int>();

        /// <summary>
        /// 在UI线程上执行委托，已释放时不执行
        /// </summary>
        public void BeginInvokeOnUIThread(Action action)
        {
            // DisposeState is checked when the delegate runs, not when it is queued, so a model
            // disposed in between skips the action.
            InvokeOnUIThread(() =>
            {
                if (!DisposeState)
                {
                    action();
                }
            });
        }

        /// <summary>
        /// 释放资源不具备逆向
        /// </summary>
        public void Clear()
        {
            // Only Content is dropped; cached static controls remain until ClearStaticControls.
            this.Content = null;
        }

        /// <summary>
        /// 清除静态框架下包含的静态控件
        /// </summary>
        public void ClearStaticControls()
        {
            this.staticControl.Clear();
        }

        public class NavigatedEventArgs
        {
            /// <summary>
            /// Set by a Navigating handler to stop navigation; Navigated reads it after the
            /// handlers return.
            /// </summary>
            public bool Cancel;

            /// <summary>
            /// Gets the raw pre-navigation source for this event.
            /// </summary>
            public HViewModelBase OldValue { get; set; }
        }
    }
}
