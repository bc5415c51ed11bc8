/*
 * Holds the application's navigation state in static collections: registered page, static and
 * external-program types, the open view-models, and a tree of Node records linking each open page
 * or window to its parent. An instance wraps a current model (_Model) and is configured through
 * the chainable Set methods. Navigate and OpenWindow both resolve a Uri through ModelManager,
 * attach the new model to _Model, and record it with AddPageNode or AddWindowNode. Replacing or
 * closing a node disposes its subtree through DisposeAllChild. External programs run as processes
 * keyed by their launch Uri, and are dropped when they exit or are closed.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using System.Runtime.InteropServices;
using Miverio.IA.LogService.LogLocal;
namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 界面导航类
    /// </summary>
    public class NavigationService
    {
        /// <summary>
        /// 关闭外部程序回调处理
        /// </summary>
        public static event Action<string, string> CloseOutAppEventHandle;

        /// <summary>
        /// 外部程序导航配置
        /// </summary>
        public static TortavioNavigaterSource NavigaterSource = new TortavioNavigaterSource();

        /// <summary>
        /// 导航目录树
        /// </summary>
        static MLTree<Miverio.IA.Client.Common.ButtonModel> _NavigateTree = new MLTree<Miverio.IA.Client.Common.ButtonModel>();

        /// <summary>
        /// 注册界面Type
        /// </summary>
        static Dictionary<string, Type> _BaseModelTypes = new Dictionary<string, Type>();

        /// <summary>
        /// 注册外部程序Type
        /// </summary>
        static Dictionary<string, Type> _OutAppModelTypes = new Dictionary<string, Type>();

        /// <summary>
        /// 已经打开的界面集合
        /// </summary>
        static List<HViewModelBase> _BaseModels = new List<HViewModelBase>();

        /// <summary>
        /// Node结构类
        /// </summary>
        private class Node
        {
            /// <summary>
            /// A fresh Guid string per node; DisposeAllChild finds this node's entry in _BaseNodes
            /// by it.
            /// </summary>
            public string Key = Guid.NewGuid().ToString();
            public HViewModelBase Model { get; set; } 
            public Node Parent { get; set; }
            public List<Node> Children { get; set; }
            /// <summary>
            /// The frame name a page was navigated into. Window nodes and SetModel roots keep other
            /// values (empty, or the model's Name).
            /// </summary>
            public string Name = string.Empty;

            public NodeTypes Type { get; set; }
        }

        /// <summary>
        /// 页面 marks nodes from SetModel and AddPageNode, 窗口 those from OpenWindow. Non-forced
        /// disposal leaves 窗口 nodes alone.
        /// </summary>
        private enum NodeTypes { 页面,窗口}

        /// <summary>
        /// 已经打开的界面树型结构
        /// </summary>
        static List<Node> _BaseNodes = new List<Node>();
        /// <summary>
        /// 已经打开外部程序集合
        /// </summary>
        static Dictionary<Uri, Process> _OutAppList = new Dictionary<Uri, Process>();

        /// <summary>
        /// Per launch Uri: Item1 is the model's PipeName, Item2 the token put on the command line,
        /// and Item3 the model. Entries are added and removed together with _OutAppList.
        /// </summary>
        static Dictionary<Uri, Tuple<string,string,OutAppModelBase>> _OutAppInfoList = new Dictionary<Uri, Tuple<string, string, OutAppModelBase>>();

        /// <summary>
        /// 此视图Model
        /// </summary>
        private HViewModelBase _Model;

        /// <summary>
        /// 导航源
        /// </summary>
        private TortavioNavigaterSource _NavigaterSource;

        /// <summary>
        /// 错误回调处理
        /// </summary>
        private Action ErrorCallBackAction { get; set; }

        /// <summary>
        /// 注册 ViewModel
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public static void RegisterModel(string name, Type type)
        {
            // Page registration locks on _m, while out-app and static registration share _o.
            lock (_m)
            {
                // The stored key is lower-case so lookups that call ToLower() match; registering a
                // name again replaces the earlier type.
                name = string.Format("{0}", name.ToLower());
                if (!_BaseModelTypes.ContainsKey(name)) _BaseModelTypes.Add(name, type);
                else _BaseModelTypes[name] = type;
            }
        }
        /// <summary>
        /// 注册 外部程序
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public static void RegisterOutAppModel(string name, Type type)
        {
            lock (_o)
            {
                name = string.Format("tortavio://{0}", name.ToLower());
                if (!_OutAppModelTypes.ContainsKey(name)) _OutAppModelTypes.Add(name, type);
                else _OutAppModelTypes[name] = type;
            }
        }

        private static object _m = new object();

        private static object _o = new object();

        /// <summary>
        /// 静态界面承载集合
        /// </summary>
        static Dictionary<string, Type> staticModelTypes = new Dictionary<string, Type>();

        /// <summary>
        /// 注册静态界面
        /// </summary>
        /// <param name="name"></param>
        /// <param name="viewType"></param>
        public static void RegisterStaticModel(string name, Type viewType)
        {
            lock (_o)
            {
                // RegisterPage passes the attribute's ViewType here, so this map holds view types
                // keyed by lower-cased name.
                name = string.Format("{0}", name.ToLower());
                if (!staticModelTypes.ContainsKey(name)) staticModelTypes.Add(name, viewType);
                else staticModelTypes[name] = viewType;
            }
        }

        /// <summary>
        /// 获取静态界面宿主
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Uri GetModelHost(string name)
        {

            string realuri = string.Format("tortavio://{0}", name.ToLower());
            Type viewType;
            if (staticModelTypes.TryGetValue(name.ToLower(), out viewType))
            {
                realuri = string.Format("tortavio://{0}/{1}", RegisterViewModelUrlAttribute.StaticScheme, name.ToLower());
            }
            return new Uri(realuri);
        }
        /// <summary>
        /// 获取静态界面以及界面类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Type GetStaticViewModelType(string name)
        {
            Type viewModelType;
            // Returns whatever type RegisterStaticModel stored under the lower-cased name, or null
            // if there is none.
            if (staticModelTypes.TryGetValue(name.ToLower(), out viewModelType))
            {
                return viewModelType;
            }
            return null;
        }

        /// <summary>
        /// 获取外部程序列表
        /// </summary>
        /// <returns></returns>
        public static List<Process> GetAllOutApp()
        {
            // Returns a snapshot list; later starts and exits do not change it.
            return _OutAppList.Values.ToList();
        }

        /// <summary>
        /// 关闭外部程序
        /// </summary>
        /// <param name="apps"></param>
        public static void CloseOutApp(params Process[] apps)
        {

            // Loops over a copy of the keys because entries are removed inside the loop.
            foreach (Uri k in _OutAppList.Keys.ToList())
            {
                if (apps.Contains(_OutAppList[k]))
                {
                    // An exception from the event handler or from Kill (for example, a process
                    // that has already exited) is swallowed. Both dictionary entries are removed
                    // regardless.
                    try
                    {
                        if (CloseOutAppEventHandle != null)
                        {
                            var t = _OutAppInfoList[k];

                            CloseOutAppEventHandle(t.Item1, t.Item2);
                        }
                        _OutAppList[k].Kill();
                        
                    }
                    catch { }
                    _OutAppList.Remove(k);
                    _OutAppInfoList.Remove(k);
                }

            }

        }
        /// <summary>
        /// 获取model所对应的窗口
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Window ParentOfWindow(HViewModelBase model)
        {
            // Walks up Parent links to the first model whose Windowbase has a live Current window,
            // and returns null past the root.
            if (model == null) return null;
            if (model.Windowbase != null && model.Windowbase.Current != null) return model.Windowbase.Current;
            else
            {
                var p = model.Parent;
                if (p == null) return null;
                if (p.Windowbase != null && p.Windowbase.Current != null) return p.Windowbase.Current;
                else
                {
                    return ParentOfWindow(p);
                }
            }
        }

        /// <summary>
        /// 在主窗口打开Windows窗口，不同于普通Window.Open方法。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="OpenCallback"></param>
        public static void OpenRootWindow<T>(Uri uri, Action<HViewModelBase> OpenCallback = null) where T : Window
        {
            // Uses the private constructor, so _Model and ConfirmCommand are null. The model gets
            // no parent or context, and is added as a root window node. With isModal false and no
            // owner lookup, the window is shown modeless with a null Tag.
            new NavigationService().OpenWindow<T>(uri, OpenCallback, null, false, false);
        }

        /// <summary>
        /// 导航服务类
        /// </summary>
        /// <param name="modelkey"></param>
        public NavigationService(string modelkey)
        {
            // Finds an open model by its Key. If none matches, _Model stays null, and Navigate
            // then creates the model but neither records nor shows it, though it still returns
            // true.
            var model = _BaseModels.FirstOrDefault(T => T.Key == modelkey);
            if (model != null) _Model = model;
        }

        /// <summary>
        /// 设置导航源
        /// </summary>
        /// <param name="navigateSource"></param>
        /// <returns></returns>
        public NavigationService SetNavigater(TortavioNavigaterSource navigateSource)
        {
            _NavigaterSource = navigateSource;
            return this;
        }

        /// <summary>
        /// 强制释放静态界面的model
        /// </summary>
        /// <param name="m"></param>
        public void DisposeStationaryModel(HViewModelBase m)
        {
            // Evicts the model from the stationary cache and disposes it, but leaves its entries
            // in _BaseModels and _BaseNodes.
            StationaryModelManager.Clear(m);
        }

        public void DisposeStationaryModel(Type vm)
        {
            // Clears only the first open model of exactly this runtime type; derived types do not
            // match.
            var model = _BaseModels.Find(t => t.GetType() == vm);
            if (model != null)
            {
                StationaryModelManager.Clear(model);
            }
        }

        /// <summary>
        /// 窗体执行并关闭命令
        /// </summary>
        private DelegateCommand ConfirmCommand { get; set; }
        /// <summary>
        /// 设置窗体执行并关闭命令
        /// </summary>
        /// <param name="execute"></param>
        /// <returns></returns>
        public NavigationService SetConfirmCommand(Action<object> execute)
        {
            // Read only by OpenWindow, and only when the model already has a Windowbase with no
            // ConfirmCommand of its own.
            ConfirmCommand = new DelegateCommand(execute);
            return this;
        }

        /// <summary>
        /// 设置错误回调处理
        /// </summary>
        /// <param name="errorcallback"></param>
        /// <returns></returns>
        public NavigationService SetErrorCallBack(Action errorcallback)
        {
            ErrorCallBackAction = errorcallback;
            return this;
        }


        private NavigationService() { }

        public void SetModel(HViewModelBase model)
        {
            // Records a root page: the node has no parent, and later Navigate calls from this
            // instance find it as the parent node.
            var modelnode = new Node { Model = model, Name = model.Name, Type= NodeTypes.页面 };
            this._Model = model;
            _BaseModels.Add(model);
            _BaseNodes.Add(modelnode);
        }

        /// <summary>
        /// 界面导航
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="Callback"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Navigate(Uri uri, Action<HViewModelBase> Callback = null, object data = null)
        {
            // The empty string acts as a frame name like any other, so unnamed navigations from
            // one parent replace each other.
            return Navigate(uri, string.Empty, Callback, data);
        }
        /// <summary>
        /// 界面导航
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="frame_name"></param>
        /// <param name="Callback"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Navigate(Uri uri, string frame_name, Action<HViewModelBase> Callback = null, object data = null)
        {
            try
            {
                // When exit checking is on, the page last placed in frame_name under _Model, and
                // its whole subtree, must agree through Navigated. Otherwise nothing happens and
                // false is returned.
                if (IsExitCheck && !Exiting(_Model, frame_name)) return false;

                Uri realuri;
                HViewModelBase parentModel = null;
                // The model bound to the hosting window becomes the parentmodel given to the
                // manager, for stationary or transient initialisation. It may be an ancestor
                // rather than _Model.
                var p = ParentOfWindow(_Model);
                if (p != null)
                {
                    parentModel = p.DataContext as HViewModelBase;
                }

                Action initializedAction;
                // Resolution errors end in the catch below, which logs, runs the error callback
                // and returns false.
                var model = ModelManager.CreateModelManager(_BaseModelTypes, uri).RealUri(uri, data, out realuri, out initializedAction, parentModel);
                if (model == null) return false;
                model.Parent = _Model;
                model.SetContext(_Model?.Context);
                model.Url = uri;
                // Clearing Current makes ParentOfWindow pass over this model's own Windowbase
                // while it is shown as a page, and resolve to an ancestor's window.
                if (model.Windowbase != null) model.Windowbase.Current = null;

                // The callback runs before the model is placed in the tree or shown, so it can
                // preset properties.
                if (Callback != null)
                {
                    Callback(model);
                }
                // AddPageNode returns true on every path, so in practice the condition is a
                // non-null _Model.
                if (_Model != null && AddPageNode(_Model, model, frame_name))
                {
                    // Runs after AddPageNode, so the page that previously held this frame has
                    // already been detached and disposed.
                    _Model.Navigate(model, frame_name);
                    if (_NavigaterSource != null)
                    {
                        _NavigaterSource.AddNavigater(model, uri, data);
                    }
                    if (model.GotoPage != null)
                    {
                        model.GotoPage();
                    }
                }
                // Runs even when the model was not recorded or shown.
                if (initializedAction != null)
                {
                    initializedAction();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
                if (ErrorCallBackAction != null)
                {
                    ErrorCallBackAction();
                }
                return false;
            }
        }

        /// <summary>
        /// 界面是否关闭
        /// </summary>
        internal bool IsExitCheck = false;

        /// <summary>
        /// 设置界面是否关闭
        /// </summary>
        /// <param name="isExitCheck"></param>
        /// <returns></returns>
        public NavigationService SetIsExitCheck(bool isExitCheck)
        {
            IsExitCheck = isExitCheck;
            return this;
        }

        /// <summary>
        /// 界面是否退出
        /// </summary>
        /// <param name="model"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        internal bool Exiting(HViewModelBase model, string childName)
        {
            // Only the most recent child with this frame name is checked. A missing node, no
            // children, or no match all let navigation proceed.
            Node modelNode = _BaseNodes.FirstOrDefault(T => T.Model == model);
            if (modelNode != null)
            {
                if (modelNode.Children != null)
                {
                    Node childNode = modelNode.Children.LastOrDefault(T => T.Name == childName);
                    if (childNode != null)
                    {
                        return CheckExit(childNode);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 界面是否退出
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool CheckExit(Node node)
        {
            if (node == null) return true;
            // Asks the model's Navigated with itself as the argument, depth-first. The first false
            // anywhere in the subtree vetoes, and the remaining nodes are not asked.
            if (!node.Model.Navigated(node.Model))
            {
                 return false;
            }
            if (node.Children != null && node.Children.Count > 0)
            {
                foreach (Node child in node.Children)
                {
                    if (!CheckExit(child))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 增加树形节点关系
        /// </summary>
        /// <param name="model"></param>
        /// <param name="childModel"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        private bool AddPageNode(HViewModelBase model, HViewModelBase childModel, string childName)
        {
            // Example: parent P has child A in frame "main", and B is navigated to "main". A is
            // removed from P.Children and disposed non-forced, then B is appended. Navigating the
            // same model again (same Key) returns early without adding a duplicate entry.
            lock (LockObj)
            {
                childModel.Parent = model;
                var childNode = new Node { Model = childModel, Name = childName, Type = NodeTypes.页面 };
                Node modelNode = _BaseNodes.FirstOrDefault(T => T.Model == model);
                // When the parent has no node, the child still enters both global lists as a root
                // with a null Parent.
                childNode.Parent = modelNode;
                if (modelNode != null)
                {
                    if (modelNode.Children != null)
                    {
                        Node lastChild = modelNode.Children.LastOrDefault(T => T.Name == childName);
                        if (lastChild != null && lastChild.Model.Key == childModel.Key) return true;
                        if (lastChild != null)
                        {
                            modelNode.Children.Remove(lastChild);
                            DisposeAllChild(lastChild, false);
                            lastChild.Parent = null;
                        }
                        modelNode.Children.Add(childNode);
                    }
                    else
                    {
                        modelNode.Children = new List<Node> { childNode };
                    }
                }
                _BaseNodes.Add(childNode);
                _BaseModels.Add(childModel);
                return true;
            }
        }

        /// <summary>
        /// Guards the tree inserts in AddPageNode and AddWindowNode.
        /// </summary>
        private static object LockObj = new object();

        /// <summary>
        /// 增加树形节点关系
        /// </summary>
        /// <param name="model"></param>
        /// <param name="childModel"></param>
        private void AddWindowNode(HViewModelBase model, HViewModelBase childModel)
        {
            // Window nodes are appended without replacing siblings, so one parent can have several
            // windows open at once.
            lock (LockObj)
            {
                childModel.Parent = model;
                var childNode = new Node { Model = childModel, Type = NodeTypes.窗口 };
                Node modelNode = _BaseNodes.FirstOrDefault(T => T.Model == model);
                childNode.Parent = modelNode;
                if (modelNode != null)
                {
                    if (modelNode.Children != null)
                    {
                        modelNode.Children.Add(childNode);
                    }
                    else
                    {
                        modelNode.Children = new List<Node> { childNode };
                    }
                }
                _BaseNodes.Add(childNode);
                _BaseModels.Add(childModel);
            }
        }

        /// <summary>
        /// 销毁子界面集合（递归）
        /// </summary>
        /// <param name="node"></param>
        /// <param name="isForce"></param>
        private void DisposeAllChild(Node node, bool isForce = false)
        {
            // Non-forced disposal (page replacement) leaves window nodes in place. It only
            // detaches stationary models, resetting their content with InitStationaryContent
            // instead of disposing them and not descending into their children. Forced disposal
            // skips both checks.
            if (!isForce)
            {
                if (node.Type == NodeTypes.窗口)
                {
                    return;
                }
                if (node == null || node.Model.IsStationary) 
                {
                    Node thisNode0 = _BaseNodes.FirstOrDefault(T => T.Key == node.Key);
                    if (thisNode0 != null) _BaseNodes.Remove(thisNode0);

                    HViewModelBase model0 = _BaseModels.FirstOrDefault(T => T.Key == node.Model.Key);
                    if (model0 != null)
                    {
                        _BaseModels.Remove(model0);
                        model0.InitStationaryContent();
                    }
                    return;
                }
            }
            // Children are always disposed non-forced, even inside a forced call. Windows opened
            // below a closing window's pages therefore stay open, though the Clear drops their
            // links.
            if (node.Children != null && node.Children.Count > 0)
            {
                foreach (Node child in node.Children)
                {
                    DisposeAllChild(child);
                }
                node.Children.Clear();
            }
            Node thisNode = _BaseNodes.FirstOrDefault(T => T.Key == node.Key);
            if (thisNode != null) _BaseNodes.Remove(thisNode);

            HViewModelBase model = _BaseModels.FirstOrDefault(T => T.Key == node.Model.Key);
            if (model != null) _BaseModels.Remove(model);
            // Dispose, Clear and DisposeState are applied to the node's model even when it was no
            // longer in _BaseModels.
            node.Model.Dispose();
            node.Model.Clear();
            node.Model.DisposeState = true;
        }

        /// <summary>
        /// 销毁当前界面
        /// </summary>
        internal void Dispose()
        {
            // Tears down the node of this instance's _Model. Children are disposed non-forced,
            // then every node and list entry sharing the model's Key is removed, then the model is
            // disposed. The node is not removed from its parent's Children.
            Node nodeP = _BaseNodes.FirstOrDefault(N => N.Model == _Model);
            if (nodeP != null)
            {
                if (nodeP.Children != null && nodeP.Children.Count > 0)
                {
                    foreach (Node child in nodeP.Children)
                    {
                        DisposeAllChild(child);
                    }
                    nodeP.Children.Clear();
                }
                // Removes every node whose model has the same Key, not only nodeP.
                _BaseNodes.Where(T => T.Model.Key == nodeP.Model.Key).ToList().ForEach(T =>
                {
                    _BaseNodes.Remove(T);
                });

                _BaseModels.Where(T => T.Key == nodeP.Model.Key).ToList().ForEach(T =>
                {
                    _BaseModels.Remove(T);
                });

                nodeP.Model.Dispose();
                nodeP.Model.DisposeState = true;
            }
        }

        /// <summary>
        /// Windows窗口打开
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="OpenCallback"></param>
        /// <param name="data"></param>
        /// <param name="isResize">是否可改变大小</param>
        /// <param name="isModal">模态窗口</param>
        public void OpenWindow<T>(Uri uri, Action<HViewModelBase> OpenCallback = null, object data = null,bool isResize=false,bool isModal=true) where T : Window
        {
            try
            {

                Action initializedAction = null;
                Uri realuri;
                // No parentmodel is passed, unlike in Navigate, so stationary or transient
                // initialisation receives null.
                var model = ModelManager.CreateModelManager(_BaseModelTypes, uri).RealUri(uri, data, out realuri, out initializedAction);
                model.Parent = _Model;
                model.SetContext(_Model?.Context);
                model.Url = uri;

                // T needs a public parameterless constructor. The model becomes the window's
                // DataContext, which Navigate later reads back through ParentOfWindow.
                Window view = Activator.CreateInstance(typeof(T)) as Window;
                view.DataContext = model;
                if (model.Windowbase == null)
                {
                    model.Windowbase = new WindowModelBase { Header = model.Name };
                }
                else
                {
                    model.Windowbase.Header = model.Name;
                    // This service's ConfirmCommand only fills a Windowbase the model already had;
                    // a Windowbase created just above gets none.
                    if (model.Windowbase.ConfirmCommand == null)
                    {
                        model.Windowbase.ConfirmCommand = ConfirmCommand;
                    }
                }

                model.Windowbase.IsResize=isResize;
                model.Windowbase.Current = view;
                if (isResize)
                {
                    // Resizable windows open maximised, with content-based sizing turned off.
                    model.Windowbase.Current.SizeToContent = SizeToContent.Manual;
                    model.Windowbase.Current.WindowState = WindowState.Maximized;
                }


                // On close, the window's whole subtree is force-disposed, a stationary model leaves
                // its cache, and the node is unlinked from its parent.
                view.Closed += delegate(object e, EventArgs i) {
                    Node thisNode = _BaseNodes.FirstOrDefault(T => T.Model == model);
                    if (thisNode != null)
                    {
                        // Forced, so the window's own node and model are disposed even though it
                        // is a 窗口 node.
                        DisposeAllChild(thisNode, true);
                        if (model.IsStationary) DisposeStationaryModel(model);
                        if (thisNode.Parent != null && thisNode.Parent.Children != null)
                        {
                            thisNode.Parent.Children.Remove(thisNode);
                        }
                    }
                };
                // initializedAction is deferred until the view has loaded, whereas Navigate runs
                // it at once.
                view.Loaded += (object e,RoutedEventArgs i) =>
                {
                    if (initializedAction != null) initializedAction();
                };
                if (OpenCallback != null)
                {
                    OpenCallback(model);
                }
                // If the opener is already disposed, the window is neither recorded nor shown, and
                // its handlers stay attached to an unshown view.
                if (_Model != null && _Model.DisposeState) return;
                AddWindowNode(_Model, model);
                Window parentwindow = ParentOfWindow(_Model);
                // Only an opener with no hosting window falls back to MainWindow; with no opener
                // the parent stays null.
                if(_Model!=null && parentwindow == null)
                {
                    parentwindow = Application.Current.MainWindow;
                }
                if (isModal)
                {
                    view.Owner = parentwindow;
                    model.Windowbase.IsShowDialog = isModal;
                    // ShowDialog blocks until the window closes, so the Closed handler has run by
                    // the time OpenWindow returns.
                    view.ShowDialog();
                }
                else
                {
                    view.Topmost = false;
                    // Modeless windows get no Owner; the intended parent is kept only in Tag.
                    view.Tag = parentwindow;
                    view.Show();
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
                if (ErrorCallBackAction != null)
                {
                    ErrorCallBackAction();
                }
            }

        }

        /// <summary>
        /// 过时方法
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="OpenCallback"></param>
        /// <param name="data"></param>
        [Obsolete("过时方法")]
        public void OpenWindow(Uri uri, Action<HViewModelBase> OpenCallback = null, object data = null)
        {
            MessageBox.Show("过时方法.");
        }

        /// <summary>
        /// 判断外部程序是否已经打开
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static bool IsOpened(Uri uri)
        {
            // Compares only the part before '?', lower-cased on both sides, so the same program
            // with a different query counts as opened.
            var relativepath = uri.OriginalString.Split('?')[0].ToLower();
            var pathparames = Uri.UnescapeDataString(uri.Query).Split('?', '&').Skip(1).ToDictionary(T => T.Substring(0, T.IndexOf('=')).ToLower(), T => (object)T.Substring(T.IndexOf('=') + 1).ToLower());

            if (_OutAppList.Keys.FirstOrDefault(T => T.OriginalString.Split('?')[0].ToLower() == relativepath) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 开启外部程序
        /// </summary>
        /// <param name="uri">外部程序uri</param>
        /// <param name="isCheckReset">是否检查已经打开，打开的话询问是否重新打开</param>
        /// <param name="BeginInitCallback">外部程序启动</param>
        /// <param name="data">外部程序传入数据</param>
        public static void ShowOutApp(Uri uri, bool isCheckReset = true, Action<OutAppModelBase> BeginInitCallback = null, object data = null)
        {
            try
            {
                Process process = null;

                var relativepath = uri.OriginalString.Split('?')[0].ToLower();
                var pathparames = Uri.UnescapeDataString(uri.Query).Split('?', '&').Skip(1).ToDictionary(T => T.Substring(0, T.IndexOf('=')).ToLower(), T => (object)T.Substring(T.IndexOf('=') + 1).ToLower());

                // Searches by program path, ignoring the query, as IsOpened does.
                var uriOpened = _OutAppList.Keys.FirstOrDefault(T => T.OriginalString.Split('?')[0].ToLower() == relativepath);
                if (uriOpened != null)
                {
                    var preprocess = _OutAppList[uriOpened];
                    // If the user agrees to reopen, the running instance is closed and execution
                    // falls through to start a new one. Declining, or isCheckReset false, brings
                    // the existing window forward and passes the new query and data to its model.
                    if (isCheckReset && NavigationConfig.NavigationBehavior.Confirm("提示","工具已打开，是否重新打开？"))
                    {
                        CloseOutApp(preprocess);
                    }
                    else
                    {
                        _OutAppList.TryGetValue(uriOpened, out preprocess);
                        if (preprocess != null && !preprocess.HasExited)
                        {
                            WindowHelper.ShowWindow(preprocess.MainWindowHandle, 5);
                            WindowHelper.SetForegroundWindow(preprocess.MainWindowHandle);
                            
                        }
                         
                        if (_OutAppInfoList.ContainsKey(uriOpened))
                        {
                            _OutAppInfoList[uriOpened].Item3.InitOutAppInfo(pathparames, data);
                        }

                        return;
                    }
                }

                var newOutAppModelOpened = _OutAppList.Keys.FirstOrDefault(T => T.OriginalString == uri.OriginalString);
                if (newOutAppModelOpened != null)
                {
                    process = _OutAppList[newOutAppModelOpened];
                    process.Start();
                    return;
                }


                if (_OutAppModelTypes.ContainsKey(relativepath))
                {
                    var model = Activator.CreateInstance(_OutAppModelTypes[relativepath]) as OutAppModelBase;

                    if (BeginInitCallback != null)
                    {
                        // The callback sees the model before InitOutAppInfo and GetFullFileName,
                        // so it can set Path and UriKind.
                        BeginInitCallback(model);
                    }
                    model.InitOutAppInfo(pathparames, data);
                    // The token is not yet in the dictionary when InitOutAppInfo runs, but it does
                    // reach the command line and _OutAppInfoList.
                    string token = NavigationConfig.NavigationBehavior.CreateToken(null);
                    pathparames.Add("token",token);

                    // Each parameter becomes key:value, separated by spaces, with keys and values
                    // lower-cased by the parsing above. For example, ?User=Ann&Mode=Edit yields
                    // "user:ann mode:edit" plus the token pair. A value containing a space splits
                    // into separate arguments.
                    process = Process.Start(new ProcessStartInfo(model.GetFullFileName())
                    {
                        Arguments = string.Join(" ", pathparames.Select(T => string.Format("{0}:{1}", T.Key, T.Value)).ToList())
                    });

                    // Exited only fires with EnableRaisingEvents set; the -= before += keeps a
                    // single handler attached.
                    process.EnableRaisingEvents = true;
                    process.Exited -= new EventHandler(process_Exited);
                    process.Exited += new EventHandler(process_Exited);

                    if (process != null)
                    {
                        // Keyed by the full Uri, query included; later calls still find it through
                        // the path-only search.
                        _OutAppList.Add(uri,process);
                        _OutAppInfoList.Add(uri, new Tuple<string, string, OutAppModelBase>(model.PipeName, token, model));
                    }
                    
                }
                else {
                    ViewModelBase.InvokeOnUIThread(()=> {
                        NavigationConfig.NavigationBehavior.Alert("未注册外部程序。");
                    });

                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
                ViewModelBase.InvokeOnUIThread(() => {
                    NavigationConfig.NavigationBehavior.Alert("无法打开外部程序。");
                });

            }
        }



        /// <summary>
        /// 外部程序关闭回调处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void process_Exited(object sender, EventArgs e)
        {
            // Process.Exited is raised on a thread-pool thread, so the list changes are done on
            // the UI thread. The loop returns right after removing, so enumeration never continues
            // over the changed dictionary. A program closed through CloseOutApp was already
            // removed and matches nothing here.
            ViewModelBase.InvokeOnUIThread(() => {
            foreach (Uri key in _OutAppList.Keys)
            {
                if (_OutAppList[key].Equals(sender))
                {
                    _OutAppList.Remove(key);
                    _OutAppInfoList[key].Item3.Dispose();
                    _OutAppInfoList.Remove(key);
                    return;
                }
            }
            });
        }
    }
}
