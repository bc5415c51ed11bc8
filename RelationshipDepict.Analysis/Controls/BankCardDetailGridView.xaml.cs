/*
 * A user control shows bank-card transaction detail rows in a Telerik grid and passes two commands
 * out to its host: one adds tags and one sets a target account. Assigning Source triggers
 * SourceChanged, which starts background lookups that attach existing custom tags and archive ids
 * for cards and persons to each row model. A right mouse press on a cell reshapes the grid's
 * context menu by column header, choosing which items show and which CommandParameter they carry.
 * OnInnerAddTagsCommandExecute later turns that parameter into a typed list of tag models for
 * AddTagsCommand. The export button sends the grid's items, its columns and a set of per-header
 * regex patterns to a form output model.
 */
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;
using RelationshipDepict.Diagram;
using RelationshipDepict.Analysis.Utils;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis.Controls
{
    /// <summary>
    /// BankCardDetailGridView.xaml 的交互逻辑
    /// </summary>
    public partial class BankCardDetailGridView:UserControl
    {
        /// <summary>
        /// The two Inner commands are created once per instance and stored as dependency property
        /// values. They forward to AddTagsCommand and SetTargetAccountCommand, which stay null
        /// until a host assigns them. Each forward uses "?.", so nothing happens while the outer
        /// command is unset.
        /// </summary>
        public BankCardDetailGridView()
        {
            InitializeComponent();
            InnerSetTargetAccountCommand = new Telerik.Windows.Controls.DelegateCommand(OnInnerSetTargetAccountCommandExecute);
            InnerAddTagsCommand =new Telerik.Windows.Controls.DelegateCommand(OnInnerAddTagsCommandExecute);
        }

        /// <summary>
        /// The parameter is a menu item's CommandParameter. The header "添加记录行标签" passes the
        /// selection itself, and the column keys set by GridView_PreviewMouseDown pick one tag
        /// model from each selected row. A null parameter, an empty selection or a key that matches
        /// no case does nothing. A selected row that is not a BankCardFormDetailsModel is skipped.
        /// A row whose tag model was never set adds a null entry, because the value is added
        /// without a check.
        /// </summary>
        private void OnInnerAddTagsCommandExecute(object obj)
        {
            if (obj != null)
            {
                // Returning on an empty selection means the host never receives an empty
                // collection or list from this method.
                if (!radGridView.SelectedItems.Any()) return;
                switch (obj.ToString())
                {
                    // This case passes radGridView.SelectedItems directly rather than building a
                    // list, so the host receives whole row objects instead of tag models.
                    case "添加记录行标签":
                        AddTagsCommand?.Execute(radGridView.SelectedItems);
                        break;
                    // "MasterAccount" is the key that the mouse-down handler puts on the add-tag
                    // item for the "交易主账号" column. Each row gives the MasterBankCardTagModel that
                    // LoadMasterBankCardTags assigned.
                    case "MasterAccount":
                        List<BankCardFormCardTagModel> cards = new List<BankCardFormCardTagModel> { };
                        foreach (var item in radGridView.SelectedItems)
                        {
                            BankCardFormDetailsModel model = item as BankCardFormDetailsModel;
                            if (model != null)
                            {
                                cards.Add(model.MasterBankCardTagModel);
                            }
                        }

                        AddTagsCommand?.Execute(cards);
                        break;
                    // "AccountName" comes from the "账户名称" column. Each row gives the
                    // PersonTagModel that LoadPersonTags assigned.
                    case "AccountName":
                        List<BankCardFormPersonTagModel> persons = new List<BankCardFormPersonTagModel> { };
                        foreach (var item in radGridView.SelectedItems)
                        {
                            BankCardFormDetailsModel model = item as BankCardFormDetailsModel;
                            if (model != null)
                            {
                                persons.Add(model.PersonTagModel);
                            }
                        }

                        AddTagsCommand?.Execute(persons);
                        break;
                    // "OtherAccountNumber" comes from the "交易对手账卡号" column. Each row gives the
                    // OtherBankCardTagModel that LoadOtherBankCardTags assigned.
                    case "OtherAccountNumber":
                        List<BankCardFormCardTagModel> otherCards = new List<BankCardFormCardTagModel> { };
                        foreach (var item in radGridView.SelectedItems)
                        {
                            BankCardFormDetailsModel model = item as BankCardFormDetailsModel;
                            if (model != null)
                            {
                                otherCards.Add(model.OtherBankCardTagModel);
                            }
                        }

                        AddTagsCommand?.Execute(otherCards);
                        break;
                    // "OtherAccountName" comes from the "对手账户名称" column. Each row gives the
                    // OtherPersonTagModel that LoadOtherPersonTags assigned.
                    case "OtherAccountName":
                        List<BankCardFormPersonTagModel> otherPersons = new List<BankCardFormPersonTagModel> { };
                        foreach (var item in radGridView.SelectedItems)
                        {
                            BankCardFormDetailsModel model = item as BankCardFormDetailsModel;
                            if (model != null)
                            {
                                otherPersons.Add(model.OtherPersonTagModel);
                            }
                        }

                        AddTagsCommand?.Execute(otherPersons);
                        break;
                }
            }
        }

        /// <summary>
        /// The parameter is passed on unchanged. It is the account string that the mouse-down
        /// handler stored on the "设置为目标账号" item: MasterAccount or OtherAccountNumber, depending on
        /// the column that was clicked.
        /// </summary>
        private void OnInnerSetTargetAccountCommandExecute(object obj)
        {
            SetTargetAccountCommand?.Execute(obj);
        }

        /// <summary>
        /// Both command pairs default to null. The outer commands are the host's entry points, and
        /// the Inner ones are filled in by the constructor.
        /// </summary>
        public static readonly DependencyProperty InnerAddTagsCommandProperty = DependencyProperty.Register("InnerAddTagsCommand", typeof(ICommand), typeof(BankCardDetailGridView), new PropertyMetadata(null));
        public static readonly DependencyProperty AddTagsCommandProperty = DependencyProperty.Register("AddTagsCommand", typeof(ICommand), typeof(BankCardDetailGridView), new PropertyMetadata(null));

        public static readonly DependencyProperty InnerSetTargetAccountCommandProperty = DependencyProperty.Register("InnerSetTargetAccountCommand", typeof(ICommand), typeof(BankCardDetailGridView), new PropertyMetadata(null));
        public static readonly DependencyProperty SetTargetAccountCommandProperty = DependencyProperty.Register("SetTargetAccountCommand", typeof(ICommand), typeof(BankCardDetailGridView), new PropertyMetadata(null));

        /// <summary>
        /// AllowSetTarget defaults to false. GridView_PreviewMouseDown reads it to show or hide the
        /// set-target item, and gridData_CellLoaded reads it to strip menus from the two account
        /// columns.
        /// </summary>
        public static readonly DependencyProperty AllowSetTargetProperty = DependencyProperty.Register("AllowSetTarget", typeof(bool), typeof(BankCardDetailGridView), new PropertyMetadata(false));
        public static readonly DependencyProperty AllowSetTagsProperty = DependencyProperty.Register("AllowSetTags", typeof(bool), typeof(BankCardDetailGridView), new PropertyMetadata(false));

        public ICommand InnerAddTagsCommand
        {
            get { return (ICommand)GetValue(InnerAddTagsCommandProperty); }
            set { base.SetValue(InnerAddTagsCommandProperty, value); }
        }

        public ICommand AddTagsCommand
        {
            get { return (ICommand)GetValue(AddTagsCommandProperty); }
            set { SetValue(AddTagsCommandProperty, value); }
        }

        public ICommand InnerSetTargetAccountCommand
        {
            get { return (ICommand)GetValue(InnerSetTargetAccountCommandProperty); }
            set { base.SetValue(InnerSetTargetAccountCommandProperty, value); }
        }

        public ICommand SetTargetAccountCommand
        {
            get { return (ICommand)GetValue(SetTargetAccountCommandProperty); }
            set { SetValue(SetTargetAccountCommandProperty, value); }
        }

        public bool AllowSetTarget
        {
            get { return (bool)GetValue(AllowSetTargetProperty); }
            set { base.SetValue(AllowSetTargetProperty, value); }
        }

        public bool AllowSetTags
        {
            get { return (bool)GetValue(AllowSetTagsProperty); }
            set { SetValue(AllowSetTagsProperty, value); }
        }
        /// <summary>
        /// SourceChanged runs when a new value is stored. Under WPF's usual change detection,
        /// setting the same list instance again does not run it, so the tag and archive lookups are
        /// not repeated.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(IList<BankCardFormDetailsModel>), typeof(BankCardDetailGridView), new PropertyMetadata(null, SourceChanged));
        public IList<BankCardFormDetailsModel> Source { get => (IList<BankCardFormDetailsModel>)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        /// <summary>
        /// Exports what the grid currently holds. Each early return shows a message through
        /// ToolDialog instead of raising an error.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dataItems = this.radGridView?.Items;
            if (dataItems == null)
            {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }

            // Cast throws InvalidCastException if any grid item is not a BankCardFormDetailsModel,
            // and this handler does not catch it.
            var list = dataItems.Cast<BankCardFormDetailsModel>().ToList();
            if (list == null)
            {
                ToolDialog.ShowInfo("表格数据异常，不能导出");
                return;
            }

            var gridColumns = this.radGridView?.Columns;
            if (gridColumns == null)
            {
                ToolDialog.ShowInfo("没有数据，不能导出");
                return;
            }


            var outForm = new FormOutputModel<BankCardFormDetailsModel>();

            // Each key is a column header text and each value is a regex pattern. The whole
            // dictionary goes to OutputForm together with the columns and rows.
            Dictionary<string, string> regs = new Dictionary<string, string>();
            // The pattern has no anchors and takes two digits per part, so "09:05:30" matches and
            // so does the time part inside a longer string.
            regs.Add("交易时间", "(\\d{2}):(\\d{2}):(\\d{2})");
            // The four year alternatives together accept any four digits except "0000". Months 01,
            // 03, 05, 07, 08, 10 and 12 allow days up to 31, months 04, 06, 09 and 11 allow up to
            // 30, and February allows 01 to 28. So "2023-04-30" matches, while "2023-04-31" and
            // "2024-02-29" do not.
            regs.Add("交易日期", "([0-9]{3}[1-9]|[0-9]{2}[1-9][0-9]{1}|[0-9]{1}[1-9][0-9]{2}|[1-9][0-9]{3})-(((0[13578]|1[02])-(0[1-9]|[12][0-9]|3[01]))|((0[469]|11)-(0[1-9]|[12][0-9]|30))|(02-(0[1-9]|[1][0-9]|2[0-8])))");
            // Shared by all amount columns. An optional sign is followed by one or more digits,
            // then an optional one- or two-digit fraction after a dot. For example, "-1250.5" fits.
            string amonutReg = "([\\-\\+]?\\d+(\\.[0-9]{1,2})?)";
            // The same amountReg string serves all five amount headers, so a change to the pattern
            // applies to all of them.
            regs.Add("交易金额", amonutReg);
            regs.Add("交易余额", amonutReg);
            regs.Add("对方交易余额", amonutReg);
            regs.Add("折美元交易金额", amonutReg);
            regs.Add("折人民币交易金额", amonutReg);
            outForm.OutputForm(gridColumns, list, "资金", regs);
        }

        /// <summary>
        /// This is a static callback, so it works only on the new list. A null value, or a value
        /// that is not an IList of BankCardFormDetailsModel, is ignored. It starts five independent
        /// background tasks and returns before any of them finishes. The row models are then
        /// updated from thread-pool threads while the grid may already be showing them.
        /// </summary>
        private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                object value = e.NewValue;
                if (value is IList<BankCardFormDetailsModel> models)
                {
                    if (models != null)
                    {
                        // Only the first row's TaskId is used. All row Ids are sent in one
                        // GetTagsByTagValues call. Unlike the four Load methods, this task does
                        // not check the TaskId for null or empty before the call.
                        Task.Factory.StartNew(() =>
                        {
                            var first = models.FirstOrDefault();
                            if (first != null)
                            {
                                string taskId = first.TaskId;
                                List<Miverio.IA.Client.Controls.ObjectCustomTagModel> tags = CustomTagClient.Instance.GetTagsByTagValues(taskId,
                                    models.Select(t => t.Id).ToList());
                                if (tags != null && tags.Count > 0)
                                {
                                    foreach (BankCardFormDetailsModel model in models)
                                    {
                                        // This is a linear search for each row, so n rows and m
                                        // returned tags cost about n×m comparisons. A row with no
                                        // matching tagValue keeps its current TagValue and
                                        // TagObject.
                                        Miverio.IA.Client.Controls.ObjectCustomTagModel tag = tags.FirstOrDefault(t => t.tagValue == model.Id);
                                        if (tag != null)
                                        {
                                            model.TagValue = model.Id;
                                            // The ObservableCollection constructor copies the
                                            // items of tag.Tags into a new collection, so adding
                                            // to or removing from this collection does not change
                                            // tag.Tags.
                                            model.TagObject = new Miverio.IA.Client.Controls.TagsModel()
                                            {
                                                Tags = new ObservableCollection<Miverio.IA.Client.Controls.CustomTagModel>(tag.Tags)
                                            };
                                        }
                                    }
                                }
                            }
                        });

                        // These four calls run whether or not the tag task finds anything. Each
                        // one returns at once on an empty list or an empty first TaskId, and
                        // otherwise starts its own task.
                        LoadMasterBankCardTags(models);
                        LoadOtherBankCardTags(models);
                        LoadPersonTags(models);
                        LoadOtherPersonTags(models);

                    }
                }
            }

        }

        /// <summary>
        /// Only a right-button press changes anything. The row under the pointer is selected, and
        /// then the clicked column's header decides which menu items are visible and what
        /// CommandParameter they hold. The items are identified only by their Header text, "添加对象标签"
        /// or "设置为目标账号". Any exception is logged and swallowed, so the menu can be left partly
        /// updated.
        /// </summary>
        private void GridView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var grid = sender as HGridView;
                if (grid == null)
                {
                    return;
                }

                if (e.RightButton.Equals(MouseButtonState.Pressed))
                {
                    // The point is taken relative to this control, which is also the element that
                    // HitTestFirstItem is called on.
                    Point p = e.GetPosition(this);
                    var cell = this.HitTestFirstItem<GridViewCell>(p);
                    var ele = e.OriginalSource as FrameworkElement;
                    if (ele == null) return;
                    var row = ele.ParentOfType<GridViewRow>();
                    if (row != null)
                    {
                        // A press on an unselected row replaces the selection with that single
                        // row. A press on a row that is already part of a multi-selection keeps
                        // the whole selection, so the commands act on every selected row.
                        if (!row.IsSelected)
                        {
                            grid.SelectedItems.Clear();
                            row.IsSelected = true;
                        }
                    }
                    else
                    {
                        // When the press hits no row, every item is collapsed. Each menu entry
                        // must be a MenuItem; any other entry casts to null and throws, and the
                        // catch below handles that.
                        if (grid.ContextMenu.Visibility == Visibility.Visible)
                        {
                            foreach (var t in grid.ContextMenu.Items)
                            {
                                (t as MenuItem).Visibility = Visibility.Collapsed;
                            }
                        }
                    }

                    if (cell != null && cell.Column != null)
                    {
                        BankCardFormDetailsModel model = cell.DataContext as BankCardFormDetailsModel;


                        {
                            switch (cell.Column.Header as string)
                            {
                                // If IsSourceInOpenAccount is true, only the add-tag item can
                                // show, and only when MasterAccount is non-empty. If it is false,
                                // the add-tag item hides and every other item shows. Example:
                                // IsSourceInOpenAccount true, MasterAccount "" and AllowSetTarget
                                // true leave only the set-target item visible.
                                case "交易主账号":
                                    {
                                        if (model == null) break;
                                        foreach (var t in grid.ContextMenu.Items)
                                        {
                                            MenuItem item = t as MenuItem;
                                            if (model.IsSourceInOpenAccount)
                                            {
                                                if (item.Header.ToString() == "添加对象标签" && !String.IsNullOrEmpty(model.MasterAccount))
                                                {
                                                    item.Visibility = Visibility.Visible;
                                                    item.CommandParameter = "MasterAccount";
                                                }
                                                else
                                                {
                                                    item.Visibility = Visibility.Collapsed;
                                                }
                                            }
                                            else
                                            {
                                                if (item.Header.ToString() == "添加对象标签")
                                                {
                                                    item.Visibility = Visibility.Collapsed;
                                                }
                                                else
                                                {
                                                    item.Visibility = Visibility.Visible;
                                                }
                                            }


                                            // This check runs after the branch above, so for the
                                            // set-target item it overrides whatever visibility
                                            // that branch set. The parameter is always refreshed
                                            // to this row's MasterAccount.
                                            if (item.Header.ToString() == "设置为目标账号")
                                            {
                                                item.Visibility = AllowSetTarget ? Visibility.Visible : Visibility.Collapsed;
                                                item.CommandParameter = model?.MasterAccount;
                                            }


                                        }
                                    }
                                    break;
                                case "账户名称":
                                    {
                                        if (model == null) break;
                                        foreach (var t in grid.ContextMenu.Items)
                                        {
                                            MenuItem item = t as MenuItem;

                                            // Unlike the account columns, this case never looks at
                                            // AllowSetTarget, and the set-target item stays hidden
                                            // because this column supplies no account number.
                                            if (model.IsSourceInOpenAccount)
                                            {
                                                if (item.Header.ToString() == "添加对象标签" && !String.IsNullOrEmpty(model.AccountName))
                                                {
                                                    item.Visibility = Visibility.Visible;
                                                    item.CommandParameter = "AccountName";
                                                }
                                                else
                                                {
                                                    item.Visibility = Visibility.Collapsed;
                                                }
                                            }
                                            else
                                            {
                                                // If the row is not in an open account, both the
                                                // add-tag and set-target items hide and every other
                                                // item shows.
                                                if (item.Header.ToString() == "添加对象标签" || item.Header.ToString() == "设置为目标账号")
                                                {
                                                    item.Visibility = Visibility.Collapsed;
                                                }
                                                else
                                                {
                                                    item.Visibility = Visibility.Visible;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // This case does not check IsSourceInOpenAccount. The add-tag item
                                // shows whenever OtherAccountNumber is non-empty, and every other
                                // item is collapsed. The set-target item is then decided only by
                                // AllowSetTarget, so no other items can show here, unlike on the
                                // master account column.
                                case "交易对手账卡号":
                                    {
                                        if (model == null) break;
                                        foreach (var t in grid.ContextMenu.Items)
                                        {
                                            MenuItem item = t as MenuItem;
                                            if (item.Header.ToString() == "添加对象标签" && !String.IsNullOrEmpty(model.OtherAccountNumber))
                                            {
                                                item.Visibility = Visibility.Visible;
                                                item.CommandParameter = "OtherAccountNumber";
                                            }
                                            else
                                            {
                                                item.Visibility = Visibility.Collapsed;
                                            }

                                            if (item.Header.ToString() == "设置为目标账号")
                                            {
                                                item.Visibility = AllowSetTarget ? Visibility.Visible : Visibility.Collapsed;
                                                item.CommandParameter = model?.OtherAccountNumber;
                                            }

                                        }
                                    }
                                    break;
                                // This case is gated on IsOtherInPerson instead of
                                // IsSourceInOpenAccount, and otherwise follows the same pattern as
                                // the "账户名称" case, keyed to OtherAccountName.
                                case "对手账户名称":
                                    {
                                        if (model == null) break;
                                        foreach (var t in grid.ContextMenu.Items)
                                        {
                                            MenuItem item = t as MenuItem;
                                            if (model.IsOtherInPerson)
                                            {
                                                if (item.Header.ToString() == "添加对象标签" && !String.IsNullOrEmpty(model.OtherAccountName))
                                                {
                                                    item.Visibility = Visibility.Visible;
                                                    item.CommandParameter = "OtherAccountName";
                                                }
                                                else
                                                {
                                                    item.Visibility = Visibility.Collapsed;
                                                }
                                            }
                                            else
                                            {
                                                if (item.Header.ToString() == "添加对象标签" || item.Header.ToString() == "设置为目标账号")
                                                {
                                                    item.Visibility = Visibility.Collapsed;
                                                }
                                                else
                                                {
                                                    item.Visibility = Visibility.Visible;
                                                }
                                            }

                                        }
                                    }
                                    break;
                                // For every other column, the tagging and set-target items hide
                                // and the remaining items show. This case runs even when the
                                // cell's DataContext is not a row model.
                                default:
                                    {
                                        foreach (var t in grid.ContextMenu.Items)
                                        {
                                            MenuItem item = t as MenuItem;
                                            if (item.Header.ToString() == "添加对象标签")
                                            {
                                                item.Visibility = Visibility.Collapsed;
                                            }
                                            else if (item.Header.ToString() == "设置为目标账号")
                                            {
                                                item.Visibility = Visibility.Collapsed;
                                            }
                                            else
                                            {
                                                item.Visibility = Visibility.Visible;
                                            }

                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // The same collapse as for a press outside any row: with no cell, or a
                        // cell without a column, the menu is emptied.
                        if (grid.ContextMenu.Visibility == Visibility.Visible)
                        {
                            foreach (var t in grid.ContextMenu.Items)
                            {
                                (t as MenuItem).Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // CatchAndLog records the exception and the handler returns normally, so a failure
                // while setting up the menu does not reach the caller.
                ex.CatchAndLog();
            }
        }

        //移除交易主账号列，对手账户列的对象标记菜单
        private void gridData_CellLoaded(object sender, Telerik.Windows.Controls.GridView.CellEventArgs e)
        {
            // This is checked when each cell loads, so a later change to AllowSetTarget affects
            // only cells that load after the change. Only cells of the two account columns whose
            // Content is a Grid lose their own ContextMenu. The grid's context menu is not changed
            // here.
            if (!AllowSetTarget)
            {
                var cell = e.Cell as Telerik.Windows.Controls.GridView.GridViewCell;
                if (cell != null)
                {
                    string header = cell.Column.Header.ToString();
                    if (header == "交易主账号" || header == "交易对手账卡号")
                    {
                        var control = cell.Content as Grid;
                        if (control != null)
                        {
                            control.ContextMenu = null;
                            control.ContextMenu = null;
                        }
                    }
                }
            }
        }




        /// <summary>
        /// The account list is made unique before one GetBankCardArchives call. Then every row
        /// whose MasterAccount equals a returned card's AccountNumber, by ordinal string equality,
        /// gets a new BankCardFormCardTagModel. Example: rows with accounts A, A and B send [A, B].
        /// If only A comes back, both A rows get separate instances carrying the same Id, and the B
        /// row keeps its current value. When two archives share an account number, the later one
        /// wins.
        /// </summary>
        private static void LoadMasterBankCardTags(IList<BankCardFormDetailsModel> models)
        {
            if (models == null)
                return;
            if (models.Count == 0)
                return;
            // The first row's TaskId stands for the whole list. An empty value stops the method
            // before any task starts.
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
                return;
            // Distinct keeps null or empty account values, and they are sent in the list as they
            // are. Archives with an empty AccountNumber are skipped below, so they never match
            // such rows.
            var cards = models.Select(t => t.MasterAccount).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                var modelCards = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (modelCards != null)
                {
                    foreach (var card in modelCards)
                    {
                        if (!string.IsNullOrEmpty(card.AccountNumber))
                        {
                            foreach (var model in models)
                            {
                                if (model.MasterAccount == card.AccountNumber)
                                {
                                    BankCardFormCardTagModel tagModel =
                                        new BankCardFormCardTagModel()
                                        {
                                            Id = card.Id,
                                            Account = card.AccountNumber,
                                            TaskId = taskId,
                                        };
                                    model.MasterBankCardTagModel = tagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This mirrors LoadMasterBankCardTags, keyed on OtherAccountNumber and filling
        /// OtherBankCardTagModel. Its own task runs alongside the others, so the two card loads may
        /// finish in either order.
        /// </summary>
        private static void LoadOtherBankCardTags(IList<BankCardFormDetailsModel> models)
        {
            if (models == null)
                return;
            if (models.Count == 0)
                return;
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
                return;
            var cards = models.Select(t => t.OtherAccountNumber).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                var modelCards = RelationshipServiceProxy.Instance.GetBankCardArchives(taskId, cards);
                if (modelCards != null)
                {
                    foreach (var card in modelCards)
                    {
                        if (!string.IsNullOrEmpty(card.AccountNumber))
                        {
                            foreach (var model in models)
                            {
                                if (model.OtherAccountNumber == card.AccountNumber)
                                {
                                    BankCardFormCardTagModel tagModel =
                                        new BankCardFormCardTagModel()
                                        {
                                            Id = card.Id,
                                            Account = card.AccountNumber,
                                            TaskId = taskId,
                                        };
                                    model.OtherBankCardTagModel = tagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Persons are matched only by name, with ordinal equality against AccountName. Two archive
        /// entries with the same Name both get assigned in turn, and the later one stays on every
        /// row with that name.
        /// </summary>
        private static void LoadPersonTags(IList<BankCardFormDetailsModel> models)
        {
            if (models == null)
                return;
            if (models.Count == 0)
                return;
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
                return;
            var personNames = models.Select(t => t.AccountName).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                // An empty Name in the results is skipped, so rows with an empty AccountName never
                // receive a PersonTagModel from this lookup.
                var modelPersons = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (modelPersons != null)
                {
                    foreach (var person in modelPersons)
                    {
                        if (!string.IsNullOrEmpty(person.Name))
                        {
                            foreach (var model in models)
                            {
                                if (model.AccountName == person.Name)
                                {
                                    BankCardFormPersonTagModel tagModel =
                                        new BankCardFormPersonTagModel()
                                        {
                                            Id = person.Id,
                                            PersonName = person.Name,
                                            TaskId = taskId,
                                        };
                                    model.PersonTagModel = tagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This mirrors LoadPersonTags, keyed on OtherAccountName and filling OtherPersonTagModel.
        /// It has the same rule for duplicate names: the last matching archive entry stays on the
        /// row.
        /// </summary>
        private static void LoadOtherPersonTags(IList<BankCardFormDetailsModel> models)
        {
            if (models == null)
                return;
            if (models.Count == 0)
                return;
            string taskId = models.First().TaskId;
            if (string.IsNullOrEmpty(taskId))
                return;
            var personNames = models.Select(t => t.OtherAccountName).Distinct().ToList();
            Task.Factory.StartNew(() =>
            {
                // This is a separate GetPersonArchives call with its own name list. A name that
                // appears as both account name and counterpart name is looked up once by each
                // method.
                var modelPersons = RelationshipServiceProxy.Instance.GetPersonArchives(taskId, personNames);
                if (modelPersons != null)
                {
                    foreach (var person in modelPersons)
                    {
                        if (!string.IsNullOrEmpty(person.Name))
                        {
                            foreach (var model in models)
                            {
                                if (model.OtherAccountName == person.Name)
                                {
                                    BankCardFormPersonTagModel tagModel =
                                        new BankCardFormPersonTagModel()
                                        {
                                            Id = person.Id,
                                            PersonName = person.Name,
                                            TaskId = taskId,
                                        };
                                    model.OtherPersonTagModel = tagModel;
                                }
                            }
                        }
                    }
                }
            });
        }

    }
}
