/*
 * Loads the call records for one of four lookup modes, shows them sorted by call date, and lets
 * the user tag selected records. InitParm copies string-keyed parameters into the mode, task,
 * person, phone and date properties. Initialized then reads those values, so the parameters must
 * be supplied first. It picks one service query by Type, maps the returned records to
 * PhoneFormDetailsModel rows and replaces PhoneDetailsList. AddTagsCommand builds a tag request
 * for each selected row, opens an AddTagBox window, and sends the chosen tag titles to the tag
 * client when the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Interface;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Controls;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrl(typeof(ShowPhoneDetailsView), "ShowPhoneDetailsViewModel")]
    public class ShowPhoneDetailsViewModel : RsWindowBase
    {
        public ShowPhoneDetailsViewModel()
        {
            // The window opens at 800 by 730 and may be maximized; both commands are wired here so
            // bindings find them as soon as the view model exists.
            this.Width = 800;
            this.Height = 730;
            this.CanMaxBox = true;
            CancelCommand = new DelegateCommand(CancelExecute);
            AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
           
        }

        /// <summary>
        /// 0:根据号码全部话单 
        /// 1:根据个人间的话单明细
        /// 2:人和号码之间的话单明细
        /// 3:号码和号码之间的话单明细
        /// </summary>
        public int Type { get; set; }
        public string TaskId { get; set; }
        public string PersonID { get; set; }
        public string PersonID2 { get; set; }
        public string PhoneNO { get; set; }
        public string PhoneNO2 { get; set; }
        /// <summary>
        /// Null when the parameter is absent or equals DateTime.MinValue; it is passed unchanged to
        /// the queries for modes 1 to 3 and is ignored by mode 0.
        /// </summary>
        DateTime? BeginDate { get; set; }
        DateTime? EndDate { get; set; }

        /// <summary>
        /// 统计结果
        /// </summary>
        ObservableCollection<PhoneFormDetailsModel> _PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>();
        /// <summary>
        /// The setter swaps the whole collection and raises PropertyChanged, so bound controls
        /// rebind to the new list rather than receiving item-level changes.
        /// </summary>
        public ObservableCollection<PhoneFormDetailsModel> PhoneDetailsList
        {
            set
            {
                _PhoneDetailsList = value;
                this.OnPropertyChanged("PhoneDetailsList");
            }
            get
            {
                return _PhoneDetailsList;
            }
        }

        /// <summary>
        /// Every key is optional, and a missing key leaves its property at its current value;
        /// int.Parse throws FormatException for non-numeric "type" text, and a key mapped to a null
        /// value throws on ToString.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            Name = string.Format("话单明细");

            if (param != null)
            {
                //    窗口类型参数  标识
                if (param.ContainsKey("type"))
                {
                    Type = int.Parse(param["type"].ToString());
                }
                if (param.ContainsKey("taskid"))
                {
                    TaskId = (param["taskid"].ToString());
                }

                if (param.ContainsKey("personid"))
                {
                    PersonID = (param["personid"].ToString());
                }
                if (param.ContainsKey("personid2"))
                {
                    PersonID2 = (param["personid2"].ToString());
                }
                if (param.ContainsKey("phoneno"))
                {
                    PhoneNO = (param["phoneno"].ToString());
                }

                if (param.ContainsKey("phoneno2"))
                {
                    PhoneNO2 = (param["phoneno2"].ToString());
                }

                if (param.ContainsKey("begindate"))
                {
                    // Convert.ToDateTime(null) returns DateTime.MinValue, so the check below turns
                    // both a null parameter and an explicit MinValue into null; unparseable text
                    // throws FormatException.
                    BeginDate = Convert.ToDateTime(param["begindate"]);
                    //  DataTime为空处理
                    if ((BeginDate == DateTime.MinValue) || (BeginDate == null))
                    {
                        BeginDate = null;
                    }
                }

                if (param.ContainsKey("enddate"))
                {
                    EndDate = Convert.ToDateTime(param["enddate"]);
                    //  DataTime为空处理
                    if ((EndDate == DateTime.MinValue) || (EndDate == null))
                    {
                        EndDate = null;
                    }
                }
            }
        }

        /// <summary>
        /// Every Type other than 0, 1 or 2, such as 7, falls into the last branch (phone to phone).
        /// Each branch sorts ascending by CallDate before mapping. OrderBy is stable, so records
        /// with equal dates keep the order the service returned them in.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            try
            {
                if (Type == 0)
                {
                    // Mode 0 sends only PhoneNO, wrapped in a one-element list, and applies no
                    // date range.
                    List<PhoneDetailsDto> phoneLis = RelationshipServiceProxy.Instance.GetPhoneDetailsList(TaskId, new List<string>() { PhoneNO });

                    List<PhoneFormDetailsModel> phoneFormDetailsModels = Miverio.IA.Infrastructure.Core.AutoMapperHelper.MapToList<PhoneFormDetailsModel>(phoneLis.OrderBy(t => t.CallDate));
                    PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>(phoneFormDetailsModels);

                }
                else if (Type == 1)
                {
                    //  个人间的话单明细
                    List<PhoneFormDetailsModel> phoneFormDetailsModels = Miverio.IA.Infrastructure.Core.AutoMapperHelper.MapToList<PhoneFormDetailsModel>(RelationshipServiceProxy.Instance.GetPhoneDetailsListByPersonMapping(TaskId, PersonID, PersonID2, BeginDate, EndDate).OrderBy(t => t.CallDate));
                    PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>(phoneFormDetailsModels);

                }
                else if (Type == 2)
                {
                    //  人和号码间的话单明细
                    List<PhoneFormDetailsModel> phoneFormDetailsModels = Miverio.IA.Infrastructure.Core.AutoMapperHelper.MapToList<PhoneFormDetailsModel>(RelationshipServiceProxy.Instance.GetPhoneDetailsListByPersonPhoneMapping(TaskId, PersonID, PhoneNO, BeginDate, EndDate).OrderBy(t => t.CallDate));
                    PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>(phoneFormDetailsModels);

                }
                else
                {
                    //  号码和号码间的话单明细
                    List<PhoneFormDetailsModel> phoneFormDetailsModels = Miverio.IA.Infrastructure.Core.AutoMapperHelper.MapToList<PhoneFormDetailsModel>(RelationshipServiceProxy.Instance.GetPhoneDetailsListByPhoneMapping(TaskId, PhoneNO, PhoneNO2, BeginDate, EndDate).OrderBy(t => t.CallDate));
                    PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>(phoneFormDetailsModels);
                }

                // IsBusy is cleared only on the success path; the catch below only reports the
                // error.
                IsBusy = false;

            }
            catch (Exception ex)
            {
                // If any query or mapping step fails, PhoneDetailsList keeps its previous
                // contents, which start as an empty collection.
                ExceptionHelper.Show(ex);
            }
        }
        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }
        /// <summary>
        /// 添加标签命令
        /// </summary>
        public DelegateCommand AddTagsCommand { get; set; }
        /// <summary>
        /// Does nothing when the argument is null or not a sequence of objects. Items that are not
        /// PhoneFormDetailsModel, or whose Id is null or empty, are skipped. For example, selecting
        /// three rows where one has an empty Id yields two tag requests, each with TagValue set to
        /// that row's Id.
        /// </summary>
        private void AddTagsCommandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }

            IEnumerable<object> objs = obj as IEnumerable<object>;
            if (objs == null)
            {
                return;
            }
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
            //话单Id，每条话单对应的标签
            Dictionary<string, List<string>> data = new Dictionary<string, List<string>>();
            foreach (var item in objs)
            {
                PhoneFormDetailsModel IPhoneFormDetailsModel = item as PhoneFormDetailsModel;
                if (IPhoneFormDetailsModel != null && !string.IsNullOrEmpty(IPhoneFormDetailsModel.Id))
                {
                    ModifyApplyCustomTagModel TagApplyModel = new ModifyApplyCustomTagModel();
                    TagApplyModel.TagValue = IPhoneFormDetailsModel.Id;
                    TagApplyModel.TitleNames = new List<string>();
                    // Every request is tagged with the BigBlackList title and object type;
                    // TitleNames stays empty until the user confirms in the tag box.
                    TagApplyModel.TitleType = ((int)TitleType.BigBlackList).ToString();
                    TagApplyModel.ObjectType = (int)ObjectType.BigBlackList;
                    TagApplyModels.Add(TagApplyModel);
                    List<string> tagDic = IPhoneFormDetailsModel.TagObject?.Tags?.Select(t => t.Title)?.ToList();
                    // Rows with an empty TagValue or no tags are left out. For a repeated
                    // TagValue, only the first row's titles are kept.
                    if (!string.IsNullOrEmpty(IPhoneFormDetailsModel.TagValue) && tagDic != null && !data.ContainsKey(IPhoneFormDetailsModel.TagValue))
                    {
                        data.Add(IPhoneFormDetailsModel.TagValue, tagDic);
                    }
                }
            }

            // No tag window opens when no selected row had a usable Id.
            if (TagApplyModels.Count > 0)
            {
                // The URI carries the BigBlackList type and the current TaskId. The callback
                // receives the created view model and hooks its confirmation, and the request list
                // is passed along as the window argument.
                NavigationService.OpenWindow<AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type={(int)TitleType.BigBlackList}&taskId={this.TaskId}"), para =>
                {
                    AddTagBoxModel model = para as AddTagBoxModel;
                    if (model != null)
                    {
                        model.ConfirmComplated = (titleNames) =>
                        {
                            // Every request gets the same titleNames list instance, so later
                            // changes to that list would show in all of them.
                            TagApplyModels.ForEach(c => { c.TitleNames = titleNames; });
                            try
                            {
                                CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, TaskId);
                            }
                            catch (Exception ex)
                            {
                                // Save failures are only logged, not shown to the user as in
                                // Initialized.
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };
                    }
                }, TagApplyModels);
            }
        }
        void ConfirmExecute(object obj)
        {
            this.Windowbase.Close();
        }

        /// <summary>
        /// Closes the hosting window without changing any data.
        /// </summary>
        void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
    }
}
