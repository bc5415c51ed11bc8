/*
 * A WPF user control that shows a Telerik grid of WXBillModel rows, offers right-click tagging and
 * target-account actions, and exports the grid through FormOutputModel. The host supplies
 * AddTagsCommand and SetTargetAccountCommand. The constructor wraps those in the Inner* commands
 * and captures three context-menu items by their header text. When Source is assigned,
 * SourceChanged starts background tasks that fill each model's tag fields from the local tag
 * client and from RelationshipServiceProxy. The right-click handler selects the clicked row and
 * chooses which menu items show and which parameter they carry. OnInnerAddTagsCommandExecute then
 * reads that parameter and passes the matching tag models for the selected rows to AddTagsCommand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.Controls
{
    /// <summary>
    /// WXBillGridView.xaml 的交互逻辑
    /// </summary>
    public partial class WXBillGridView : UserControl
    {
        public static readonly DependencyProperty InnerAddTagsCommandProperty = DependencyProperty.Register("InnerAddTagsCommand", typeof(ICommand), typeof(WXBillGridView), new PropertyMetadata(null));
        public static readonly DependencyProperty AddTagsCommandProperty = DependencyProperty.Register("AddTagsCommand", typeof(ICommand), typeof(WXBillGridView), new PropertyMetadata(null));
        public static readonly DependencyProperty InnerSetTargetAccountCommandProperty = DependencyProperty.Register("InnerSetTargetAccountCommand", typeof(ICommand), typeof(WXBillGridView), new PropertyMetadata(null));
        public static readonly DependencyProperty SetTargetAccountCommandProperty = DependencyProperty.Register("SetTargetAccountCommand", typeof(ICommand), typeof(WXBillGridView), new PropertyMetadata(null));
        public static readonly DependencyProperty AllowSetTargetProperty = DependencyProperty.Register("AllowSetTarget", typeof(bool), typeof(WXBillGridView), new PropertyMetadata(false));
        public static readonly DependencyProperty AllowSetTagsProperty = DependencyProperty.Register("AllowSetTags", typeof(bool), typeof(WXBillGridView), new PropertyMetadata(false));
        /// <summary>
        /// Assigning a new list runs SourceChanged, which starts the asynchronous tag loading for
        /// that list.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(IList<WXBillModel>), typeof(WXBillGridView), new PropertyMetadata(null, SourceChanged));
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(WXBillGridView), new PropertyMetadata(true));

        /// <summary>
        /// These three menu items are found by header text in the constructor and are then shown,
        /// hidden and given parameters on each right-click.
        /// </summary>
        private MenuItem menuObjectTag;
        private MenuItem menuRowTag;
        private MenuItem menuTarget;
        public WXBillGridView()
        {
            // This must run first, because the loop below reads radGridView.ContextMenu, which the
            // XAML creates.
            InitializeComponent();
            // The Inner commands are created by the control itself; each one forwards to the
            // command of the same purpose that the host sets.
            InnerSetTargetAccountCommand = new DelegateCommand(OnInnerSetTargetAccountCommandExecute);
            this.InnerAddTagsCommand = new DelegateCommand(OnInnerAddTagsCommandExecute);

            // Each context-menu item is matched on its exact header text, so changing a header in
            // the XAML stops that item from being found.
            foreach (var item in this.radGridView.ContextMenu.Items) {
                var ss = item as MenuItem;
                string objHeader = ss.Header?.ToString()??"";
                if (objHeader == "添加记录行标签") {
                    menuRowTag = ss;
                }
                else if (objHeader == "设置为目标账号") {
                    menuTarget = ss; 
                }
                else if (objHeader == "添加对象标签") {
                    menuObjectTag = ss;
                }
            }
        }

        /// <summary>
        /// The parameter is either the row-tag header text or one of four column keys that the
        /// right-click handler puts on menuObjectTag. A null parameter, an empty selection or an
        /// unknown key does nothing.
        /// </summary>
        private void OnInnerAddTagsCommandExecute(object obj)
        {
            if (obj != null) {
                if (this.radGridView.SelectedItems.Any() == false) {
                    return;
                }
                string objString = obj.ToString();
                switch (objString) {
                    case "添加记录行标签":
                        // For row tags, the selected row objects themselves are passed on
                        // unchanged.
                        this.AddTagsCommand?.Execute(this.radGridView.SelectedItems); break;
                    // For example, with two rows selected and the key "AccountNumber",
                    // AddTagsCommand receives a two-element list holding each row's
                    // AccountNumberTagModel. That value is whatever LoadMasterBankCardTags has
                    // assigned by that time.
                    case "AccountNumber":
                        List<WXAccountTagModel> accountList = new List<WXAccountTagModel>();
                        foreach (var item in this.radGridView.SelectedItems) {
                            if (item is WXBillModel model) {
                                accountList.Add(model.AccountNumberTagModel);
                            }
                        }
                        this.AddTagsCommand?.Execute(accountList); break;
                    // Person tags come from LoadPersonTags and LoadOtherPersonTags, so name keys
                    // build BankCardFormPersonTagModel lists while account keys build
                    // WXAccountTagModel lists.
                    case "AccountName":
                        List<BankCardFormPersonTagModel> personlist = new List<BankCardFormPersonTagModel>();
                        foreach (var item in this.radGridView.SelectedItems) {
                            if (item is WXBillModel model) {
                                personlist.Add(model.PersonTagModel);
                            }
                        }
                        this.AddTagsCommand?.Execute(personlist); break;
                    case "OtherAccountNumber":
                        List<WXAccountTagModel> otherAccountList = new List<WXAccountTagModel>();
                        foreach (var item in this.radGridView.SelectedItems) {
                            if (item is WXBillModel model) {
                                otherAccountList.Add(model.OtherAccountNumberTagModel);
                            }
                        }
                        this.AddTagsCommand?.Execute(otherAccountList); break;
                    case "OtherAccountName":
                        List<BankCardFormPersonTagModel> otherPersonlist = new List<BankCardFormPersonTagModel>();
                        foreach (var item in this.radGridView.SelectedItems) {
                            if (item is WXBillModel model) {
                                otherPersonlist.Add(model.OtherPersonTagModel);
                            }
                        }
                        this.AddTagsCommand?.Execute(otherPersonlist); break;
                    default: break;
                }
            }
        }
        /// <summary>
        /// The parameter is the account number that the right-click handler stored on menuTarget
        /// for the clicked cell.
        /// </summary>
        private void OnInnerSetTargetAccountCommandExecute(object obj)
        {
            this.SetTargetAccountCommand?.Execute(obj);
        }
        public ICommand InnerAddTagsCommand {
            get { return (ICommand)GetValue(InnerAddTagsCommandProperty); }
            set { SetValue(InnerAddTagsCommandProperty, value); }
        }
        public ICommand AddTagsCommand {
            get { return (ICommand)GetValue(AddTagsCommandProperty); }
            set { SetValue(AddTagsCommandProperty, value); }
        }
        public ICommand InnerSetTargetAccountCommand {
            get { return (ICommand)GetValue(InnerSetTargetAccountCommandProperty); }
            set { SetValue(InnerSetTargetAccountCommandProperty, value); }
        }
        public ICommand SetTargetAccountCommand {
            get { return (ICommand)GetValue(SetTargetAccountCommandProperty); }
            set { SetValue(SetTargetAccountCommandProperty, value); }
        }
        public bool AllowSetTarget {
            get { return (bool)GetValue(AllowSetTargetProperty); }
            set { SetValue(AllowSetTargetProperty, value); }
        }
        public bool AllowSetTags {
            get { return (bool)GetValue(AllowSetTagsProperty); }
            set { SetValue(AllowSetTagsProperty, value); }
        }
        public IList<WXBillModel> Source {
            get { return (IList<WXBillModel>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        public bool ShowGroupPanel {
            get { return (bool)GetValue(ShowGroupPanelProperty); }
            set { SetValue(ShowGroupPanelProperty, value); }
        }
  
        /// <summary>
        /// Exports the rows currently in the grid's Items, together with all of its columns. A null
        /// Items or Columns collection shows a message instead.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            var items = this.radGridView?.Items;
            if (items == null) {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }
            List<WXBillModel> list = items.Cast<WXBillModel>().ToList();


            if (list == null) {
                ToolDialog.ShowInfo("表格数据异常，不能导出");
                return;
            }
            var allCols = this.radGridView?.Columns;
            if (allCols == null) {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }
            // The pattern map is keyed by column header text, and the five amount and balance
            // columns share the numeric pattern below.
            FormOutputModel<WXBillModel> formOut = new FormOutputModel<WXBillModel>();
            var pattern = new Dictionary<string, string>();
            // The pattern matches an optional sign, one or more digits, and an optional
            // fraction of one or two digits. For example, "+1200.5" matches whole and "-35"
            // matches whole.
            string dmsPattern = @"([\-\+]?\d+(\.[0-9]{1,2})?)";
            pattern.Add("交易金额", dmsPattern);
            pattern.Add("交易余额", dmsPattern);
            pattern.Add("对方交易余额", dmsPattern);
            pattern.Add("折美元交易金额", dmsPattern);
            pattern.Add("折人民币交易金额", dmsPattern);
            // Receives the grid columns, the row list, a label and the header-to-pattern map.
            formOut.OutputForm(allCols, list, "微信", pattern);
        }

        /// <summary>
        /// A static property-changed callback. It receives the control as d, but it only works on
        /// the new list and never touches the previous one.
        /// </summary>
        private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null) {
                var val = e.NewValue;
                if (val is IList<WXBillModel> models) {
                    if (models != null) {
                        //先查询对象标签，只获取本地标签信息
                        Task.Factory.StartNew(() => {
                            var first = models.FirstOrDefault();
                            if (first != null) {
                                string taskId = first.TaskId;
                                var serviceTags = Miverio.IA.Client.Controls.CustomTagClient.Instance.GetTagsByTagValues(taskId, models.Select(t => t.Id).ToList());
                                if (serviceTags != null && serviceTags.Count > 0) {
                                    foreach (var model in models) {
                                        var tempTags = serviceTags.FirstOrDefault(t => t.tagValue == model.Id);
                                        if (tempTags != null) {
                                            model.TagValue = model.Id;
                                            // The returned tags are copied into a new
                                            // ObservableCollection inside a new TagsModel for each
                                            // model.
                                            model.TagObject = new Miverio.IA.Client.Controls.TagsModel {
                                                Tags = new System.Collections.ObjectModel.ObservableCollection<Miverio.IA.Client.Controls.CustomTagModel>(tempTags.Tags)
                                            };
                                        }
                                    }
                                }
                            }
                        });

                        //再注入标签中心的远程标签信息
                        LoadMasterBankCardTags(models);
                        LoadOtherBankCardTags(models);
                        LoadPersonTags(models);
                        LoadOtherPersonTags(models);
                    }
                }
            }
        }
        /// <summary>
        /// A right-click outside any cell, such as on a header or an empty area, hides the
        /// object-tag and target items before the menu opens.
        /// </summary>
        private void RadGridView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            FrameworkElement gcell = e.OriginalSource as FrameworkElement;
            if (gcell == null) {
                return;
            }
            GridViewCell cell = gcell.ParentOfType<GridViewCell>();
            if (cell == null) {
                this.menuObjectTag.Visibility = Visibility.Collapsed;
                this.menuTarget.Visibility = Visibility.Collapsed;
                return;
            }
            // If the clicked row is not selected, the selection is replaced by that row alone,
            // because the tag command acts on SelectedItems. A row that is already selected keeps
            // any multi-selection.
            GridViewRowItem row = cell.ParentRow;
            if (row != null) {
                if (row.IsSelected == false) {
                    this.radGridView.SelectedItems.Clear();
                    row.IsSelected = true;
                }
            }
            if (cell != null && cell.Column != null) {
                if (!(cell.DataContext is WXBillModel model)) {
                    return;
                }
                // The menu is configured by column header text, which must match the headers
                // defined in the XAML.
                string propName = cell.Column.Header as string;
                switch (propName) {
                    // The target item appears only when AllowSetTarget is true. The object tag
                    // appears only for a non-empty account that is flagged IsSourceInOpenAccount.
                    case "交易账号":
                        this.menuObjectTag.Visibility = Visibility.Collapsed;
                        this.menuTarget.Visibility = this.AllowSetTarget ? Visibility.Visible : Visibility.Collapsed;
                        menuTarget.CommandParameter = model.AccountNumber;
                        if (!string.IsNullOrEmpty(model.AccountNumber) && model.IsSourceInOpenAccount) {
                            this.menuObjectTag.Visibility = Visibility.Visible;
                            this.menuObjectTag.CommandParameter = "AccountNumber";
                        }
                        break;
                    // Name columns never offer the target item. They offer an object tag only when
                    // the model's person flag is set and the name is non-empty.
                    case "账户名称":
                        this.menuObjectTag.Visibility = Visibility.Collapsed;
                        this.menuTarget.Visibility = Visibility.Collapsed;
                        if (model.IsSourceInPerson && !string.IsNullOrEmpty(model.AccountName)) {
                            this.menuObjectTag.Visibility = Visibility.Visible;
                            this.menuObjectTag.CommandParameter = "AccountName";
                        }
                        break;
                    case "交易对手账号":
                        // Unlike the own-account column, the target item here also needs the
                        // cell's displayed value to be non-empty.
                        string valueStr = cell.Value?.ToString()??"";
                        this.menuTarget.Visibility = this.AllowSetTarget && valueStr != "" ? Visibility.Visible : Visibility.Collapsed;
                        menuTarget.CommandParameter = model.OtherAccountNumber;
                        this.menuObjectTag.Visibility = Visibility.Collapsed;
                        if (!string.IsNullOrEmpty(model.OtherAccountNumber) && model.IsOtherInOpenAccount) {
                            this.menuObjectTag.Visibility = Visibility.Visible;
                            this.menuObjectTag.CommandParameter = "OtherAccountNumber";
                        }
                        break;
                    case "对手账户名称":
                        this.menuObjectTag.Visibility = Visibility.Collapsed;
                        this.menuTarget.Visibility = Visibility.Collapsed;
                        if (!string.IsNullOrEmpty(model.OtherAccountName) && model.IsOtherInPerson) {
                            this.menuObjectTag.Visibility = Visibility.Visible;
                            this.menuObjectTag.CommandParameter = "OtherAccountName";
                        }
                        break;
                    // Only this branch makes the row-tag item visible. The named column cases
                    // leave its visibility as the last right-click set it.
                    default:
                        this.menuObjectTag.Visibility = Visibility.Collapsed;
                        this.menuTarget.Visibility = Visibility.Collapsed;
                        this.menuRowTag.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// When target setting is off, the context menu is removed from the Grid content of the two
        /// account columns as each cell loads. This works on cells, not on rows, so it is repeated
        /// for every cell the grid loads.
        /// </summary>
        private void gridData_CellLoaded(object sender, CellEventArgs e) {
            if (this.AllowSetTarget == false) {   //不显示的时候对右键菜单进行隐藏
                if (e.Cell is GridViewCell cell) {
                    if (cell.Column.Header.ToString() == "交易账号" || cell.Column.Header.ToString() == "交易对手账号") {
                        if (cell.Content is Grid g_cell) {
                            g_cell.ContextMenu = null;
                        }
                          if (cell.Content is Grid g_cellCell) {
                            g_cellCell.ContextMenu = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Nothing happens for a null or empty list, or when the first model has no TaskId.
        /// Otherwise the distinct own-account numbers are sent in one request on a background task.
        /// </summary>
        private static void LoadMasterBankCardTags(IList<WXBillModel> models)
        {
            if (models == null) {
                return;
            }
            if (models.Count == 0) {
                return;
            }
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId)) {
                return;
            }
            List<string> cards = models.Select(t => t.AccountNumber).Distinct().ToList();
            Task task = Task.Factory.StartNew(() => {
                var json = RelationshipServiceProxy.Instance.GetWXAccountArchives(taskId, cards);
                if (json != null) {
                    // Every model whose AccountNumber equals the archive's Account gets its own
                    // new WXAccountTagModel. For example, three rows for account X and one for Y,
                    // with an archive returned only for X, give three tag models with X's archive
                    // Id and leave the Y row unchanged.
                    foreach (var item in json) {
                        if (!string.IsNullOrEmpty(item.Account)) {
                            foreach (var model in models) {
                                if (model.AccountNumber == item.Account) {
                                    WXAccountTagModel te = new WXAccountTagModel {
                                        Id = item.Id,
                                        Account = item.Account,
                                        TaskId = taskId
                                    };
                                    model.AccountNumberTagModel = te;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This mirrors LoadMasterBankCardTags but keys on OtherAccountNumber and fills
        /// OtherAccountNumberTagModel.
        /// </summary>
        private static void LoadOtherBankCardTags(IList<WXBillModel> models)
        {
            if (models == null) {
                return;
            }
            if (models.Count == 0) {
                return;
            }
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId)) {
                return;
            }
            List<string> cards = models.Select(t => t.OtherAccountNumber).Distinct().ToList();
            Task task = Task.Factory.StartNew(() => {
                var json = RelationshipServiceProxy.Instance.GetWXAccountArchives(taskId, cards);
                if (json != null) {
                    foreach (var item in json) {
                        if (!string.IsNullOrEmpty(item.Account)) {
                            foreach (var model in models) {
                                // Archives with an empty Account are skipped above, so only
                                // non-empty counterparty numbers are matched here.
                                if (model.OtherAccountNumber == item.Account) {
                                    WXAccountTagModel te = new WXAccountTagModel {
                                        Id = item.Id,
                                        Account = item.Account,
                                        TaskId = taskId
                                    };
                                    model.OtherAccountNumberTagModel = te;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This works like the account loaders, but it sends the distinct AccountName values to
        /// GetPersonArchives and matches the replies on Name.
        /// </summary>
        private static void LoadPersonTags(IList<WXBillModel> models)
        {
            if (models == null) {
                return;
            }
            if (models.Count == 0) {
                return;
            }
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId)) {
                return;
            }
            List<string> personNames = models.Select(t => t.AccountName).Distinct().ToList();
            Task task = Task.Factory.StartNew(() => {
                var json = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (json != null) {
                    foreach (var item in json) {
                        if (!string.IsNullOrEmpty(item.Name)) {
                            foreach (var model in models) {
                                // Each matching row gets a new BankCardFormPersonTagModel carrying
                                // the archive Id, the name and the TaskId of the first model.
                                if (model.AccountName == item.Name) {
                                    var te = new BankCardFormPersonTagModel {
                                        Id = item.Id,
                                        PersonName = item.Name,
                                        TaskId = taskId
                                    };
                                    model.PersonTagModel = te;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This is the counterparty version of LoadPersonTags, keyed on OtherAccountName and
        /// filling OtherPersonTagModel.
        /// </summary>
        private static void LoadOtherPersonTags(IList<WXBillModel> models)
        {
            if (models == null) {
                return;
            }
            if (models.Count == 0) {
                return;
            }
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId)) {
                return;
            }
            List<string> personNames = models.Select(t => t.OtherAccountName).Distinct().ToList();
            Task task = Task.Factory.StartNew(() => {
                var json = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (json != null) {
                    foreach (var item in json) {
                        if (!string.IsNullOrEmpty(item.Name)) {
                            foreach (var model in models) {
                                // Matching is by exact string equality of the names, so rows that
                                // differ only in case or spacing get no tag model.
                                if (model.OtherAccountName == item.Name) {
                                    BankCardFormPersonTagModel te = new BankCardFormPersonTagModel {
                                        Id = item.Id,
                                        PersonName = item.Name,
                                        TaskId = taskId
                                    };
                                    model.OtherPersonTagModel = te;
                                }
                            }
                        }
                    }
                }
            });
        }
    }
}
