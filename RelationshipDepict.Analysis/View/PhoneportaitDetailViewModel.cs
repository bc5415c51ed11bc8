/*
 * Backs the call-record detail window: it reads its query parameters, loads matching phone records
 * in the background and lets the user tag selected records. InitParm must run before Initialized,
 * because Initialized picks the service query from Type and passes on the TaskId, person and phone
 * identifiers and optional dates that InitParm stored. Loaded records are sorted by call date,
 * mapped to display models stamped with the task id, and published by replacing PhoneDetailsList.
 * AddTagsCommand turns selected display models into tag requests, opens a tag dialog and saves the
 * chosen titles once the dialog confirms.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Analysis.View;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 电话画像明细视图模型
    /// </summary>
    [RegisterViewModelUrl(typeof(PhoneportaitDetailView))]
    public class PhoneportaitDetailViewModel : RsWindowBase
    {
        /// <summary>
        /// Starts empty so bindings and the Clear call in Initialized have a collection before any
        /// load; a load replaces it through the property setter rather than filling it.
        /// </summary>
        private ObservableCollection<PhoneFormDetailsModel> _PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>();
        public PhoneportaitDetailViewModel()
        {
            AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
        }
        /// <summary>
        /// Expects the selected rows as a sequence, and a null or non-sequence argument does
        /// nothing. Each PhoneFormDetailsModel with a non-empty Id becomes one request keyed by
        /// that Id, and other items are skipped, so three selected rows with one blank Id give two
        /// requests.
        /// </summary>
        private void AddTagsCommandExecute(object obj)
        {
            if (obj == null) { return; }
            var objColletion = obj as IEnumerable<object>;
            if (objColletion == null) { return; }

            var TagApplyModels = new List<ModifyApplyCustomTagModel>();
            var multiTagValueTitles = new Dictionary<string, List<string>>();
            foreach (var o in objColletion)
            {
                var vm = o as PhoneFormDetailsModel;

                if (vm != null && !String.IsNullOrEmpty(vm.Id))
                {
                    ModifyApplyCustomTagModel c = new ModifyApplyCustomTagModel();
                    c.TagValue = vm.Id;
                    c.TitleNames = new List<string>();
                    // The title type is sent as the decimal text of the enum's integer value, and
                    // ObjectType marks the request as a phone object.
                    c.TitleType = ((int)TitleType.ConnectPortraitType).ToString();
                    c.ObjectType = (int)ModuleType.Phone;
                    TagApplyModels.Add(c);
                    if (String.IsNullOrEmpty(vm.TagValue)) { continue; }
                    var lstTitle = vm.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (lstTitle != null && !multiTagValueTitles.ContainsKey(vm.TagValue))
                        multiTagValueTitles.Add(vm.TagValue, lstTitle);
                }
            }

            // No window opens when no row qualified. The dialog URI carries type=2 and the current
            // TaskId, and the request list is handed to the window as its argument.
            if (TagApplyModels.Count > 0)
            {
                NavigationService.OpenWindow<AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type=2&taskId={TaskId}")
                    , new Action<HViewModelBase>((HViewModelBase para) =>
                {
                    var vmBase = para as AddTagBoxModel;
                    if (vmBase != null)
                    {
                        // Runs when the dialog confirms: every request gets the same list of
                        // chosen titles in place of its empty placeholder, and all requests are
                        // saved in a single call for the task.
                        vmBase.ConfirmComplated = new Action<List<string>>((List<string> data) =>
                        {
                            TagApplyModels.ForEach(c =>
                            {
                                c.TitleNames = data;
                            });
                            try
                            {
                                // Failures from the save are logged and shown; the dialog has
                                // already confirmed, so the user must learn nothing was stored.
                                CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, TaskId);
                            }
                            catch (Exception ex)
                            {
                                ex.CatchAndLog();
                                ex.Show();
                            }

                        });
                    }
                })
                , TagApplyModels);
            }
        }
        public DelegateCommand AddTagsCommand { get; set; }
        /// <summary>
        /// Selects the query in Initialized: 0 one phone number, 1 two persons, 2 a person and a
        /// phone, any other value two phone numbers; it stays 0 when no type parameter is given.
        /// </summary>
        public int Type
        {
            get; set;
        }

        public string TaskId { get; set; }

        public string PersonID { get; set; }
        public string PersonID2 { get; set; }
        public string PhoneNO { get; set; }
        public string PhoneNO2 { get; set; }

        DateTime? BeginDate
        {
            get; set;
        }

        DateTime? EndDate
        {
            get; set;
        }

        public ObservableCollection<PhoneFormDetailsModel> PhoneDetailsList { get { return _PhoneDetailsList; } set { this._PhoneDetailsList = value; this.OnPropertyChanged("PhoneDetailsList"); } }

        /// <summary>
        /// Reads parameters by lowercase key; an absent key leaves its property unchanged, and a
        /// null dictionary sets only the window name. A non-numeric type value makes Int32.Parse
        /// throw.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {

            this.Name = "话单明细";
            if (param != null)
            {
                if (param.ContainsKey("type"))
                {
                    Type = Int32.Parse(param["type"].ToString());
                }
                if (param.ContainsKey("taskid"))
                {
                    TaskId = param["taskid"].ToString();
                }

                if (param.ContainsKey("personid"))
                {
                    PersonID = param["personid"].ToString();
                }
                if (param.ContainsKey("personid2"))
                {
                    PersonID2 = param["personid2"].ToString();
                }


                if (param.ContainsKey("phoneno"))
                {
                    PhoneNO = param["phoneno"].ToString();
                }
                if (param.ContainsKey("phoneno2"))
                {
                    PhoneNO2 = param["phoneno2"].ToString();
                }
                if (param.ContainsKey("begindate"))
                {
                    // Convert.ToDateTime turns a null value into DateTime.MinValue, which is then
                    // stored as null so the query receives null for that date.
                    BeginDate = Convert.ToDateTime(param["begindate"]);
                    if (BeginDate == null || BeginDate == DateTime.MinValue)
                        BeginDate = null;
                }
                if (param.ContainsKey("enddate"))
                {
                    EndDate = Convert.ToDateTime(param["enddate"]);
                    if (EndDate == null || EndDate == DateTime.MinValue)
                        EndDate = null;
                }


            }
        }

        public override void Initialized()
        {
            base.Initialized();
            // The load runs on a separate task so the window stays responsive, with IsBusy set for
            // the duration of the work.
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        IsBusy = true;
                        PhoneDetailsList.Clear();
                        List<PhoneDetailsDto> list = new List<PhoneDetailsDto>();
                        // Every branch but this one passes BeginDate and EndDate; the Type 0 query
                        // uses only PhoneNO.
                        if (Type == 0)
                        {
                            List<PhoneDetailsDto> list1 = RelationshipServiceProxy.Instance.GetPhoneDetailsList(TaskId, new List<string>() { PhoneNO });
                            list.AddRange(list1);
                        }
                        else if (Type == 1)
                        {
                            List<PhoneDetailsDto> list2 = RelationshipServiceProxy.Instance.GetPhoneDetailsListByPersonMapping(TaskId, PersonID, PersonID2, BeginDate, EndDate);
                            list.AddRange(list2);
                        }
                        else if (Type == 2)
                        {
                            List<PhoneDetailsDto> list2 = RelationshipServiceProxy.Instance.GetPhoneDetailsListByPersonPhoneMapping(TaskId, PersonID, PhoneNO, BeginDate, EndDate);
                            list.AddRange(list2);
                        }
                        else
                        {
                            List<PhoneDetailsDto> list2 = RelationshipServiceProxy.Instance.GetPhoneDetailsListByPhoneMapping(TaskId, PhoneNO, PhoneNO2, BeginDate, EndDate);
                            list.AddRange(list2);
                        }
                        // Records are ordered by CallDate ascending before mapping, so the oldest
                        // call comes first; each mapped model then carries the task id.
                        List<PhoneFormDetailsModel> cl = AutoMapperHelper.MapToList<PhoneFormDetailsModel>(list.OrderBy(t => t.CallDate));

                        cl.ForEach(t => t.TaskId = TaskId);
                        // A new collection is assigned instead of adding rows one by one, so the
                        // setter raises one PropertyChanged for the whole result.
                        PhoneDetailsList = new ObservableCollection<PhoneFormDetailsModel>(cl);
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        // On failure IsBusy is reset so the busy indicator clears, then the error
                        // is shown.
                        IsBusy = false;
                        ex.Show();
                    }
                });
            task.Start();


        }
    }
}
