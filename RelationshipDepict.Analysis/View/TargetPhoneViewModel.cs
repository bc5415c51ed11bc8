/*
 * Loads a task's phone users and their numbers from the relationship service on a worker thread,
 * builds a two-level tree of person groups with number leaves, and caches every call record for
 * those numbers ordered by call date. The view toggles IsChecked on leaves and then calls
 * GetPhoneDetails, which filters that cache into the bound PhoneDetailsList. Deleting records or
 * binding a number to a person goes to the service, publishes a refresh message on the event bus,
 * and reloads through GetTargetPhoneList. That method must run first, since it is the only place
 * TaskId is set and every service call passes it.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Registers this view model with its view under the given name so navigation can create it.
    /// </summary>
    [RegisterViewModelUrl(typeof(TargetPhoneView), "TargetPhoneViewModel", false)]
    public class TargetPhoneViewModel : HViewModelBase
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        private string TaskId = null;

        #region 属性

        private ObservableCollection<TargetModel> _PhoneTargetList = new ObservableCollection<TargetModel>();

        /// <summary>
        /// Full, unfiltered cache replaced on each load; PhoneDetailsList only ever shows a
        /// filtered or capped copy of it.
        /// </summary>
        private List<PhoneFormDetailsModel> PhoneFormDetails = new List<PhoneFormDetailsModel>();

        /// <summary>
        /// 话单信息
        /// </summary>
        private ObservableCollection<PhoneFormDetailsModel> _PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>();

        /// <summary>
        /// 全选
        /// </summary>
        private bool isAllChecked = true;

        /// <summary>
        /// 目标手机列表
        /// </summary>
        public ObservableCollection<TargetModel> PhoneTargetList
        {
            get { return _PhoneTargetList; }
            set { _PhoneTargetList = value; OnPropertyChanged("PhoneTargetList"); }
        }

        /// <summary>
        /// 话单信息
        /// </summary>
        public ObservableCollection<PhoneFormDetailsModel> PhoneDetailsList
        {
            get { return _PhoneDetailsList; }
            set { _PhoneDetailsList = value; OnPropertyChanged("PhoneDetailsList"); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsAllChecked
        {
            get { return isAllChecked; }
            set
            {
                isAllChecked = value;
                OnPropertyChanged("IsAllChecked");
            }
        }

        private string _PhoneTabName = "目标手机";
        /// <summary>
        /// 目标手机标题
        /// </summary>
        public string PhoneTabName
        {
            get { return _PhoneTabName; }
            set { _PhoneTabName = value; OnPropertyChanged("PhoneTabName"); }
        }
       

        #endregion

        #region 命令

        /// <summary>
        /// 确认绑定目标手机
        /// </summary>
        public DelegateCommand SetTargetPhoneCommand { get; set; }

        /// <summary>
        /// 添加标签命令
        /// </summary>
        public DelegateCommand AddTagsCommand { get; set; }

        #endregion

        public TargetPhoneViewModel()
        {
            SetTargetPhoneCommand = new DelegateCommand(SetTargetPhoneCommandExecute);
             
        }

        #region 设置目标为目标手机
        /// <summary>
        /// 设置目标为目标手机
        /// </summary>
        /// <param name="obj"></param>
        private void SetTargetPhoneCommandExecute(object obj)
        {
            // The parameter is taken as the phone number; on success the tree reloads without
            // replacing the shown details, and a "Phone" target event carries the number.
            string phone = obj.ToString();
            if (RelationshipServiceProxy.Instance.SetToTargetPhone(TaskId, phone))
            {
                //刷新电话列表
                GetTargetPhoneList(TaskId, false);
                MessageEventBus.Instance.Publish(MessageTokens.AddTargetEvent, this, new MessageEventArgs() { Argument = new object[] { "Phone", phone } });
            }
        }
        #endregion

        #region 获取目标手机列表
        /// <summary>
        /// 获取目标手机列表
        /// </summary>
        /// <param name="taskid"></param>
        public void GetTargetPhoneList(string taskid, bool isRefDetail = true)
        {
            TaskId = taskid;
            // The service calls run off the UI thread; the bound collections are assigned through
            // InvokeOnUIThread below.
            Task.Run(() =>
            {
                IsBusy = true;
                List<string> allphones = new List<string>();
                try
                {
                    List<TargetModel> targets = new List<TargetModel>();

                    List<AnalyCardUserDto> phoneUsers = RelationshipServiceProxy.Instance.GetPhoneUsers(TaskId);
                    TargetModel unknownTarget = null;
                    foreach (var item in phoneUsers)
                    {
                        // Becomes true once any number in this group counts as used.
                        bool allprev = false;
                        TargetModel target = new TargetModel() { TargetName = item.PersonName, ElementNO = item.PersonName, IsShowCheckBox = true, Photo = item.PersonPhoto, Icon = item.PersonIcon, IsUsed = true, Children = new ObservableCollection<TargetModel>(), };
                        if (item.CardList.Count > 0)
                        {
                            foreach (var child in item.CardList)
                            {
                                allphones.Add(child.Number);
                                var t2 = new TargetModel() { TargetName = child.Number.ToString(), ElementNO = child.Number.ToString(), DefaultPhotoPath = "phone_default_18x18" };
                                // A number is marked missing only when its card is not the actual
                                // user and the group has no ElementNO, that is a null person name;
                                // under a named person every number goes to the else branch and is
                                // marked used.
                                if (!child.IsActualUser && target.ElementNO == null)
                                {
                                    t2.DefaultPhotoPath = "phone_default_miss_18x18";
                                }
                                else
                                {
                                    allprev = true;
                                    t2.IsUsed = true;
                                }
                                t2.Parent = target;
                                target.Children.Add(t2);
                            }
                            // A null or empty name becomes the "未知" group with the mobile icon and
                            // is remembered so it is appended after the named groups.
                            if (string.IsNullOrEmpty(item.PersonName))
                            {
                                target.TargetName = "未知";
                                target.Icon = "mobile";
                                unknownTarget = target;
                            }
                            else if (allprev)
                                target.Icon = target.Icon == null ? "man" : target.Icon;
                            else
                            {
                                if (target.ElementNO == null)
                                    target.DefaultPhotoPath = "phone_default_miss_18x18";
                                else
                                    target.DefaultPhotoPath = "phone_default_18x18";
                            }
                            // Appends the number count, e.g. a group named A with 3 numbers is
                            // shown as A(3).
                            target.TargetName = target.TargetName + string.Format("({0})", item.CardList.Count);
                            // Groups with a null ElementNO come from a null person name and reach
                            // the list only through unknownTarget.
                            if (target.ElementNO != null)
                            {
                                targets.Add(target);
                            }
                        }
                    }

                    if (unknownTarget != null)
                        targets.Add(unknownTarget);

                    // One call fetches records for all collected numbers, sorted by CallDate
                    // before mapping into the cache.
                    var phoneDetails = RelationshipServiceProxy.Instance.GetPhoneDetailsList(TaskId, allphones).OrderBy(p => p.CallDate);

                    PhoneFormDetails = AutoMapperHelper.MapToList<PhoneFormDetailsModel>(phoneDetails);

                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        PhoneTargetList = new ObservableCollection<TargetModel>(targets);
                        // With isRefDetail false the current detail view stays as it is; otherwise
                        // the first 100000 cached records are shown.
                        if (isRefDetail)
                        {
                            PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>(PhoneFormDetails.Take(100000));
                        }
                    });


                }
                catch (Exception ex)
                {
                    ExceptionHelper.Show(ex, "加载话单数据失败！");
                }
                finally
                {
                    IsBusy = false;
                }
                // Counts every number collected, so a load that fails before any card is read
                // shows 0.
                PhoneTabName = string.Format("目标手机{0}({1})", Environment.NewLine, allphones.Count);
            });

        }
        #endregion

        #region 获取树展开后选中的节点
        /// <summary>
        /// 获取树展开后选中的节点
        /// </summary>
        /// <returns></returns>
        public List<string> GetSelectedPhones()
        {
            // Leaf TargetName holds the number string, so this returns the checked numbers; the
            // check state of groups is not read.
            return PhoneTargetList.SelectMany(T => from C in T.Children where C.IsChecked select C.TargetName).ToList();
        }

        /// <summary>
        /// 获取树展开后选中的节点
        /// </summary>
        /// <returns></returns>
        public TargetModel GetSelectedTargetModel()
        {
            // Returns null when no leaf is checked.
            return PhoneTargetList.SelectMany(T => from C in T.Children where C.IsChecked select C).FirstOrDefault();
        }
        #endregion

        #region 删除选中号码话单
        /// <summary>
        /// 删除选中号码话单
        /// </summary>
        /// <param name="obj">点击节点的引用</param>
        public void DeletePhoneDetailsCommandExecute(object obj)
        {
            try
            {
                // Anything other than a non-empty List<string> stops here with an alert.
                List<string> phones = obj as List<string>;
                if (phones == null || phones.Count == 0)
                {
                    TORTAVIOMessageBox.Alert("请至少勾选一个号码");
                    return;
                }

                // Deletion cannot be undone, so it only proceeds after confirmation and then runs
                // on a worker thread.
                if (TORTAVIOMessageBox.Confirm("警告", "是否删除勾选中号码的通话记录" + Environment.NewLine + "删除后不可恢复!"))
                {
                    IsBusy = true;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            RelationshipServiceProxy.Instance.DeletePhoneCallList(this.TaskId, phones);
                            ViewModelBase.InvokeOnUIThread(() =>
                            {
                                // Other listeners are told which numbers lost records before the
                                // tree and details reload.
                                MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromImportData, this, new MessageEventArgs() { EventType = "DeleteDetail", Argument = new object[] { "Phone", phones } });
                                GetTargetPhoneList(TaskId, true);

                            });

                        }
                        catch (Exception exx)
                        {
                            ExceptionHelper.Show(exx);
                        }
                        finally
                        {
                            IsBusy = false;
                        }

                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        #endregion

        #region 手机号码选择人员建立绑定关系
        /// <summary>
        /// 手机号码建立绑定关系
        /// </summary>
        /// <param name="obj"></param>
        public void BindingPersonFromPhone(object obj)
        {
            try
            {
                // Arguments that are not a TargetModel are ignored.
                TargetModel model = obj as TargetModel;
                if (model != null)
                {
                    ObservableCollection<PersonDto> selectedPersons = new ObservableCollection<PersonDto>();
                    // The picker opens in single-select mode for this task and fills
                    // selectedPersons; only the first entry is used and nothing happens when it
                    // stays empty.
                    this.NavigationService.OpenWindow<RsToolWindow>(
                        new Uri("tortavio://SelectPersonViewModel?localcache=false&selectedmult=false&sourcetype=phone&taskid=" + TaskId),
                        null, selectedPersons, false);

                    if (selectedPersons.Count > 0)
                    {
                        var selectedperson = selectedPersons[0];
                        // The number's stored record supplies the Id for the new phone element.
                        var phone = RelationshipServiceProxy.Instance.GetPhoneByNO(TaskId, model.ElementNO);
                        if (phone != null)
                        {
                            ElementDto ele = new ElementDto()
                            {
                                EType = Constant.PHONE_ELEMENT_EType,
                                EName = Constant.PHONE_ELEMENT_EName,
                                EValue = model.ElementNO,
                                OperationType = (int)RelationshipDepict.Dto.Enum.OperationType.Add,
                                IsArchives = 0,
                                ETypeID = Constant.PHONE_ELEMENT_ETypeID,
                                EId = phone.Id
                            };
                            // The phone element is added, the person is marked followed and saved,
                            // then listeners get the number, person id and name before the tree
                            // and details reload.
                            selectedperson.ElementList.Add(ele);
                            selectedperson.IsFollow = (int)RelationshipDepict.Dto.IsFollow.Follow;
                            RelationshipServiceProxy.Instance.SavePerson(selectedperson);
                            MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromImportData, this, new MessageEventArgs() { EventType = "BingdingPerson", Argument = new object[] { "Phone", new List<string> { model.ElementNO, selectedperson.Id, selectedperson.Name } } });

                            GetTargetPhoneList(TaskId);
                        }
                        else
                        {
                            // A number with no stored record is only logged, not bound.
                            LoggerHelper.LogLocalInfo("绑定人员失败，无法获取号码的档案信息。");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "绑定人员失败。");
            }

        }
        #endregion

        #region 指定号码获取通话详单
        /// <summary>
        /// 指定号码获取通话详单
        /// </summary>
        /// <param name="phones"></param>
        public void GetPhoneDetails(List<string> phones)
        {
            // Keeps calls where either side is a checked number, e.g. checking A matches calls
            // from A and calls to A; an empty list yields no rows, and at most 100000 are shown.
            var details = PhoneFormDetails.Where(T => phones.Contains(T.PhoneNO) || phones.Contains(T.OtherPhoneNO));
            PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>(details.Take(100000));
        }

        #endregion

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the bound and cached collections before the base class disposes.
            this.PhoneDetailsList = null;
            this.PhoneFormDetails = null;
            this.PhoneTargetList = null;
            base.Dispose(disposing);
        }

    }
}
