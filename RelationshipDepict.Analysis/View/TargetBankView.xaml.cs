/*
 * Shows a task's bank cards as a tree of card holders with checkable card nodes, plus a grid of
 * the transactions for whichever cards are checked. The view model loads holders, cards and all
 * their transactions on a background task, then publishes the tree and the first detail rows on
 * the UI thread. Later checkbox clicks in the view only re-filter the cached transactions locally
 * and make no service call. Deleting, binding a person and marking a target account each call the
 * service, publish an event and then reload the tree. GetTargetBankCardList must run first,
 * because it stores the task id that every later call uses.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// TargetBankView.xaml 的交互逻辑
    /// </summary>
    public partial class TargetBankView : UserControl
    {
        public TargetBankView()
        {
            InitializeComponent();
        }

        private void treeBank_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Every handler here does nothing when the DataContext is not a TargetBankViewModel.
            // That covers the moments before the view is registered and after disposal.
            var viewModel = this.DataContext as TargetBankViewModel;
            if (viewModel == null)
            {
                return;
            }

            var sourceElement = e.OriginalSource as FrameworkElement;
            if (sourceElement == null)
            {
                e.Handled = true;
                return;
            }

            // The right-click can land on any inner element of a row, so the code walks up the
            // tree to the owning RadTreeViewItem. When there is no row, or the row is not a
            // TargetModel, the menu is suppressed.
            var clickedItem = sourceElement.ParentOfType<RadTreeViewItem>();
            if (clickedItem == null)
            {
                e.Handled = true;
                return;
            }

            var selectTarget = clickedItem.DataContext as TargetModel;
            if (selectTarget == null)
            {
                e.Handled = true;
                return;
            }

            //选中当前右击节点
            selectTarget.IsChecked = true;
            clickedItem.IsSelected = true;
            // A right-click also checks the node, so the detail grid is rebuilt for every checked
            // card and the menu acts on what the user sees.
            viewModel.GetBankCardsDetails(viewModel.GetSelectedBankCards());

            mtRelation.Visibility = Visibility.Visible;
            //右键单击是，如果勾选了多于一个用户，则不显示关联操作
            if (selectTarget.IsUsed || viewModel.BankTargetList.Sum(T => T.Children.Count(C => C.IsChecked)) > 1)
            {
                mtRelation.Visibility = Visibility.Collapsed;
            }
        }

       /// <summary>
        /// 节点点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeBank_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = this.DataContext as TargetBankViewModel;
            if (viewModel != null)
            {
                var sourceElement = e.OriginalSource as FrameworkElement;
                if (sourceElement == null)
                {
                    e.Handled = true;
                    return;
                }


                // A click inside a checkbox is marked handled, which stops the default toggle. Any
                // checkbox other than the one whose content is "全部" falls through to the row
                // toggle below.
                var clickedCheckBox = sourceElement.ParentOfType<CheckBox>();
                if (clickedCheckBox != null)
                {
                    e.Handled = true;
                    if (clickedCheckBox.Content != null && clickedCheckBox.Content.ToString() == "全部")
                    {
                        // Clicking "全部" flips the view model flag and copies it onto each
                        // top-level holder node. The grid is then rebuilt from whatever cards end
                        // up checked.
                        viewModel.IsAllChecked = !viewModel.IsAllChecked;
                        foreach (var item in viewModel.BankTargetList)
                        {
                            item.IsChecked = viewModel.IsAllChecked;
                        }

                        viewModel.GetBankCardsDetails(viewModel.GetSelectedBankCards());
                        return;
                    }
                }
                else
                {
                    // Clicks on the expander toggle or a scrollbar thumb return without setting
                    // Handled, so expanding, collapsing and scrolling keep working.
                    var toggleButton = sourceElement.ParentOfType<ToggleButton>();
                    if (toggleButton != null)
                    {
                        return;
                    }

                    var thumb = sourceElement.ParentOfType<Thumb>();
                    if (thumb != null)
                    {
                        return;
                    }

                }

                var clickedItem = sourceElement.ParentOfType<RadTreeViewItem>();
                if (clickedItem == null)
                {
                    e.Handled = true;
                    return;
                }

                var selectTarget = clickedItem.DataContext as TargetModel;
                if (selectTarget == null)
                {
                    e.Handled = true;
                    return;
                }

                // A left click anywhere on a row flips its check state, whether it is a holder or
                // a card.
                selectTarget.IsChecked = !selectTarget.IsChecked;
                treeBank.BringItemIntoView(treeBank.SelectedItem, new Point(0, 50));

                // The flag is recomputed from card counts. For example, with two holders of 3 and
                // 2 cards, allCount is 5, and it becomes true only when all 5 cards are checked.
                int allCount = viewModel.BankTargetList.SelectMany(T => T.Children).Count();
                var selectCards = viewModel.GetSelectedBankCards();
                if (selectCards != null && selectCards.Count == allCount)
                {
                    viewModel.IsAllChecked = true;
                }
                else
                {
                    viewModel.IsAllChecked = false;
                }

                viewModel.GetBankCardsDetails(selectCards);
            }
        }

        private void MtDelete_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as TargetBankViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The current checked card numbers are passed as the list to delete. An empty list
            // makes the view model show an alert instead of deleting.
            viewModel.DeleteBankCardDetailsCommandExecute(viewModel.GetSelectedBankCards());
        }

        private void MtRelation_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as TargetBankViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Binding uses the first checked card found. The context menu hides this item unless
            // exactly one card is checked.
            viewModel.BindingPersonFromBandCard(viewModel.GetSelectedTargetModel());
        }

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizes are ignored until the control is loaded. After that the tree is kept 10
            // pixels narrower than the surrounding border.
            if (this.IsLoaded)
            {
                treeBank.Width = e.NewSize.Width - 10;
            }
        }
    }

    //目标账户-银行账户
    [RegisterViewModelUrl(typeof(TargetBankView), "TargetBankViewModel", false)]
    public class TargetBankViewModel : HViewModelBase
    {
        /// <summary>
        /// Set only by GetTargetBankCardList and read by every service call in this class. Until
        /// that method has run it is null.
        /// </summary>
        private string TaskId;

        private ObservableCollection<TargetModel> _BankTargetList = new ObservableCollection<TargetModel>();

        public ObservableCollection<TargetModel> BankTargetList
        {
            get { return _BankTargetList; }
            set
            {
                _BankTargetList = value;
                OnPropertyChanged("BankTargetList");
            }
        }


        /// <summary>
        /// Holds every transaction for all loaded cards, sorted by trade date. GetBankCardsDetails
        /// filters this cached list locally, so the cache must be loaded before checkbox clicks can
        /// show anything.
        /// </summary>
        private List<BankCardFormDetailsModel> BankCardFormDetails = new List<BankCardFormDetailsModel>();

       

        /// <summary>
        /// Starts true, matching the initial state where the grid shows the details for all cards.
        /// </summary>
        private bool isAllChecked = true;

        public bool IsAllChecked
        {
            get { return isAllChecked; }
            set
            {
                isAllChecked = value;
                OnPropertyChanged("IsAllChecked");
            }
        }



        private ObservableCollection<BankCardFormDetailsModel> _BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>();

        public ObservableCollection<BankCardFormDetailsModel> BankCardDetailsList
        {
            get { return _BankCardDetailsList; }
            set
            {
                _BankCardDetailsList = value;
                OnPropertyChanged("BankCardDetailsList");
            }
        }

        private string _BankTabName = "目标账户";
        public string BankTabName
        {
            get { return _BankTabName; }
            set
            {
                _BankTabName = value;
                OnPropertyChanged("BankTabName");
            }
        }

        public DelegateCommand SetTargetAccountCommand { get; set; }

        public DelegateCommand AddTagsCommand { get; set; }

        public TargetBankViewModel()
        {
            // Only SetTargetAccountCommand is created here.
            SetTargetAccountCommand = new DelegateCommand(SetTargetAccountCommandExecute);
        }

        private void SetTargetAccountCommandExecute(object obj)
        {
            // The command parameter is expected to be the card number, and its ToString result is
            // sent to the service.
            string number = obj.ToString();
            if (RelationshipServiceProxy.Instance.SetToTargetBankAccount(TaskId, number))
            {
                // Passing false reloads the tree but keeps the current detail grid. On success,
                // the event that follows carries the element kind "BankCard" and the number.
                GetTargetBankCardList(TaskId, false);

                MessageEventBus.Instance.Publish(MessageTokens.AddTargetEvent, this, new MessageEventArgs() { Argument = new object[] { "BankCard", number } });
            }
        }

        public void GetTargetBankCardList(string taskid, bool isRefDetail = true)
        {
            TaskId = taskid;

            // The service calls run on a thread-pool task. The method returns before any data is
            // loaded, and IsBusy covers the wait.
            Task.Run(() =>
              {
                  IsBusy = true;
                  try
                  {
                      List<string> allSearchCards = new List<string>();

                      List<TargetModel> nodelist = new List<TargetModel>();

                      var items = RelationshipServiceProxy.Instance.GetBankCardUsers(TaskId);

                      TargetModel computerNode = null;
                      // Builds one holder node per returned user, with that user's cards as
                      // children. ElementNO holds the person name, and it stays null when the
                      // service returns no name.
                      foreach (var item in items)
                      {
                          bool isusercard = false;
                          TargetModel node = new TargetModel()
                          {
                              TargetName = item.PersonName,
                              ElementNO = item.PersonName,
                              IsShowCheckBox = true,
                              Icon = item.PersonIcon,
                              Photo = item.PersonPhoto,
                              PersonId = item.PersonId,
                              IsUsed = true,
                              Children = new ObservableCollection<TargetModel>()
                          };



                          // Holders with no cards get no node at all.
                          if (item.CardList.Count > 0)
                          {
                              foreach (var sitem in item.CardList)
                              {
                                  // Every card number is collected for the detail query and the
                                  // tab count, whichever node it ends up under.
                                  allSearchCards.Add(sitem.Number);
                                  TargetModel snode = new TargetModel()
                                  {
                                      TargetName = sitem.Number.ToString(),
                                      ElementNO = sitem.Number.ToString(),
                                      DefaultPhotoPath = "bankcard_default_18x18",
                                  };


                                  // A card whose holder is not its actual user gets the "missing"
                                  // icon only when the holder has no name. A card with an actual
                                  // user is marked IsUsed, which also hides the relation menu item
                                  // for it.
                                  if (!sitem.IsActualUser)
                                  {
                                      if (node.ElementNO == null)
                                      {
                                          snode.DefaultPhotoPath = "bankcard_default_miss_18x18";
                                      }
                                  }
                                  else
                                  {
                                      isusercard = true;
                                      snode.IsUsed = true;
                                  }


                                  snode.Parent = node;
                                  node.Children.Add(snode);
                              }

                              // A holder with an empty name is labelled "未知" and held back, so it
                              // can be appended after all named holders. Only the last such holder
                              // is kept.
                              if (string.IsNullOrEmpty(item.PersonName))
                              {
                                  node.TargetName = "未知";
                                  node.Icon = "gbankcard";

                                  computerNode = node;
                              }
                              else if (isusercard)
                              {
                                  // A named holder that owns at least one actual-user card falls
                                  // back to the "man" icon when the service gave none.
                                  node.Icon = node.Icon ?? "man";
                              }
                              else
                              {
                                  if (node.ElementNO == null)
                                  {
                                      node.DefaultPhotoPath = "bankcard_default_miss_18x18";
                                  }
                                  else
                                  {
                                      node.DefaultPhotoPath = "bankcard_default_18x18";
                                  }
                              }

                              // The card count is appended to the label. For example, a holder
                              // "Li" with 3 cards is shown as "Li(3)".
                              node.TargetName += string.Format("({0})", item.CardList.Count);

                              // Nodes with an empty ElementNO are left out here. The unnamed
                              // holder only reaches the list through the append below.
                              if (!string.IsNullOrEmpty(node.ElementNO))
                              {
                                  nodelist.Add(node);
                              }
                          }
                      }

                      if (computerNode != null)
                      {
                          nodelist.Add(computerNode);
                      }

                      //获取详情
                      var detailsSearch = new BankCardDetailsSearchDto()
                      {
                          TaskId = TaskId,
                          AccountList = allSearchCards,
                          ShowPersonSource=true,
                          
                      };

                      // Transactions are fetched for all collected cards in one call and sorted by
                      // trade date. That sort order carries over into every filtered view of the
                      // cache.
                      var temps = RelationshipServiceProxy.Instance.GetBankCardDetailsByFilter(detailsSearch).OrderBy(p => p.TradeDate);

                      BankCardFormDetails = AutoMapperHelper.MapToList<BankCardFormDetailsModel>(temps);

                      // Both collections are bound to the UI, so they are replaced on the UI
                      // thread. When isRefDetail is true, the grid is reset to at most the first
                      // 100000 transactions of all cards.
                      Telerik.Windows.Controls.ViewModelBase.InvokeOnUIThread(() =>
                      {

                          BankTargetList = new ObservableCollection<TargetModel>(nodelist);


                          if (isRefDetail)
                          {
                              BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(BankCardFormDetails.Take(100000));
                          }
                      });

                      // The label and its count go on separate lines. For example, 7 cards gives
                      // "目标账户", a line break, then "(7)".
                      BankTabName = $"目标账户{Environment.NewLine}({allSearchCards.Count})";
                  }
                  catch (Exception ex)
                  {
                      // Any service or mapping failure is shown to the user, and the finally block
                      // always clears IsBusy.
                      ExceptionHelper.Show(ex, "加载银行卡数据失败！");
                  }
                  finally
                  {
                      IsBusy = false;
                  }
              });
        }

        /// <summary>
        /// 获取勾选卡号
        /// </summary>
        /// <returns></returns>
        public List<string> GetSelectedBankCards()
        {
            // Only checked child nodes count. A child's TargetName is its card number, so the list
            // holds card numbers. Checked holder nodes contribute nothing.
            var selectCards = BankTargetList.SelectMany(T => T.Children.Where(C => C.IsChecked).Select(C => C.TargetName)).ToList();
          return selectCards;
        }

        /// <summary>
        /// 获取任意选中的银行卡账户
        /// </summary>
        /// <returns></returns>
        public TargetModel GetSelectedTargetModel()
        {
            // Returns null when no card is checked. With several checked cards it returns the
            // first in tree order.
            return BankTargetList.SelectMany(T => T.Children.Where(C => C.IsChecked)).FirstOrDefault();
        }

        /// <summary>
        /// 删除银行账户
        /// </summary>
        /// <param name="obj"></param>
        public void DeleteBankCardDetailsCommandExecute(object obj)
        {
            try
            {
                // Anything other than a non-empty List of strings only raises the alert.
                var cards = obj as List<string>;

                if (cards == null || cards.Count == 0)
                {
                    TORTAVIOMessageBox.Alert("请至少勾选一个账户");
                    return;
                }
                
                if (TORTAVIOMessageBox.Confirm("警告", $"是否删除勾选中的账户交易记录{Environment.NewLine}删除后不可恢复！"))
                {
                    IsBusy = true;

                    // The deletion runs on a background task after the user confirms. The refresh
                    // event and the full reload, including details, are sent back to the UI thread
                    // only once the service call has finished.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            RelationshipServiceProxy.Instance.DeleteBankBillByNumber(TaskId, cards);

                            Telerik.Windows.Controls.ViewModelBase.InvokeOnUIThread(() =>
                            {
                                // The event carries the type "DeleteDetail" and the deleted
                                // numbers. That lets other listeners drop the same records.
                                MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromImportData, this, new MessageEventArgs() { EventType = "DeleteDetail", Argument = new object[] { "BankCard", cards } });
                                GetTargetBankCardList(TaskId, true);
                            });
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.Show(ex);
                        }
                        finally
                        {
                            // This clears IsBusy for the background path. The outer catch only
                            // covers failures before the task starts.
                            IsBusy = false;
                        }
                    });
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// 绑定人员
        /// </summary>
        public void BindingPersonFromBandCard(object obj)
        {
            try
            {
                TargetModel select = obj as TargetModel;
                if (select != null)
                {
                    ObservableCollection<PersonDto> result = new ObservableCollection<PersonDto>();
                    // The selection window gets the empty result collection. Binding continues
                    // only if a person is in that collection once the call returns, and only the
                    // first person is used.
                    NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectPersonViewModel?localcache=false&selectedmult=false&sourcetype=phone&taskid=" + TaskId), null, result, false);

                    if (result.Count > 0)
                    {
                        var select_person = result[0];

                        // The card's archive record supplies the id for the new account element.
                        // Without that record, the binding is only logged, and nothing is saved or
                        // refreshed.
                        var bankcardinfo = RelationshipServiceProxy.Instance.GetBankCardInfoByNO(TaskId, select.TargetName);
                        if (bankcardinfo != null)
                        {
                            select_person.ElementList.Add(new ElementDto() { OperationType = 1, EType = Constant.ACCOUNT_ELEMENT_EType, EName = Constant.ACCOUNT_ELEMENT_EName, EValue = select.TargetName, IsArchives = 1, ETypeID = Constant.ACCOUNT_ELEMENT_ETypeID, EId = bankcardinfo.Id }); 

                            // The person gets the card as an account element and is marked as
                            // followed before being saved through the service.
                            select_person.IsFollow = 1;
                            RelationshipServiceProxy.Instance.SavePerson(select_person);

                            select.ActualUser = select_person.Name;
                            // The event carries the type "BingdingPerson" and a list of the card
                            // number, the person's id and the person's name. The tree and details
                            // are then fully reloaded.
                            MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromImportData, this, new MessageEventArgs() { EventType = "BingdingPerson", Argument = new object[] { "BankCard", new List<string> { select.TargetName, select_person.Id, select_person.Name } } });


                           GetTargetBankCardList(TaskId, true);
                           
                        }
                        else
                        {
                            LoggerHelper.LogLocalInfo("绑定人员失败，无法获取银行账户的档案信息。");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "绑定人员失败。");
            }
        }

        /// <summary>
        /// 获取明细数据
        /// </summary>
        /// <param name="list"></param>
        public void GetBankCardsDetails(List<string> list)
        {
            // A transaction matches when either its own account or its counterpart account is one
            // of the given numbers. An empty list therefore yields an empty grid, and the result
            // is capped at 100000 rows.
            var temps = BankCardFormDetails.Where(T => list.Contains(T.MasterAccount) || list.Contains(T.OtherAccountNumber));
            BankCardDetailsList = new ObservableCollection<BankCardFormDetailsModel>(temps.Take(100000));
        }

        protected override void Dispose(bool disposing)
        {
            // All collections are dropped before the base dispose. After this, the view's handlers
            // would find the tree null.
            BankCardDetailsList = null;
            BankCardFormDetails = null;
            BankTargetList = null;

            base.Dispose(disposing);
        }

      
    }
}
