using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ThinkingMap.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using EvroNix.DataSynchronization;
using EvroNix.Web.Contract;
using EvroNix.Windows;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Side panel for one master diagram: the master version, other published releases with an
    /// unread count, and drafts. Event-bus subscriptions start on the first assignment of
    /// MasterChartId.
    /// </summary>
    [RegisterViewModelUrl(typeof(SnergyPanelView))]
    public class SnergyPanelViewModel : HViewModelBase
    {
        /// <summary>
        /// Never reset. Once ClosePanle unsubscribes, setting MasterChartId again does not
        /// subscribe again.
        /// </summary>
        bool hasRegisterEvent;
        string masterChartId;
        public string MasterChartId 
        { 
            get => masterChartId;
            set 
            { 
                masterChartId = value;
                if (!hasRegisterEvent)
                {
                    this.RegisterEventBus();
                }
            }
        }
        /// <summary>
        /// 协同版本历史
        /// </summary>
        public ObservableCollection<SnergyModel> SnergySource
        {
            get => snergySource;
            set
            {
                snergySource = value;
                OnPropertyChanged(nameof(SnergySource));
            }
        }
        ObservableCollection<SnergyModel> snergySource = new ObservableCollection<SnergyModel>();
        /// <summary>
        /// 协同版本草稿
        /// </summary>
        public ObservableCollection<SnergyModel> DraftSource
        {
            get => draftSource;
            set
            {
                draftSource = value;
                OnPropertyChanged(nameof(DraftSource));
            }
        }
        ObservableCollection<SnergyModel> draftSource = new ObservableCollection<SnergyModel>();
        /// <summary>
        /// 当前协同版本
        /// </summary>
        public SnergyModel CurrentVersion
        {
            get => currentVersion;
            set
            {
                currentVersion = value;
                OnPropertyChanged(nameof(CurrentVersion));
            }
        }
        SnergyModel currentVersion;
        public bool HasSnergy
        {
            get => hasSnergy;
            set
            {
                hasSnergy = value;
                OnPropertyChanged(nameof(HasSnergy));
            }
        }
        bool hasSnergy;

        private int unRead;
        /// <summary>
        /// 版本未读数
        /// </summary>
        public int UnRead
        {
            get => unRead;
            set 
            {
                unRead = value;
                OnPropertyChanged(nameof(UnRead));
            }
        }
        public bool IsLogRadioBtnChecked
        {
            get => _IsLogRadioBtnChecked;
            set
            {
                _IsLogRadioBtnChecked = value;
                OnPropertyChanged(nameof(IsLogRadioBtnChecked));
            }
        }

        bool _IsLogRadioBtnChecked = true;
        public ICommand OpenCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand ReleaseCommand { get; set; }
        public ICommand OpenUnReadCommand { get; set; }
        public ICommand ReLoadCommand { get; set; }
        
        public SnergyPanelViewModel() : base()
        {
            OpenCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(OpenCommandExecute));
            DeleteCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(DeleteCommandExecute));
            ReleaseCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(ReleaseCommandExecute));
            OpenUnReadCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(OpenUnReadCommandExecute));
            ReLoadCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(ReLoadCommandExecute));
        }
        private void RegisterEventBus()
        {
            hasRegisterEvent = true;
            MessageEventBus.Instance.Subscribe(MessageTokens.ReleaseComplete, ReleaseCompleteRefresh);
            MessageEventBus.Instance.Subscribe(MessageTokens.PublishComplete, LogRadioBtnChecked);
            MessageEventBus.Instance.Subscribe(MessageTokens.SaveDiagramComplete, SaveDiagramComplete);
            MessageEventBus.Instance.Subscribe(MessageTokens.CloseTabItem, ClosePanle);
            MessageEventBus.Instance.Subscribe(MessageTokens.ReLoadSnergyPanelData, ReLoadSnergyPanelDataRefresh);
        }
        private void UnRegisterEventBus()
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ReleaseComplete, ReleaseCompleteRefresh);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.PublishComplete, LogRadioBtnChecked);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.SaveDiagramComplete, SaveDiagramComplete);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.CloseTabItem, ClosePanle);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ReLoadSnergyPanelData, ReLoadSnergyPanelDataRefresh);
        }
        /// <summary>
        /// Only saves of this panel's own diagram reload the lists. Non-string arguments and other
        /// tabs are ignored.
        /// </summary>
        void SaveDiagramComplete(object sender, MessageEventArgs args)
        {
            var currentTabId = args.Argument as string;
            if(currentTabId != null && currentTabId == this.MasterChartId)
            {
                LoadData();
            }
        }
        /// <summary>
        /// Closing this panel's own tab drops all five subscriptions, so the panel stops reloading.
        /// </summary>
        void ClosePanle(object sender, MessageEventArgs args)
        {
            var currentTabId = args.Argument as string;
            if (currentTabId != null && currentTabId == this.MasterChartId)
            {
                UnRegisterEventBus();
            }
        }
        private void LogRadioBtnChecked(object sender, MessageEventArgs args)
        {
            IsLogRadioBtnChecked = true;
        }
        /// <summary>
        /// Reloads only for releases of this master diagram.
        /// </summary>
        private void ReleaseCompleteRefresh(object sender, MessageEventArgs args)
        {
            var release = args.Argument as ThinkingMapRelease;
            if(release !=null && release.MasterDiagramId == MasterChartId)
            {
                LoadData();
            }
        }
        /// <summary>
        /// Reloads for any sender and argument, without an id check.
        /// </summary>
        private void ReLoadSnergyPanelDataRefresh(object sender, MessageEventArgs args)
        {
            LoadData();
        }
        /// <summary>
        /// 加载
        /// </summary>
        public void LoadData()
        {
            // The locker is shared by the delay task and the load task. This makes "still loading?
            // show busy" and "finished, hide busy" mutually exclusive, so IsBusy cannot be set
            // true after the load has ended.
            object locker = new object();

            // Local to this call, so it only goes from 0 to 1. It marks that this call's load has
            // finished.
            int loadCount = 0;
            var cancellation = new CancellationTokenSource();
            // The busy indicator appears only if loading takes longer than 2 s. The token only
            // prevents a start that has not yet happened; the Sleep still runs, and the flag
            // checked under the lock decides.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(2000);
                lock (locker)
                {
                    if (!cancellation.IsCancellationRequested)
                    {
                        if (loadCount == 0)
                        {
                            IsBusy = true;
                        }
                    }
                }
            }, cancellation.Token);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Both service calls run off the UI thread. Any failure reaches the catch and
                    // is shown on the UI thread.
                    var sources = ThinkingMapServiceProxy.Instance.GetMapReleases(MasterChartId);
                    var synergyRole = ThinkingMapServiceProxy.Instance.GetSynergyRole(MasterChartId);
                    SnergyModel model;
                    SyncSnergyModel sync;
                    var sourceRelease = new ObservableCollection<SnergyModel>();
                    var sourceDraft = new ObservableCollection<SnergyModel>();
                    foreach (var release in sources)
                    {
                        //当前协同版本同步
                        sync = new SyncSnergyModel();
                        sync.SyncId = release.DiagramId;
                        sync.Unread = release.Unread;
                        sync.MasterDiagramId = release.MasterDiagramId;
                        SynchManage.Instance.DataSync(sync);
                        //字段赋值
                        model = new SnergyModel();
                        model.Id = release.Id;
                        model.IsOpened = release.IsOpened;
                        model.ReleaseUserId = release.ReleaseUserId;
                        if(!string.IsNullOrEmpty(model.ReleaseUserId))
                        {
                            model.SyncUser = SynchManage.Instance.FindBySyncId(release.ReleaseUserId) as SyncUserModel;
                        }
                        model.Versions = release.Versions;
                        model.VersionName = release.VersionName;
                        model.Remark = release.Remark;
                        model.IsMaster = release.IsMaster;
                        model.DiagramId = release.DiagramId;
                        model.CreateTime = release.CreateTime;
                        model.Modifytime = release.Modifytime;
                        model.MasterDiagramId = release.MasterDiagramId;
                        model.UserId = release.UserId;
                        model.IsSelfReleaseMaster = model.IsMaster && model.ReleaseUserId == SystemContext.User.UserID;
                        model.SyncSnergy = SynchManage.Instance.FindBySyncId(release.DiagramId) as SyncSnergyModel;
                        var currentSynergy = synergyRole.FirstOrDefault(t => t.SynergyUserId == SystemContext.User.UserID);
                        var unReadData = SynchManage.Instance.GetVersionReadData(release.MasterDiagramId, release.DiagramId);
                        // A non-empty ReleaseUserId marks a published release. An empty one marks
                        // a draft, which alone gets the delete and rename menu items.
                        if(!string.IsNullOrEmpty(model.ReleaseUserId))
                        {
                            //只有已发布的版本才会去修改未读消息的数量
                            if (unReadData != null)
                            {
                                sync.Unread = unReadData.UnReadCount;
                            }
                            sourceRelease.Add(model);
                        }
                        else
                        {
                            model.AddContextMenuItem("删除", null, DeleteSnergyAction);
                            model.AddContextMenuItem("重命名", null, RenameAction);
                            sourceDraft.Add(model);
                        }
                    }
                    // The master is taken out of the release list and shown on its own. With no
                    // master, Remove(null) does nothing and CurrentVersion stays null.
                    CurrentVersion = sourceRelease.FirstOrDefault(T => T.IsMaster);
                    sourceRelease.Remove(CurrentVersion);
                    // True exactly when no master version was found.
                    HasSnergy = CurrentVersion == null ? true : false;
                    // Counts unopened releases without the master. For example, master plus 3
                    // releases, 2 unopened, gives 2. OpenCommandExecute decrements from this
                    // value.
                    UnRead = sourceRelease.Count(T => T.IsOpened == false);
                    // Both lists are replaced whole rather than edited, so bindings pick up the
                    // new collections through the property change.
                    SnergySource = new ObservableCollection<SnergyModel>(sourceRelease);
                    DraftSource = new ObservableCollection<SnergyModel>(sourceDraft);
                }
                catch (Exception ex)
                {
                    InvokeOnUIThread(() => { 
                        ExceptionHelper.Show(ex); 
                    });
                }
                finally
                {
                    lock (locker)
                    {
                        // Cancelling under the lock stops a delay task that has not yet checked
                        // from setting IsBusy true.
                        cancellation.Cancel();
                        IsBusy = false;
                        ++loadCount;
                    }
                }
            });
        }

        /// <summary>
        /// Opens the rename dialog prefilled with the current name. On confirm, the service call,
        /// reload and rename notification run on a worker thread.
        /// </summary>
        void RenameAction(object obj)
        {
            var model = obj as SnergyModel;
            if (model != null)
            {
                this.NavigationService.OpenWindow<DialogWindow>(new Uri("tortavio://UpdateSnergyNameViewModel"), para =>
                {
                    var dataContext = para as UpdateSnergyNameViewModel;
                    if (dataContext != null)
                    {
                        dataContext.ConfirmComplated = new Action<string>(str =>
                        {
                            this.IsBusy = true;
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    model.VersionName = str;
                                    ThinkingMapServiceProxy.Instance.RemaneReleaseThinkingChart(model.Id, str);
                                    // Reloads the lists so the new name shows. LoadData also
                                    // clears IsBusy when it finishes.
                                    this.LoadData();
                                    MessageEventBus.Instance.Publish(MessageTokens.ReNameCopyChar, args: new MessageEventArgs { Argument = model });
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHelper.Show(ex, "修改名称失败！");
                                }
                                this.IsBusy = false;
                            });
                        });
                    }
                }, model.VersionName, false);
            }
        }

        /// <summary>
        /// 删除协同版本草稿
        /// </summary>
        void DeleteSnergyAction(object obj)
        {
            try
            {
                var model = obj as SnergyModel;
                if (model != null)
                {
                    var result = TORTAVIOMessageBox.ShowConfirm("确定要删除" + model.VersionName + "吗？", DialogInfoTypes.Warning);
                    if (result.HasValue && result.Value)
                    {
                        var id = ThinkingMapServiceProxy.Instance.DeleteRelease(model.Id);
                        DraftSource.Remove(model);
                        // Other listeners receive the id returned by the service, not the model.
                        MessageEventBus.Instance.Publish(MessageTokens.DeleteDiagramComplete, args: new MessageEventArgs { Argument = id });
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        void ReLoadCommandExecute(object obj)
        {
            this.LoadData();
        }
        /// <summary>
        /// 打开修订未读消息拆分栏
        /// </summary>
        /// <param name="obj"></param>
        void OpenUnReadCommandExecute(object obj)
        {
            // Expects the SyncSnergyModel attached to a release, not the SnergyModel itself.
            var data = obj as SyncSnergyModel;
            if (data != null)
            {
                var masterChartId = data.MasterDiagramId;
                base.NavigationService.OpenWindow<DialogWindow>(new Uri("tortavio://UnReadViewModel?masterdiagramid=" + masterChartId + "&diagramid=" + data.SyncId), null, masterChartId);
            }
        }
        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="obj"></param>
        void ReleaseCommandExecute(object obj)
        {

        }
        /// <summary>
        /// Neither list is updated here; the item stays until the next LoadData.
        /// </summary>
        void DeleteCommandExecute(object obj)
        {
            var model = obj as SnergyModel;
            if (model != null)
            {
                var result = TORTAVIOMessageBox.ShowConfirm("确定要删除" + model.Versions, DialogInfoTypes.Warning);
                if (result.HasValue && result.Value)
                {
                    ThinkingMapServiceProxy.Instance.DeleteRelease(model.Id);
                }
            }
        }
        void OpenCommandExecute(object obj)
        {
            try
            {
                var model = obj as SnergyModel;
                // Only the first open of an unopened release lowers UnRead, so the counter stays
                // in step with the count from LoadData.
                if(model != null && !model.IsOpened)
                {
                    model.IsOpened = true;
                    UnRead--;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
    }
}
