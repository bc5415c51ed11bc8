/*
 * Keeps the task's WX accounts grouped under their person, plus the task's WX bills, loading both
 * on background tasks and filtering bills by the accounts the view asks for. The constructor
 * starts GetTargetWXAccountList, and GetWXData waits on that task before pulling every bill into
 * AllWXBills. IsVisibleChanged starts the bill load only while AllWXBills is empty, and
 * GetWXBillList waits on that load before filtering. Messages on RefreshurFromDataChanged rerun
 * the account load; imports and deletes also empty AllWXBills so that the bills are fetched again.
 * Views get at most 100,000 bills.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using System.Threading.Tasks;
using System.Windows.Navigation;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrlAttribute(typeof(TargetWXBillView), "TargetWXBillViewModel", false)]
    public class TargetWXBillViewModel : HViewModelBase
    {
        /// <summary>
        /// Person groups shown in the target tree. Each group's Children are its account rows.
        /// </summary>
        private ObservableCollection<TargetModel> _WXTargetList = new ObservableCollection<TargetModel>();

        /// <summary>
        /// Set once by the constructor and passed to every service call.
        /// </summary>
        string TaskId = null;
        /// <summary>
        /// Every bill of the task, as last loaded. While this list is empty, IsVisibleChanged
        /// starts a reload.
        /// </summary>
        List<WXBillModel> AllWXBills = new List<WXBillModel>();
        /// <summary>
        /// The latest account load. GetWXData blocks on it, so bills are read only after that
        /// account refresh ends.
        /// </summary>
        Task InitTargetWXAccountTask = null;
        /// <summary>
        /// Becomes true after the first bill load that succeeds and stays true. While it is false,
        /// GetWXBillList starts its own load.
        /// </summary>
        bool isLoadedDetailData = false;
        /// <summary>
        /// Latest bill reload started by IsVisibleChanged; GetWXBillList waits on it.
        /// </summary>
        Task LoadDetailDataTask = null;

        #region global properties
        private int _TargetCount;

        private int _Tatal;

        private List<WXBillModel> _WXBillList = new List<WXBillModel>();

        private bool isAllChecked = true;

        public ObservableCollection<TargetModel> WXTargetList
        {
            get
            {
                return _WXTargetList;
            }
            set
            {
                _WXTargetList = value;
                OnPropertyChanged(() => WXTargetList);
            }
        }

        public bool IsAllChecked
        {
            get
            {
                return isAllChecked;
            }
            set
            {
                isAllChecked = value;
                OnPropertyChanged(() => IsAllChecked);
            }
        }

        public List<WXBillModel> WXBillList
        {
            get
            {
                return _WXBillList;
            }
            set
            {
                _WXBillList = value;
                OnPropertyChanged(() => WXBillList);
            }
        }
        private string _WXTabName = "财付通";
        public string WXTabName
        {
            get
            {
                return _WXTabName;
            }
            set
            {
                _WXTabName = value;
                OnPropertyChanged(() => WXTabName);
            }
        }
        public int TargetCount
        {
            get
            {
                return _TargetCount;
            }
            set
            {
                _TargetCount = value;
                OnPropertyChanged(() => TargetCount);
            }
        }

        public int Total
        {
            get
            {
                return _Tatal;
            }
            set
            {
                _Tatal = value;
                OnPropertyChanged(() => Total);
            }
        }

        #endregion


        #region 构造
        public TargetWXBillViewModel(string taskId)
        {
            TaskId = taskId;
            SetTargetAccountCommand = new DelegateCommand(SetTargetAccountCommandExecute);
            // The account load starts at once on a background task. It is kept so that later bill
            // loads can wait on it.
            InitTargetWXAccountTask = GetTargetWXAccountList();
            // Dispose removes this same handler from the bus.
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshurFromDataChanged, DataDetailChanged);
        }

        /// <summary>
        /// Routes the data-change message by argument type. ImportComplatedArg and DeleteDataArg
        /// for WX reload the accounts and drop the cached bills. BingdingPersonArg for WX and
        /// DiagramSaveArg reload the accounts but keep the bills. Other arguments, and these types
        /// for other objects, are ignored.
        /// </summary>
        private void DataDetailChanged(object sender, MessageEventArgs args)
        {
            var delarg = args.Argument as ImportComplatedArg;
            if (delarg != null && delarg.ObjectName == ImportComplatedArg.ObjectEnum.WX)
            {
                InitTargetWXAccountTask = GetTargetWXAccountList();
                // Clearing first makes the IsVisibleChanged call below start a fresh bill load,
                // and that load waits on the account load just started.
                AllWXBills.Clear();
                IsVisibleChanged();
                return;
            }
            var bingarg = args.Argument as DeleteDataArg;
            if (bingarg != null && bingarg.ObjectName == DeleteDataArg.ObjectEnum.WX)
            {
                InitTargetWXAccountTask = GetTargetWXAccountList();
                AllWXBills.Clear();
                IsVisibleChanged();
                return;
            }
            var bingarg2 = args.Argument as BingdingPersonArg;
            if (bingarg2 != null && bingarg2.ObjectName == BingdingPersonArg.ObjectEnum.WX)
            {
                InitTargetWXAccountTask = GetTargetWXAccountList();
                // The bills are kept here, so IsVisibleChanged reloads them only if none are
                // cached.
                IsVisibleChanged();
                return;
            }
            if (args.Argument is DiagramSaveArg)
            {
                InitTargetWXAccountTask = GetTargetWXAccountList();
                IsVisibleChanged();
                return;
            }
        }

        /// <summary>
        /// Starts a bill load only when AllWXBills is empty; with bills cached, LoadDetailDataTask
        /// stays as it was. A task that has no bills at all reloads every time this runs.
        /// </summary>
        internal void IsVisibleChanged()
        {
            //数据改变后重新加载
            if (AllWXBills.Count == 0)
            {
                LoadDetailDataTask = GetWXData();
            }

        }

        #endregion
        #region Command

        public DelegateCommand SetTargetAccountCommand { get; set; }

        public DelegateCommand AddTagsCommand { get; set; }

        /// <summary>
        /// Sends the text of the parameter to the service as the account list. On success it
        /// reloads the accounts and publishes AddTargetEvent with "WX" and that same text. A false
        /// result does nothing, and a null parameter throws inside the try and shows the error.
        /// </summary>
        private void SetTargetAccountCommandExecute(object obj)
        {
            try
            {
                string items = obj.ToString();

                bool result;

                result = RelationshipServiceProxy.Instance.SetToTargetWXAccount(TaskId, items);

                if (result)
                {
                    // This reload is not stored in InitTargetWXAccountTask, so a bill load started
                    // now does not wait for it.
                    GetTargetWXAccountList();
                    //发送目标账户改变消息
                    MessageEventBus.Instance.Publish(MessageTokens.AddTargetEvent, this, new MessageEventArgs()
                    {
                        Argument = new object[] { "WX", items }
                    });
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "设置目标帐号失败！");
            }
        }

        #endregion
        #region Function
        /// <summary>
        /// 加载目标微信账户
        /// </summary>
        public Task GetTargetWXAccountList()
        {
            // Runs on a thread-pool thread with IsBusy set for the whole load. Errors are shown
            // rather than thrown, so the returned task completes normally even when the load
            // fails, which keeps Wait in GetWXData from throwing.
            return Task.Run(() =>
            {
                IsBusy = true;
                try
                {
                    List<string> cards = new List<string>();
                    List<TargetModel> WXList = new List<TargetModel>();

                    var UserList = RelationshipServiceProxy.Instance.GetWXAccountUsers(TaskId);

                    TargetModel UnknownModel = null;
                    // Each user becomes a group whose ElementNO is the person name. A user with no
                    // cards is skipped entirely.
                    foreach (var item in UserList)
                    {
                        bool hasUserIcon = false;
                        var model = new TargetModel()
                        {
                            TargetName = item.PersonName,
                            ElementNO = item.PersonName,
                            IsShowCheckBox = true,
                            Icon = item.PersonIcon,
                            Photo = item.PersonPhoto,
                            PersonId = item.PersonId,
                            IsUsed = true,
                            Children = new System.Collections.ObjectModel.ObservableCollection<TargetModel>()
                        };
                        if (item.CardList.Count > 0)
                        {
                            foreach (var card in item.CardList)
                            {
                                // Every account of every user is counted, so TargetCount equals
                                // the number of account rows, including duplicates.
                                cards.Add(card.Number);

                                TargetModel m = new TargetModel
                                {
                                    TargetName = card.Number.ToString(),
                                    ElementNO = card.Number.ToString(),
                                    DefaultPhotoPath = "wechataccount_default_18x18",
                                };

                                // An account whose user is confirmed is marked used. This also
                                // makes the group fall back to the "man" icon when the person has
                                // none.
                                if (card.IsActualUser)
                                {
                                    hasUserIcon = true;
                                    m.IsUsed = true;
                                }
                                else
                                {
                                    if (model.ElementNO == null)
                                    {
                                        m.DefaultPhotoPath = "wechataccount_default_18x18";
                                    }
                                }

                                m.Parent = model;
                                model.Children.Add(m);
                            }

                            // A user with no name is shown as 未知 with a fixed icon and remembered
                            // in UnknownModel, which is appended after the loop. A null name also
                            // leaves ElementNO null, so such a group is not added inside the loop.
                            if (string.IsNullOrEmpty(item.PersonName))
                            {
                                model.TargetName = "未知";
                                model.Icon = "wechataccount";
                                UnknownModel = model;
                            }
                            else
                            {
                                if (hasUserIcon)
                                {
                                    model.Icon = model.Icon ?? "man";
                                }
                                else if (model.ElementNO == null)
                                {
                                    model.DefaultPhotoPath = "wechataccount_default_18x18";
                                }
                                else
                                {
                                    model.DefaultPhotoPath = "wechataccount_default_18x18";
                                }
                            }

                            // The group caption gets the account count, so a user named A with 3
                            // accounts shows as A(3).
                            model.TargetName += String.Format("({0})", item.CardList.Count);

                            if (model.ElementNO != null)
                            {
                                WXList.Add(model);
                            }
                        }
                    }

                    if (UnknownModel != null)
                    {
                        WXList.Add(UnknownModel);
                    }

                    // The collection is replaced on the UI thread because views bind to it.
                    // TargetCount is then set from this background thread.
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        WXTargetList = new ObservableCollection<TargetModel>(WXList);
                    });

                    TargetCount = cards.Count;
                }
                catch (System.Exception ex)
                {
                    ExceptionHelper.Show(ex, "加载微信账号数据失败！");
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public Task GetWXData()
        {
            // Runs in the background and first waits for the latest account load, so the bills are
            // queried after it finishes. The task does not fault, because errors are shown inside
            // it.
            return Task.Run(() =>
            {
                IsBusy = true;
                try
                {
                    if (InitTargetWXAccountTask != null)
                    {
                        InitTargetWXAccountTask.Wait();
                    }

                    // The query passes an empty account list. Filtering by account happens later
                    // in memory, in GetWXBillList against AllWXBills.
                    WXBillSearchDto search = new WXBillSearchDto()
                    {
                        TaskId = TaskId,
                        AccountList = new List<string>(),
                        ShowPersonSource = true,
                    };
                    // Bills are ordered by TradeDate, ascending, before mapping, so AllWXBills and
                    // every list filtered from it keep trade-date order.
                    var taskBills = RelationshipServiceProxy.Instance.GetWXBillListByFilter(search).OrderBy(p => p.TradeDate);
                    AllWXBills = AutoMapperHelper.MapToList<WXBillModel>(taskBills);

                    // Total counts all bills even when the displayed list is cut to the first
                    // 100,000.
                    Total = AllWXBills.Count;

                    WXBillList = new List<WXBillModel>(AllWXBills.Take(100000));

                    // This is set only after a successful load. An exception leaves it false, so
                    // the next GetWXBillList loads again.
                    isLoadedDetailData = true;
                }
                catch (System.Exception ex)
                {
                    ExceptionHelper.Show(ex, "加载微信账号数据失败！");
                }
                finally
                {
                    IsBusy = false;
                }
            });

        }

        /// <summary>
        /// Returns the names of checked account rows across all groups. An account row's TargetName
        /// is its account number.
        /// </summary>
        public List<string> GetSelectedWXAccounts()
        {
            return WXTargetList.SelectMany(T => T.Children.Where(C => C.IsChecked).Select(C => C.TargetName)).ToList();
        }

        /// <summary>
        /// Returns the first checked account row in group order, or null when none is checked.
        /// </summary>
        public TargetModel GetSelectedTargetModel()
        {
            return WXTargetList.SelectMany(T => T.Children.Where(C => C.IsChecked)).FirstOrDefault();
        }

        public void DeleteWXBillListCommandExecute(object obj)
        {
            // The parameter must be a List<string> of account numbers. Any other type counts as
            // nothing selected and only shows the alert.
            List<string> cards = obj as List<string>;

            if (cards == null || cards.Count == 0)
            {
                TORTAVIOMessageBox.Alert("请至少勾选一个账户");
            }
            else if (TORTAVIOMessageBox.Confirm("警告", "是否删除勾选中的账户交易记录" + Environment.NewLine + "删除后不可恢复！"))
            {
                // IsBusy is raised on the calling thread before the background delete starts, and
                // it is cleared when the delete ends, whether it succeeds or fails.
                IsBusy = true;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        RelationshipServiceProxy.Instance.DeleteWXBillsByNumber(TaskId, cards);

                        //发送数据删除消息
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            MessageEventArgs messageArgs = new MessageEventArgs
                            {
                                Argument = new DeleteDataArg()
                                {
                                    ObjectName = DeleteDataArg.ObjectEnum.WX,
                                    ObjectValues = cards,
                                },
                            };
                            MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromDataChanged, this, messageArgs);
                        });


                    }
                    catch (System.Exception ex)
                    {
                        ExceptionHelper.Show(ex);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
        }


        public void BindingPersonFromWXAccount(object obj)
        {
            try
            {
                var model = obj as TargetModel;
                if (model != null)
                {
                    ObservableCollection<PersonDto> list = new ObservableCollection<PersonDto>();
                    // The list is handed to the picker and read right after. An empty list leaves
                    // everything unchanged; otherwise only its first person is used.
                    NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectPersonViewModel?localcache=false&selectedmult=false&sourcetype=phone&taskid=" + TaskId), null, list, false, true);

                    if (list.Count > 0)
                    {
                        var person = list[0];

                        // The account record is looked up by account number. Without a record the
                        // binding is abandoned and only a local log line is written.
                        var ud = RelationshipServiceProxy.Instance.GetWXAccountByAccount(TaskId, model.TargetName);
                        // The new element carries the account number as EValue and the Id of the
                        // account record as EId.
                        if (ud != null)
                        {
                            //添加微信账户元素
                            person.ElementList.Add(new ElementDto()
                            {
                                OperationType = 1,
                                IsArchives = 1,
                                EType = Constant.WECHAT_ELEMENT_EType,
                                ETypeID = Constant.WECHAT_ELEMENT_ETypeID,
                                EName = Constant.WECHAT_ELEMENT_EName,
                                EValue = model.TargetName,
                                EId = ud.Id
                            });
                            // The picked person is marked followed, then SavePerson stores the
                            // person together with the new element.
                            person.IsFollow = 1;

                            RelationshipServiceProxy.Instance.SavePerson(person);

                            // The in-memory row shows the new user at once. The BingdingPersonArg
                            // published below then makes every subscriber, this one included,
                            // reload the account list.
                            model.ActualUser = person.Name;

                            MessageEventArgs messageArgs = new MessageEventArgs
                            {
                                Argument = new BingdingPersonArg()
                                {
                                    ObjectName = BingdingPersonArg.ObjectEnum.WX,
                                    ObjectValue = model.TargetName,
                                    PersonId = person.Id,
                                    PersonName = person.Name
                                }
                            };
                            MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromDataChanged, this, messageArgs);
                        }
                        else
                        {
                            LoggerHelper.LogLocalInfo("绑定人员失败，无法获取微信账户的档案信息。");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.Show(ex, "绑定人员失败。");
            }
        }


        public void GetWXBillList(List<string> list)
        {
            // Uses the latest load started by IsVisibleChanged, or starts a new load when no bill
            // load has succeeded yet.
            Task dataTask = LoadDetailDataTask;

            if (!isLoadedDetailData)
            {
                dataTask = GetWXData();
            }

            Task.Run(() =>
            {
                try
                {
                    if (dataTask != null)
                    {
                        // Waits at most 30 seconds. After that, filtering runs on whatever
                        // AllWXBills holds at the time, which may still be empty.
                        dataTask.Wait(TimeSpan.FromSeconds(30));
                    }

                    // A null list shows all bills. Otherwise a bill matches when its own account
                    // or its other account is in the list, so a transfer between two picked
                    // accounts appears once.
                    if (list != null)
                    {
                        var lst = AllWXBills.Where(T => list.Contains(T.AccountNumber) || list.Contains(T.OtherAccountNumber));

                        WXBillList = new List<WXBillModel>(lst.Take(100000));
                    }
                    else
                    {
                        WXBillList = new List<WXBillModel>(AllWXBills.Take(100000));
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHelper.Show(ex, "加载微信数据失败");
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// The data-change subscription is dropped and the collections are cleared before base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshurFromDataChanged, DataDetailChanged);
            WXBillList.Clear();
            AllWXBills.Clear();
            WXTargetList.Clear();

            base.Dispose(disposing);
        }


        #endregion


    }
}
