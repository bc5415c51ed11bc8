/*
 * Backs a data management window that shows three linked lists for one task: target persons, phone
 * targets and bank targets, each held by its own child view model. InitParm reads the task id, and
 * InitData loads all three lists on a background thread. The constructor routes the children's tag
 * and drill-down commands back to this class, so a person row can select the matching phone or
 * bank target, switch CurrentTabName and load that target's details. Tagging turns the chosen rows
 * into ModifyApplyCustomTagModel requests and opens an AddTagBox window. On confirmation the
 * window either publishes an undo/redo event or saves the tags directly. Dispose releases the
 * three child models.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Controls.Tag;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using Miverio.IA.Client.Common;
using Telerik.Windows.Controls.RibbonView;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    public partial class DataManagerView : UserControl
    {
        public DataManagerView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Pairs this view model with DataManagerView under the key DataManagerViewModel.
    /// </summary>
    [RegisterViewModelUrl(typeof(DataManagerView), "DataManagerViewModel", false)]
    public class DataManagerViewModel : RsWindowBase
    {
        /// <summary>
        /// The three child view models are created up front so the constructor can attach commands
        /// to them and InitData can load them; Dispose releases each one.
        /// </summary>
        private TargetPhoneViewModel targetPhoneViewModel = new TargetPhoneViewModel();
        private TargetBankViewModel targetBankViewModel = new TargetBankViewModel();
        private TargetPersonViewModel targetPersonViewModel = new TargetPersonViewModel();
        /// <summary>
        /// Starts on the 人员 tab; the drill-down handlers change it to 资金 or 话单.
        /// </summary>
        private string _currentTabName = "人员";

        public DataManagerViewModel()
        {
            this.CanMaxBox = true;
            this.Width = 1040;
            this.Height = 600;
            CanMaxBox = true;
            this.CancelCommand = new DelegateCommand(CancelExecute);

            // Every child's add-tag command goes to the same handler, which sorts the passed rows
            // by their runtime type rather than by which child sent them.
            TargetPhoneViewModel.AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
            TargetBankViewModel.AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
            TargetPersonViewModel.AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);

            // Only the person model gets drill-down commands: from a person row the user can jump
            // to that person's phone records or bank records.
            TargetPersonViewModel.ShowPhoneWithPersonNameCommand = new DelegateCommand(ShowPhoneWithPersonNameExecute);
            TargetPersonViewModel.ShowBankCardWithPersonNameCommand = new DelegateCommand(ShowBankCardWithNameExecute);
        }

        /// <summary>
        /// Stays unset until InitParm finds a taskid entry; it is passed to every list load, to the
        /// tag window URI and to the tag save.
        /// </summary>
        public string TaskId { get; set; }

        public string CurrentTabName
        {
            get { return _currentTabName; }
            set
            {
                _currentTabName = value;
                // Raises change notification so anything bound to the current tab follows the
                // changes made by the drill-down handlers.
                OnPropertyChanged("CurrentTabName");
            }
        }

        public DelegateCommand CancelCommand { get; set; }

        

        public TargetPhoneViewModel TargetPhoneViewModel
        {
            get { return targetPhoneViewModel; }
            set { targetPhoneViewModel = value; }
        }

        public TargetBankViewModel TargetBankViewModel
        {
            get { return targetBankViewModel; }
            set { targetBankViewModel = value; }
        }

        public TargetPersonViewModel TargetPersonViewModel
        {
            get { return targetPersonViewModel; }
            set { targetPersonViewModel = value; }
        }

        /// <summary>
        /// Runs Initialized, titles the window, takes the task id from the taskid key and starts
        /// loading. With a null dictionary or no taskid key, TaskId keeps its previous value, which
        /// is null on a fresh instance, and the load still runs.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            Initialized();
            this.Name = "数据管理";
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"].ToString();
                }
            }
            InitData();
        }

        public void InitData()
        {
            // Busy is raised on the calling thread before the task starts, so the indicator shows
            // at once and not only once the task has been scheduled.
            IsBusy = true;
            BusyContent = "加载中";

            Task.Factory.StartNew(() => {
                try
                {
                    IsBusy = true;
                    // The three loads run in sequence inside one try block, so an exception from
                    // the person list skips the phone and bank loads; the busy flag is cleared
                    // afterwards on both paths.
                    TargetPersonViewModel.GetTargetPeronList(TaskId);
                    TargetPhoneViewModel.GetTargetPhoneList(TaskId, true);
                    TargetBankViewModel.GetTargetBankCardList(TaskId, true);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.Show(ex, "加载数据出错！");
                }

                IsBusy = false;
            });
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }

        /// <summary>
        /// 打开账户详单
        /// </summary>
        /// <param name="obj"></param>
        private void ShowBankCardWithNameExecute(object obj)
        {
            if (obj == null)
                return;
            // A BankCardStaticDto selects a single card under its owning target; any other object
            // is treated as a person row and selects a whole bank target.
            if (obj is BankCardStaticDto)
            {
                bool check = false;
                BankCardStaticDto model = obj as BankCardStaticDto;

                // For each target, the child whose ElementNO equals the card's ThisNo becomes its
                // only checked child, and targets with no such child are unchecked; the target
                // that holds the match keeps its own IsChecked as it was. Example: with targets A
                // (cards 1, 2) and B (card 3) and ThisNo 2, card 2 is checked, card 1 is unchecked
                // and B is unchecked.
                foreach (TargetModel target in TargetBankViewModel.BankTargetList)
                {
                    var temp = target.Children.FirstOrDefault(t => t.ElementNO == model.ThisNo);
                    if (temp != null)
                    {
                        temp.IsChecked = true;
                        check = true;
                        foreach (var item in target.Children)
                        {
                            if (item != temp)
                            {
                                item.IsChecked = false;
                            }
                        }
                    }
                    else
                    {
                        target.IsChecked = false;
                    }
                }
                // check stays false only when no target holds a matching card, and then nothing is
                // loaded.
                if (check == false)
                {
                    TORTAVIOMessageBox.Show("提示", "没有目标数据");
                }
                else
                {
                    CurrentTabName = "资金";
                    // IsAllChecked is cleared because the selection is now a single card and not
                    // the whole list; details are then loaded for whatever GetSelectedBankCards
                    // returns.
                    TargetBankViewModel.IsAllChecked = false;
                    TargetBankViewModel.GetBankCardsDetails(TargetBankViewModel.GetSelectedBankCards());
                }
            }
            else
            {
                var model = obj as PersonStaticModel;
                if (model == null)
                    return;
                // A person with zero trades has no bank records to show, so the target lookup is
                // skipped.
                if (model.TradeAllCount == 0)
                {
                    TORTAVIOMessageBox.Show("提示", "没有目标数据");
                }
                else
                {
                    // Bank targets are matched to the person by comparing ElementNO with the
                    // person's Name, not by Id.
                    var target = TargetBankViewModel.BankTargetList.FirstOrDefault(t => t.ElementNO == model.Name);
                    if (target == null)
                    {
                        TORTAVIOMessageBox.Show("提示", "没有目标数据");
                    }
                    else
                    {
                        CurrentTabName = "资金";
                        // Exactly the targets whose ElementNO equals the name are checked and
                        // every other one is cleared, so the detail load covers only that person.
                        foreach (var t in TargetBankViewModel.BankTargetList)
                        {
                            if (t.ElementNO == model.Name)
                            {
                                t.IsChecked = true;
                            }
                            else
                            {
                                t.IsChecked = false;
                            }
                        }
                        TargetBankViewModel.IsAllChecked = false;
                        TargetBankViewModel.GetBankCardsDetails(TargetBankViewModel.GetSelectedBankCards());
                    }
                }
            }
        }

        /// <summary>
        /// 打开话单详单
        /// </summary>
        /// <param name="obj"></param>
        private void ShowPhoneWithPersonNameExecute(object obj)
        {
            if (obj == null)
                return;
            // Only person rows can open phone details; any other object is ignored without a
            // message.
            if (!(obj is PersonStaticModel model))
                return;
            // A person whose PhoneNumber is zero gets the notice without the phone targets being
            // searched.
            if (model.PhoneNumber == 0)
            {
                TORTAVIOMessageBox.Show("提示", "没有目标数据");
            }
            else
            {
                // Same selection scheme as the bank path: the phone target whose ElementNO equals
                // the person's Name is the only one checked, the tab switches to 话单 and details
                // load for that selection.
                var target = TargetPhoneViewModel.PhoneTargetList.FirstOrDefault(t => t.ElementNO == model.Name);
                if (target == null)
                {
                    TORTAVIOMessageBox.Show("提示", "没有目标数据");
                }
                else
                {
                    CurrentTabName = "话单";
                    foreach (var t in TargetPhoneViewModel.PhoneTargetList)
                    {
                        if (t.ElementNO == model.Name)
                        {
                            t.IsChecked = true;
                        }
                        else
                        {
                            t.IsChecked = false;
                        }
                    }
                    TargetPhoneViewModel.IsAllChecked = false;
                    TargetPhoneViewModel.GetPhoneDetails(TargetPhoneViewModel.GetSelectedPhones());
                }
            }
        }

        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="obj"></param>
        private void AddTagsCommandExecute(object obj)
        {
            if (obj == null)
                return;
            // Rows arrive as a sequence of objects, and each becomes a tag request according to
            // its runtime type; rows with an empty Id or an unlisted type are dropped.
            if (!(obj is IEnumerable<object> listdata))
                return;
            
            // Person statistic rows are kept apart from all other rows because their confirmation
            // goes through the undo/redo event instead of a direct save.
            List<ModifyApplyCustomTagModel> personTagApplyModels = new List<ModifyApplyCustomTagModel>();
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
            // Maps each person's TagValue to the titles of the tags it already had, for the
            // undo/redo handler. On a duplicate TagValue the first row wins, and rows without tags
            // or without a TagValue are skipped.
            Dictionary<string, List<string>> oldDic = new Dictionary<string, List<string>>();
            // Every accepted row overwrites type, so it ends as the value of the last one: 1 for
            // summary rows and 2 for detail rows such as bank flows and phone records. With a
            // mixed selection both windows receive that same final value.
            string type = "";
            foreach (var item in listdata)
            {
                if (item is PersonStaticModel tempPersonModel)
                {
                    if (!string.IsNullOrEmpty(tempPersonModel.Id))
                    {
                        var temp = new ModifyApplyCustomTagModel();
                        temp.TagValue = tempPersonModel.Id;
                        // TitleNames starts empty and is filled only when the user confirms in the
                        // tag window.
                        temp.TitleNames = new List<string>();
                        temp.TitleType = ((int)TitleTypeEnum.RelationshipTotal).ToString();
                        temp.ObjectType = (int)TablesEnum.BASE_TARGETPERSON_INFO;
                        personTagApplyModels.Add(temp);
                        var tags = tempPersonModel.TagObject?.Tags?.Select(t => t.Title).ToList();
                        if (!string.IsNullOrEmpty(tempPersonModel.TagValue) && tags != null && !oldDic.ContainsKey(tempPersonModel.TagValue))
                        {
                            oldDic.Add(tempPersonModel.TagValue, tags);
                        }
                        type = "1";
                    }
                }
                else if (item is BankCardFormPersonTagModel tempBankPersonModel)
                {
                    if (!string.IsNullOrEmpty(tempBankPersonModel.Id))
                    {
                        var temp = new ModifyApplyCustomTagModel();
                        temp.TagValue = tempBankPersonModel.Id;
                        temp.TitleNames = new List<string>();
                        temp.TitleType = ((int)TitleTypeEnum.RelationshipTotal).ToString();
                        temp.ObjectType = (int)TablesEnum.BASE_TARGETPERSON_INFO;
                        TagApplyModels.Add(temp);
                        type = "1";
                    }
                }
                else if (item is BankCardFormDetailsModel model)
                {
                    if (!string.IsNullOrEmpty(model.Id))
                    {
                        var temp = new ModifyApplyCustomTagModel();
                        temp.TagValue = model.Id;
                        temp.TitleNames = new List<string>();
                        temp.TitleType = ((int)TitleTypeEnum.RelationDetail).ToString();
                        temp.ObjectType = (int)OBJECTTYPE.TRACELIST_OBJ_BANKFLOW;
                        TagApplyModels.Add(temp);
                        type = "2";
                    }
                }
                else if (item is PhoneFormDetailsModel phonemodel)
                {
                    if (!string.IsNullOrEmpty(phonemodel.Id))
                    {
                        var temp = new ModifyApplyCustomTagModel();
                        temp.TagValue = phonemodel.Id;
                        temp.TitleNames = new List<string>();
                        temp.TitleType = ((int)TitleTypeEnum.RelationDetail).ToString();
                        temp.ObjectType = (int)TablesEnum.TRACELIST_OBJ_TEL;
                        TagApplyModels.Add(temp);
                        type = "2";
                    }
                }
                else if (item is BankCardStaticModel bankCardStatic)
                {
                    if (!string.IsNullOrEmpty(bankCardStatic.Id))
                    {
                        var temp = new ModifyApplyCustomTagModel();
                        temp.TagValue = bankCardStatic.Id;
                        temp.TitleNames = new List<string>();
                        temp.TitleType = ((int)TitleTypeEnum.AccountTotal).ToString();
                        temp.ObjectType = (int)TablesEnum.TRACELIST_OBJ_BANKCARD;
                        TagApplyModels.Add(temp);
                        type = "1";
                    }
                }
                else if (item is BankCardFormCardTagModel bankCardCard)
                {
                    if (!string.IsNullOrEmpty(bankCardCard.Id))
                    {
                        var temp = new ModifyApplyCustomTagModel();
                        temp.TagValue = bankCardCard.Id;
                        temp.TitleNames = new List<string>();
                        temp.TitleType = ((int)TitleTypeEnum.AccountTotal).ToString();
                        temp.ObjectType = (int)TablesEnum.TRACELIST_OBJ_BANKCARD;
                        TagApplyModels.Add(temp);
                        type = "1";
                    }
                }
            }

            // When both lists have entries, two AddTagBox windows open, one for each list.
            if (personTagApplyModels.Count > 0)
            {
                // The callback receives the new window's view model; when that is an
                // AddTagBoxModel, its confirmation hook is set to publish the person requests, the
                // old-tag map and the chosen titles as a TagRedoUndoEvent.
                Action<HViewModelBase> action = new Action<HViewModelBase>((para) =>
                {
                    if (para is AddTagBoxModel content)
                    {
                        content.ConfirmComplated = new Action<List<string>>((data) =>
                        {
                            var eventparam = new Dictionary<string, object>
                            {
                                { "tagApplyModels", personTagApplyModels },
                                {"oldDic", oldDic },
                                { "titlesObject", data }
                            };
                            MessageEventBus.Instance.Publish(MessageTokens.TagRedoUndoEvent, eventparam, new MessageEventArgs());
                        });
                    }
                });
                // The query string carries the final type and the task id, and the request list is
                // handed to the window as well.
                NavigationService.OpenWindow<AddTagBox>(new Uri("tortavio://AddTagBoxModel?type=" + type + "&taskId=" + TaskId), action, personTagApplyModels);
            }
            if (TagApplyModels.Count > 0)
            {
                Action<HViewModelBase> action = new Action<HViewModelBase>((para) =>
                {
                    if (para is AddTagBoxModel content)
                    {
                        content.ConfirmComplated = new Action<List<string>>((data) =>
                        {
                            // Every request gets the same chosen title list instance, and all of
                            // them are then saved in one call; a failed save is only logged.
                            TagApplyModels.ForEach(c => { c.TitleNames = data; });
                            try
                            {
                                CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, TaskId);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        });
                    }
                });
                NavigationService.OpenWindow<AddTagBox>(new Uri("tortavio://AddTagBoxModel?type=" + type + "&taskId=" + TaskId), action, TagApplyModels);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first, then the three child models, and GC.Collect then
            // requests an immediate collection.
            base.Dispose(disposing);
            this.TargetPersonViewModel.Dispose();
            this.TargetPhoneViewModel.Dispose();
            this.TargetBankViewModel.Dispose();
            GC.Collect();
        }
    }
}
