/*
 * Code-behind for a grid of PhoneFormDetailsModel rows that loads custom tags for the rows,
 * exports them, and relays tag and target actions to its owner. Setting Source starts a background
 * fetch of tags for all rows by Id and applies them on the UI thread. Export repeats that lookup
 * synchronously for the grid's rows before passing columns, rows and header patterns to
 * FormOutputModel. The constructor creates the two Inner commands, which relay to AddTagsCommand
 * and SetTargetPhoneCommand set from outside, so they do nothing while those are null. The mouse
 * and cell-load handlers adjust row selection and context menus around these commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Analysis.Controls
{
    /// <summary>
    /// PhoneDetailGridView.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneDetailGridView : UserControl
    {
        public PhoneDetailGridView()
        {
            InitializeComponent();

            // The inner commands are built after InitializeComponent and stored in their
            // dependency properties; each only forwards to the matching public command.
            this.InnerSetTargetPhoneCommand = new DelegateCommand(OnInnerSetTargetPhoneCommandExecute);
            this.InnerAddTagsCommand = new DelegateCommand(OnInnerAddTagsCommandExecute);
        }

        #region 依赖属性及实现

        /// <summary>
        /// 话单详情数据源
        /// </summary>
        public IList<RelationshipDepict.Analysis.PhoneFormDetailsModel> Source
        {
            get { return (IList<RelationshipDepict.Analysis.PhoneFormDetailsModel>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// Registered with SourceChanged as its change callback, so every new non-null list
        /// triggers a tag lookup.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IList<RelationshipDepict.Analysis.PhoneFormDetailsModel>), typeof(PhoneDetailGridView), new PropertyMetadata(null, SourceChanged));

        
        /// <summary>
        /// 内部添加标签命令
        /// </summary>
        public ICommand InnerAddTagsCommand
        {
            get { return (ICommand)GetValue(InnerAddTagsCommandProperty); }
            set { SetValue(InnerAddTagsCommandProperty, value); }
        }
        /// <summary>
        /// Holds the command built in the constructor; executing it sends the grid's selected
        /// items, not its own parameter, to AddTagsCommand.
        /// </summary>
        public static readonly DependencyProperty InnerAddTagsCommandProperty =
            DependencyProperty.Register("InnerAddTagsCommand", typeof(ICommand), typeof(PhoneDetailGridView), new PropertyMetadata(null));

        /// <summary>
        /// 添加标签命令
        /// </summary>
        public ICommand AddTagsCommand
        {
            get { return (ICommand)GetValue(AddTagsCommandProperty); }
            set { SetValue(AddTagsCommandProperty, value); }
        }
        /// <summary>
        /// Set by the owner; it receives the grid's SelectedItems collection, and only when at
        /// least one row is selected.
        /// </summary>
        public static readonly DependencyProperty AddTagsCommandProperty =
            DependencyProperty.Register("AddTagsCommand", typeof(ICommand), typeof(PhoneDetailGridView), new PropertyMetadata(null));

        /// <summary>
        /// 内部设置为目标账户命令
        /// </summary>
        public ICommand InnerSetTargetPhoneCommand
        {
            get { return (ICommand)GetValue(InnerSetTargetPhoneCommandProperty); }
            set { SetValue(InnerSetTargetPhoneCommandProperty, value); }
        }
        /// <summary>
        /// Holds the constructor-built command that passes its parameter unchanged to
        /// SetTargetPhoneCommand.
        /// </summary>
        public static readonly DependencyProperty InnerSetTargetPhoneCommandProperty =
            DependencyProperty.Register("InnerSetTargetPhoneCommand", typeof(ICommand), typeof(PhoneDetailGridView), new PropertyMetadata(null));

        /// <summary>
        /// 是否允许设置为目标账户
        /// </summary>
        public bool AllowSetTarget
        {
            get { return (bool)GetValue(AllowSetTargetProperty); }
            set { SetValue(AllowSetTargetProperty, value); }
        }
        /// <summary>
        /// Defaults to false; while it is false, gridData_CellLoaded removes the context menu from
        /// the two phone-number columns.
        /// </summary>
        public static readonly DependencyProperty AllowSetTargetProperty =
            DependencyProperty.Register("AllowSetTarget", typeof(bool), typeof(PhoneDetailGridView), new PropertyMetadata(false, AllowSetTargetChanged));

        private static void AllowSetTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 是否允许设置标签
        /// </summary>
        public bool AllowSetTags
        {
            get { return (bool)GetValue(AllowSetTagsProperty); }
            set { SetValue(AllowSetTagsProperty, value); }
        }
        public static readonly DependencyProperty AllowSetTagsProperty =
            DependencyProperty.Register("AllowSetTags", typeof(bool), typeof(PhoneDetailGridView), new PropertyMetadata(false));

        /// <summary>
        /// 设置为目标账户命令
        /// </summary>
        public ICommand SetTargetPhoneCommand
        {
            get { return (ICommand)GetValue(SetTargetPhoneCommandProperty); }
            set { SetValue(SetTargetPhoneCommandProperty, value); }
        }
        public static readonly DependencyProperty SetTargetPhoneCommandProperty =
            DependencyProperty.Register("SetTargetPhoneCommand", typeof(ICommand), typeof(PhoneDetailGridView), new PropertyMetadata(null));

        /// <summary>
        /// 目标账户号码
        /// </summary>
        public object TargetPhone
        {
            get { return GetValue(TargetPhoneProperty); }
            set { SetValue(TargetPhoneProperty, value); }
        }
        public static readonly DependencyProperty TargetPhoneProperty =
            DependencyProperty.Register("TargetPhone", typeof(object), typeof(PhoneDetailGridView), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// 报表导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Export path: check the grid, refresh tags on its rows, then write columns and rows
            // out under the name 话单.
            var reportGridView = this.radGridView;
            if (reportGridView?.Items == null)
            {
                Miverio.IA.Client.Windows.ToolDialog.ShowInfo("没有数据，不能导出", null, DialogInfoTypes.Notify);
                return;
            }

            // Cast throws InvalidCastException if any row is not a PhoneFormDetailsModel, and the
            // exception is not caught here.
            var items = reportGridView.Items.Cast<PhoneFormDetailsModel>().ToList();
            if (items == null)
            {
                Miverio.IA.Client.Windows.ToolDialog.ShowInfo("表格数据异常，不能导出", null, DialogInfoTypes.Notify);
                return;
            }

            var col = reportGridView?.Columns;
            if (col == null)
            {
                Miverio.IA.Client.Windows.ToolDialog.ShowInfo("没有数据，不能导出", null, DialogInfoTypes.Notify);
                return;
            }

            
            // An empty grid skips the tag lookup but is still exported. The first row's TaskId is
            // used for the whole lookup, so all rows are looked up under one task.
            if (items.Count > 0)
            {
                var taskId = items[0].TaskId;
                var tagValues = items.Select(t => t.Id).ToList();
                // Unlike SourceChanged this call runs on the UI thread and finishes before export,
                // so the exported rows carry the tags as they are at that moment.
                var objectTags = Miverio.IA.Client.Controls.CustomTagClient.Instance.GetTagsByTagValues(taskId, tagValues);
                foreach (var tagModel in objectTags)
                {
                    // Matching is by Id, the value the tags were asked for.
                    items.FirstOrDefault(t => t.Id == tagModel.tagValue).TagObject = new TagsModel() { Tags = new ObservableCollection<CustomTagModel>(tagModel.Tags) };
                }
            }

            // Keys are column header texts and values are regular expressions, handed with the
            // columns and rows to OutputForm. The time pattern needs three two-digit groups
            // separated by colons, as in 09:05:30. The date pattern needs a four-digit year, a
            // dash-separated month and a day capped per month, so a 31st in April or a 29th of
            // February does not match.
            FormOutputModel<PhoneFormDetailsModel> model = new FormOutputModel<PhoneFormDetailsModel>();
            var parameters = new Dictionary<string, string>();
            parameters.Add("通话时间", @"(\d{2}):(\d{2}):(\d{2})");
            parameters.Add("通话日期", @"([0-9]{3}[1-9]|[0-9]{2}[1-9][0-9]{1}|[0-9]{1}[1-9][0-9]{2}|[1-9][0-9]{3})-(((0[13578]|1[02])-(0[1-9]|[12][0-9]|3[01]))|((0[469]|11)-(0[1-9]|[12][0-9]|30))|(02-(0[1-9]|[1][0-9]|2[0-8])))");
            model.OutputForm(col, items, "话单", parameters);
        }

        /// <summary>
        /// 当数据改变之后
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered on this type, so d is the PhoneDetailGridView whose
            // Source changed.
            var control = d as PhoneDetailGridView;

            // Setting Source to null does nothing, and tags already applied to the old rows stay
            // as they are.
            if (e.NewValue != null)
            {
                var source = e.NewValue;
                // A value that is not an IList of PhoneFormDetailsModel fails the as-cast and is
                // ignored.
                var models = source as IList<PhoneFormDetailsModel>;
                if(models != null)
                {
                    if (models != null)
                    {
                        // The tag lookup runs on a worker thread so the UI stays responsive; the
                        // models list is read from that thread.
                        Task.Factory.StartNew(() =>
                        {
                            // An empty list ends the work without a lookup. Otherwise the first
                            // row's TaskId is used for all rows.
                            var first = models.FirstOrDefault();
                            if (first != null)
                            {
                                var taskId = first.TaskId;
                                var objectTags = Miverio.IA.Client.Controls.CustomTagClient.Instance.GetTagsByTagValues(taskId, models.Select(t => t.Id).ToList());
                                // Row updates are sent back through the dispatcher at DataBind
                                // priority, so model changes and the binding updates they raise
                                // happen on the UI thread.
                                control.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    foreach (var model in models)
                                    {
                                        // Each row is matched by Id against tagValue. A row with
                                        // no returned tags keeps whatever TagValue and TagObject
                                        // it already had.
                                        var objectTag = objectTags.FirstOrDefault(t => t.tagValue == model.Id);
                                        if (objectTag != null)
                                        {
                                            // TagValue is copied from Id here.
                                            model.TagValue = model.Id;
                                            // The ObservableCollection constructor copies the
                                            // returned tags into a new collection held by a new
                                            // TagsModel for each matched row.
                                            model.TagObject = new TagsModel { Tags = new ObservableCollection<Miverio.IA.Client.Controls.CustomTagModel>(objectTag.Tags) };
                                        }
                                    }
                                }), System.Windows.Threading.DispatcherPriority.DataBind);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 当表格中按下鼠标时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Acts on right-clicks only. On a row it shows every context-menu item and makes sure
            // the row is selected. Away from a row it hides the items.
            try
            {
                var grid = sender as HGridView;
                if (grid == null)
                {
                    return;
                }

                if (e.RightButton.Equals(MouseButtonState.Pressed))
                {
                    Point p = e.GetPosition(this);

                    FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
                    if (originalSource == null)
                    {
                        return;
                    }
                    // Walks up the visual tree from the clicked element to its GridViewRow; clicks
                    // on headers or empty space find none.
                    var row = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<GridViewRow>(originalSource);
                    if (row != null)
                    {
                        foreach (var item in grid.ContextMenu.Items)
                        {
                            (item as MenuItem).Visibility = Visibility.Visible;
                        }
                        // Clicking an unselected row replaces the selection with that row, so the
                        // menu commands act on it. Clicking a row that is already selected keeps
                        // the whole current selection.
                        if (!row.IsSelected)
                        {
                            grid.SelectedItems.Clear();
                            row.IsSelected = true;
                        }
                    }
                    else
                    {
                        // Items are collapsed only while the menu itself is visible, so the menu
                        // opens with nothing to choose.
                        if (grid.ContextMenu.Visibility == Visibility.Visible)
                        {
                            foreach (var item in grid.ContextMenu.Items)
                            {
                                (item as MenuItem).Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so a failing click does not escape the
                // handler.
                Miverio.IA.Client.Windows.ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="obj"></param>
        private void OnInnerAddTagsCommandExecute(object obj)
        {
            // Does nothing when no row is selected or when no AddTagsCommand has been set.
            var grid = this.radGridView;

            if (grid.SelectedItems.Any())
            {
                AddTagsCommand?.Execute(grid.SelectedItems);
            }
        }

        /// <summary>
        /// 设置目标账户号码
        /// </summary>
        /// <param name="obj"></param>
        private void OnInnerSetTargetPhoneCommandExecute(object obj)
        {
            // Passes the parameter through unchanged; with no SetTargetPhoneCommand set this call
            // does nothing.
            SetTargetPhoneCommand?.Execute(obj);
        }

        /// <summary>
        /// 当单元格加载完成之后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridData_CellLoaded(object sender, CellEventArgs e)
        {
            // Runs for each loaded cell. When AllowSetTarget is false, cells in the columns headed
            // 用户号码 and 对方号码 lose the context menu on their content.
            if (!this.AllowSetTarget)
            {
                if (e.Cell is GridViewCell cell)
                {
                    // Matching uses the header text, so renaming those headers changes which
                    // columns are affected.
                    var headerName = cell.Column.Header.ToString();
                    if (headerName == "用户号码" || headerName == "对方号码")
                    {
                        // Only cells whose content is a Grid are changed; any other content keeps
                        // its menu.
                        var content = cell.Content as Grid;
                        if (content != null)
                        {
                            content.ContextMenu = null;
                            content.ContextMenu = null;
                        }
                    }
                }
            }
        }
    }
}
