/*
 * A WPF user control that shows one schedule item's details (name, priority icon, times, operator,
 * state, progress, participants and two operation logs) through dependency properties the XAML
 * binds to. The progress combo box and the state buttons set State, and the combo box also sets
 * ScheduleProgress; each path then calls ScheduleStateChangedCommandExecute, which passes the
 * control itself to the bound ScheduleStateChangedCommand. The mouse-enter handlers read
 * CloudScheduleId, fetch that item's log from SynchManage.Instance, filter and sort it, and
 * replace LogList or SendList. The delete button reads a ScheduleModel from DataContext and, after
 * confirmation, either deletes the item or removes the current user, then queues the result for
 * sync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EvroNix.Web.Contract;
using EvroNix.DataSynchronization;
using Miverio.IA.Client.Common;
using EvroNix.Schedules;
using EvroNix.Schedules.Model;
using EvroNix.Windows;
using Newtonsoft.Json.Linq;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.ThinkingMap.Controls
{
    /// <summary>
    /// ScheduleDetail.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleDetail : UserControl
    {
        #region 绑定属性

        /// <summary>
        /// The constructor sets this command to an HCommand wrapping
        /// ScheduleStateEditedCommandExecute; a value or binding assigned later by the control's
        /// user replaces it.
        /// </summary>
        public static readonly DependencyProperty ScheduleStateEditedCommandProperty = DependencyProperty.Register("ScheduleStateEditedCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));
        public static readonly DependencyProperty ScheduleProgressEditedCommandProperty = DependencyProperty.Register("ScheduleProgressEditedCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));
        public static readonly DependencyProperty MasterDiagramIdProperty = DependencyProperty.Register("MasterDiagramId", typeof(string), typeof(ScheduleDetail), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty IconPriorityProperty = DependencyProperty.Register("IconPriority", typeof(IconModel), typeof(ScheduleDetail), new PropertyMetadata(null));
        public static readonly DependencyProperty ScheduleNameProperty = DependencyProperty.Register("ScheduleName", typeof(string), typeof(ScheduleDetail), new PropertyMetadata(string.Empty));
        /// <summary>
        /// DateTime.Now here is evaluated once, when the static field is initialized, so every
        /// instance that never sets CreateTime or SendTime shows that same moment rather than its
        /// own creation time.
        /// </summary>
        public static readonly DependencyProperty CreateTimeProperty = DependencyProperty.Register("CreateTime", typeof(DateTime), typeof(ScheduleDetail), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty SendTimeProperty = DependencyProperty.Register("SendTime", typeof(DateTime), typeof(ScheduleDetail), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty OperatorProperty = DependencyProperty.Register("Operator", typeof(SyncUserModel), typeof(ScheduleDetail), new PropertyMetadata(null));
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(ScheduleStates), typeof(ScheduleDetail), new PropertyMetadata(default(ScheduleStates)));
        public static readonly DependencyProperty ScheduleProgressProperty = DependencyProperty.Register("ScheduleProgress", typeof(int), typeof(ScheduleDetail), new PropertyMetadata(0));
        /// <summary>
        /// The default collection in PropertyMetadata is a single instance shared by every
        /// ScheduleDetail that never assigns Participants, so items added through one such control
        /// appear in all of them.
        /// </summary>
        public static readonly DependencyProperty ParticipantsProperty = DependencyProperty.Register("Participants", typeof(ObservableCollection<SyncScheduleParticipant>), typeof(ScheduleDetail), new PropertyMetadata(new ObservableCollection<SyncScheduleParticipant>()));
        public static readonly DependencyProperty IsSendByMeProperty = DependencyProperty.Register("IsSendByMe", typeof(bool), typeof(ScheduleDetail), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to null; both log handlers return without touching their lists while this is
        /// null or whitespace.
        /// </summary>
        public static readonly DependencyProperty CloudScheduleIdProperty = DependencyProperty.Register("CloudScheduleId", typeof(string), typeof(ScheduleDetail), new PropertyMetadata(null));
        /// <summary>
        /// 日志
        /// </summary>
        public static readonly DependencyProperty LogListProperty = DependencyProperty.Register("LogList", typeof(ObservableCollection<ScheduleLogModel>), typeof(ScheduleDetail), new PropertyMetadata(new ObservableCollection<ScheduleLogModel>()));
        /// <summary>
        /// 派发
        /// </summary>
        public static readonly DependencyProperty SendListProperty = DependencyProperty.Register("SendList", typeof(ObservableCollection<ScheduleLogModel>), typeof(ScheduleDetail), new PropertyMetadata(new ObservableCollection<ScheduleLogModel>()));
        /// <summary>
        /// Executed with the control itself as the parameter, so the handler reads the new State
        /// and ScheduleProgress from the control.
        /// </summary>
        public static readonly DependencyProperty ScheduleStateChangedCommandProperty = DependencyProperty.Register("ScheduleStateChangedCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));
        public static readonly DependencyProperty ScheduleDelUserCommandProperty = DependencyProperty.Register("ScheduleDelUserCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));
        /// <summary>
        /// Bindings must use this exact spelling, SchedulDeleteCommand, because it is the name
        /// registered for the property.
        /// </summary>
        public static readonly DependencyProperty SchedulDeleteCommandProperty = DependencyProperty.Register("SchedulDeleteCommand", typeof(ICommand), typeof(ScheduleDetail), new PropertyMetadata(null));
        #endregion


        public ScheduleDetail()
        {
            InitializeComponent();
            // Assigned as a local value after InitializeComponent, so any XAML default for this
            // property set inside the control is overwritten here.
            ScheduleStateEditedCommand = new HCommand(ScheduleStateEditedCommandExecute);
            this.Loaded += ScheduleDetail_Loaded1;
        }

        private void ScheduleDetail_Loaded1(object sender, RoutedEventArgs e)
        {
        }

        private void ScheduleStateEditedCommandExecute(object obj)
        {

        }

        /// <summary>
        /// 完成状态点击后进度变更
        /// </summary>
        public ICommand ScheduleStateEditedCommand
        {
            get { return (ICommand)GetValue(ScheduleStateEditedCommandProperty); }
            set { SetValue(ScheduleStateEditedCommandProperty, value); }
        }
        /// <summary>
        /// 进度点击后状态变更
        /// </summary>
        public ICommand ScheduleProgressEditedCommand
        {
            get { return (ICommand)GetValue(ScheduleProgressEditedCommandProperty); }
            set { SetValue(ScheduleProgressEditedCommandProperty, value); }
        }

        /// <summary>
        /// 当地数据更新后通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void LocalScheduleChanged(object sender, MessageEventArgs args)
        {

            Console.WriteLine(this.GetHashCode());
        }
        private void ScheduleDetail_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void ScheduleDetail_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextInfoModel text = this.DataContext as TextInfoModel;

        }

        /// <summary>
        /// 来源于哪个脑图id
        /// </summary>
        public string MasterDiagramId
        {
            get { return (string)GetValue(MasterDiagramIdProperty); }
            set { SetValue(MasterDiagramIdProperty, value); }
        }
        public IconModel IconPriority
        {
            get { return (IconModel)GetValue(IconPriorityProperty); }
            set { SetValue(IconPriorityProperty, value); }
        }
        public string ScheduleName
        {
            get { return (string)GetValue(ScheduleNameProperty); }
            set { SetValue(ScheduleNameProperty, value); }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return (DateTime)GetValue(CreateTimeProperty); }
            set { SetValue(CreateTimeProperty, value); }
        }
        /// <summary>
        /// 派发时间
        /// </summary>
        public DateTime SendTime
        {
            get { return (DateTime)GetValue(SendTimeProperty); }
            set { SetValue(SendTimeProperty, value); }
        }
        /// <summary>
        /// 派发人
        /// </summary>
        public SyncUserModel Operator
        {
            get { return (SyncUserModel)GetValue(OperatorProperty); }
            set { SetValue(OperatorProperty, value); }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public ScheduleStates State
        {
            get { return (ScheduleStates)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
        /// <summary>
        /// 进度
        /// </summary>
        public int ScheduleProgress
        {
            get { return (int)GetValue(ScheduleProgressProperty); }
            set { SetValue(ScheduleProgressProperty, value); }
        }
        /// <summary>
        /// 参与人列表
        /// </summary>
        public ObservableCollection<SyncScheduleParticipant> Participants
        {
            get { return (ObservableCollection<SyncScheduleParticipant>)GetValue(ParticipantsProperty); }
            set { SetValue(ParticipantsProperty, value); }
        }
        /// <summary>
        /// 是否由我发送
        /// </summary>
        public bool IsSendByMe
        {
            get { return (bool)GetValue(IsSendByMeProperty); }
            set { SetValue(IsSendByMeProperty, value); }
        }
        public string CloudScheduleId
        {
            get { return (string)GetValue(CloudScheduleIdProperty); }
            set { SetValue(CloudScheduleIdProperty, value); }
        }
        /// <summary>
        /// 日志变更
        /// </summary>
        public ObservableCollection<ScheduleLogModel> LogList
        {
            get { return (ObservableCollection<ScheduleLogModel>)GetValue(LogListProperty); }
            set
            {
                SetValue(LogListProperty, value);
            }
        }
        /// <summary>
        /// 派发日志变更
        /// </summary>
        public ObservableCollection<ScheduleLogModel> SendList
        {
            get { return (ObservableCollection<ScheduleLogModel>)GetValue(SendListProperty); }
            set
            {
                SetValue(SendListProperty, value);
            }
        }
        /// <summary>
        /// 状态变更
        /// </summary>
        public ICommand ScheduleStateChangedCommand
        {
            get { return (ICommand)GetValue(ScheduleStateChangedCommandProperty); }
            set { SetValue(ScheduleStateChangedCommandProperty, value); }
        }
        /// <summary>
        /// 删除协作人
        /// </summary>
        public ICommand ScheduleDelUserCommand
        {
            get { return (ICommand)GetValue(ScheduleDelUserCommandProperty); }
            set { SetValue(ScheduleDelUserCommandProperty, value); }
        }
        /// <summary>
        /// 删除事项
        /// </summary>
        public ICommand SchedulDeleteCommand
        {
            get { return (ICommand)GetValue(SchedulDeleteCommandProperty); }
            set { SetValue(SchedulDeleteCommandProperty, value); }
        }

        /// <summary>
        /// Runs on every pointer entry and rebuilds LogList from a fresh fetch, so the list
        /// reflects the log as it stands at the time of hovering.
        /// </summary>
        private void tb_log_MouseEnter(object sender, MouseEventArgs e)
        {
            string id = this.CloudScheduleId;
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }
            List<BrainScheduleLogDto> list = SynchManage.Instance.GetScheduleLog(id);
            // Only entries with operation type 2 or 3 pass. An entry whose cast value matches
            // neither case in the switch below gets State 0 and keeps its default Content.
            list = list.FindAll(x => x.OperationType == 2 || x.OperationType == 3);
            // Sorted newest first, so the entry flagged by IsLaster is the oldest one. With three
            // entries, only index 2 gets IsLaster true.
            list = list.OrderByDescending(x => x.OperationTime).ToList();
            List<ScheduleLogModel> content = new List<ScheduleLogModel>();
            for (int i = 0; i < list.Count; i++)
            {
                ScheduleLogModel model = new ScheduleLogModel();
                model.IsLaster = list.Count - 1 == i;
                model.ModifyTime = list[i].OperationTime;
                model.Name = list[i].OperationName;
                switch ((ScheduleOperateEnum)list[i].OperationType)
                {
                    case ScheduleOperateEnum.InProgress:
                        model.State = 1;
                        model.Content = "标记为未完成";
                        break;
                    case ScheduleOperateEnum.Complated:
                        model.Content = "标记为已完成";
                        model.State = 2;
                        break;
                    default:
                        model.State = 0;
                        break;
                }
                content.Add(model);
            }
            // A new collection is assigned instead of clearing the current one, so the binding
            // swaps the whole list and the shared default collection is left unchanged.
            LogList = new ObservableCollection<ScheduleLogModel>(content);
        }
        private void tb_send_MouseEnter(object sender, MouseEventArgs e)
        {
            string id = this.CloudScheduleId;
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }
            List<BrainScheduleLogDto> list = SynchManage.Instance.GetScheduleLog(id);
            // Same pipeline as the state log, but it keeps only operation types 13 and 14 and
            // fills SendList.
            list = list.FindAll(x => x.OperationType == 13 || x.OperationType == 14);
            list = list.OrderByDescending(x => x.OperationTime).ToList();
            List<ScheduleLogModel> content = new List<ScheduleLogModel>();
            for (int i = 0; i < list.Count; i++)
            {
                ScheduleLogModel model = new ScheduleLogModel();
                model.IsLaster = list.Count - 1 == i;
                model.ModifyTime = list[i].OperationTime;
                model.Name = list[i].OperationName;
                switch ((ScheduleOperateEnum)list[i].OperationType)
                {
                    case ScheduleOperateEnum.RelieveShare:
                        model.State = 1;
                        // The DTO's Content is spliced into the text. For example, Content "X"
                        // gives 取消了X的事项 here and 派发了事项给X in the Share case.
                        model.Content = "取消了" + list[i].Content + "的事项";
                        break;
                    case ScheduleOperateEnum.Share:
                        model.State = 2;
                        model.Content = "派发了事项给" + list[i].Content;
                        break;
                    default:
                        model.State = 0;
                        break;
                }
                content.Add(model);
            }
            SendList = new ObservableCollection<ScheduleLogModel>(content);

        }

        private void Popup_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button press as handled in the preview phase stops it from
            // reaching elements inside the popup.
            e.Handled = true;  //右键菜单条目不响应点击
        }
        /// <summary>
        /// 获取事项云端ID
        /// </summary>
        /// <returns></returns>
        string GetCloudScheduleId()
        {
            string id = null;
            TextInfoModel model = this.DataContext as TextInfoModel;
            if (model != null)
            {
                id = model.CloudScheduleId;
            }
            ScheduleModel shcedule = this.DataContext as ScheduleModel;
            if (shcedule != null)
            {
                id = shcedule.CloudScheduleId;
            }
            return id;

        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Only a ScheduleModel data context leads to any action. Whether it deletes the item or
        /// removes the current user depends on IsSendByMe.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //删除任务
            ScheduleModel shcedule = this.DataContext as ScheduleModel;
            if (shcedule != null)
            {
                // Set before the confirmation dialog, so LocalModifyTime changes even when the
                // user cancels.
                shcedule.LocalModifyTime = DateTime.Now;
                if (shcedule.IsSendByMe)
                {
                    bool? result = TORTAVIOMessageBox.ShowConfirm("确认删除事项任务？");
                    // A null result (dialog closed without a choice) is treated the same as No.
                    // IsWaitRefresh is cleared and nothing is queued.
                    if (result == null || result == false)
                    {
                        shcedule.IsWaitRefresh = false;
                        return;
                    }
                    // IsDeleted is set before GetScheduleDto builds the DTO that is queued with
                    // DelSchedule.
                    shcedule.IsDeleted = true;
                    SynchManage.Instance.PushScheduleToQueue(shcedule.GetScheduleDto(), ScheduleOperateEnum.DelSchedule);
                }
                else
                {
                    bool? result = TORTAVIOMessageBox.ShowConfirm("确认退出事项任务？");
                    if (result == null || result == false)
                    {
                        shcedule.IsWaitRefresh = false;
                        return;
                    }
                    // Matches the participant whose UserId equals the current user's ID. When
                    // SystemContext.User is null, the comparison is against null, and
                    // FirstOrDefault may return null, which is then passed on to DelUser.
                    shcedule.DelUser(shcedule.Participants.FirstOrDefault(x => x.UserId == SystemContext.User?.UserID));
                    SynchManage.Instance.PushScheduleToQueue(shcedule.GetScheduleDto(), ScheduleOperateEnum.DelUser);
                }

            }
            else
            {
                TextInfoModel text = this.DataContext as TextInfoModel;
            }

        }
        /// <summary>
        /// SelectedValue is parsed through ToString, so numeric strings and boxed ints both work. A
        /// null or non-numeric value changes nothing and sends no notification.
        /// </summary>
        private void MiverioComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MiverioComboBox comBox = sender as MiverioComboBox;
            if (comBox != null)
            {
                int value;
                if (comBox.SelectedValue != null && int.TryParse(comBox.SelectedValue.ToString(), out value))
                {
                    this.ScheduleProgress = value;
                    // Maps progress to state: 0 gives NewTask, 100 gives Complated, and anything
                    // else gives InProgress. For example, 50 gives InProgress, and because no
                    // range check is made, -5 or 120 also give InProgress.
                    if (value == 0)
                    {
                        this.State = ScheduleStates.NewTask;
                    }
                    else if (value == 100)
                    {
                        this.State = ScheduleStates.Complated;
                    }
                    else
                    {
                        this.State = ScheduleStates.InProgress;
                    }
                    ScheduleStateChangedCommandExecute();
                }
            }
        }
        /// <summary>
        /// 新的状态
        /// </summary>
        public ScheduleStates NewState { get; set; }

        /// <summary>
        /// Toggles the state. NewTask and InProgress become Complated, and Complated and Abort
        /// become NewTask. Any other value stays as it is but still triggers the notification.
        /// ScheduleProgress is not changed on this path.
        /// </summary>
        private void BtnState_Changed_Click(object sender, RoutedEventArgs e)
        {
            switch (State)
            {
                case ScheduleStates.NewTask:
                    State = ScheduleStates.Complated;
                    break;
                case ScheduleStates.InProgress:
                    State = ScheduleStates.Complated;
                    break;
                case ScheduleStates.Complated:
                    State = ScheduleStates.NewTask;
                    break;
                case ScheduleStates.Abort:
                    State = ScheduleStates.NewTask;
                    break;
                default:
                    break;
            }
            ScheduleStateChangedCommandExecute();
        }

        /// <summary>
        /// Sets Abort unconditionally, whatever the current state, and notifies. ScheduleProgress
        /// keeps its value.
        /// </summary>
        private void BtnState_Abort_Click(object sender, RoutedEventArgs e)
        {
            State = ScheduleStates.Abort;
            ScheduleStateChangedCommandExecute();
        }
        /// <summary>
        /// 状态变更通知
        /// </summary>
        private void ScheduleStateChangedCommandExecute()
        {
            // Changes made before the control has loaded do not reach the command. Once the
            // control has loaded, every call executes the command; the null-conditional call does
            // nothing when no command is bound.
            if (this.IsLoaded)
            {
                ScheduleStateChangedCommand?.Execute(this);
            }
        }
    }
}
