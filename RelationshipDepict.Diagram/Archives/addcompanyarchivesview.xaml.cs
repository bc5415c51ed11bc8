/*
 * Dialog for creating or editing a company archive together with its members, tags and
 * organization chart. InitParm works on a JSON copy of the incoming CompanyInfoModel, restores
 * each member's duty from DutyValues and re-clones member icons from the caller's objects. It then
 * builds tag and person list boxes over the copy's collections. Initialized fills the choice lists
 * and forwards host hooks to the person box, so InitParm must run first. Confirm validates fields,
 * serializes the organization chart, rebuilds DutyValues from the members and hands the copy to
 * ConfirmComplated.
 */
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using System;
using Miverio.IA.Client.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Interface;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using System.Linq;
using RelationshipDepict.Diagram.Object;
using Miverio.IA.Client.Controls.Attachment;
using Newtonsoft.Json;
using System.Threading;
using Miverio.IA.Infrastructure.Core;
using System.Windows;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// AddCompanyArchives.xaml 的交互逻辑
    /// </summary>
    public partial class AddCompanyArchivesView : UserControl
    {
        public AddCompanyArchivesView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 企业档案视图模型
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(AddCompanyArchivesView), "AddCompanyArchivesViewModel")]
    public class AddCompanyArchivesViewModel : RsWindowBase
    {
        #region property and field

        /// <summary>
        /// True only when InitParm sees an OperationType other than None or Update, the same case
        /// that picks the new-archive title.
        /// </summary>
        private bool isAdd;

        private RelationshipDepict.Diagram.Object.CompanyInfoModel _CompanyModel;
        /// <summary>
        /// 企业档案信息
        /// </summary>
        public RelationshipDepict.Diagram.Object.CompanyInfoModel CompanyModel
        {
            get { return _CompanyModel; }
            set
            {
                _CompanyModel = value;
                OnPropertyChanged("CompanyModel");
            }
        }

        private List<string> _stateList;
        /// <summary>
        /// 状态形状列表
        /// </summary>
        public List<string> StateList
        {
            get { return _stateList; }
            set
            {
                _stateList = value;
                OnPropertyChanged("StateList");
            }
        }

        private List<string> _OrganizationTypeList;
        /// <summary>
        /// 企业类型形状列表
        /// </summary>
        public List<string> OrganizationTypeList
        {
            get { return _OrganizationTypeList; }
            set
            {
                _OrganizationTypeList = value;
                OnPropertyChanged("OrganizationTypeList");
            }
        }


        /// <summary>
        /// 当前任务id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// 企业标签
        /// </summary>
        private TagListBoxViewModel _TagListBox;
        public TagListBoxViewModel TagListBox
        {
            get { return _TagListBox; }
            set
            {
                _TagListBox = value;
                OnPropertyChanged("TagListBox");
            }
        }

        private PersonListBoxViewModel _PersonListBox;
        /// <summary>
        /// 人员列表
        /// </summary>
        public PersonListBoxViewModel PersonListBox
        {
            get { return _PersonListBox; }
            set
            {
                _PersonListBox = value;
                OnPropertyChanged("PersonListBox");
            }
        }

        /// <summary>
        /// Built on first read and cached. It gets the company's person list, and an empty chart
        /// carrying the company's Id and TaskId is attached to the model when none exists. The
        /// setter raises change notification, but the first lazy build does not.
        /// </summary>
        private OrganizeDiagramViewModel _Organize;
        public OrganizeDiagramViewModel Organize
        {
            get
            {
                if (_Organize == null)
                {
                    _Organize = new OrganizeDiagramViewModel();
                    _Organize.PersonList = CompanyModel?.PersonList;
                    if (CompanyModel.OrganizationChart == null)
                    {
                        CompanyModel.OrganizationChart = new OrganizationChartDto()
                        {
                            Id = CompanyModel.Id,
                            TaskId = CompanyModel.TaskId,
                            DiagramData = string.Empty
                        };
                    }
                    _Organize.Init(CompanyModel, CompanyModel.OrganizationChart);
                }
                return _Organize;
            }
            set
            {
                _Organize = value;
                OnPropertyChanged("Organize");
            }
        }
        #endregion

        #region ctor and init

        /// <summary>
        /// When maximized, the dialog takes the new size minus 35 units of height. Otherwise width
        /// returns to 800 and height is the work-area height minus 35, capped at 750: a 1040 work
        /// area gives 750, a 700 one gives 665.
        /// </summary>
        private void Current_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RsToolWindow window = e.Source as RsToolWindow;
            if (window.WindowState == WindowState.Maximized)
            {
                Width = e.NewSize.Width;
                Height = (e.NewSize.Height - 35);
                return;
            }
            var Workingsize = SystemParameters.WorkArea.Size;
            var tmpHeight = Workingsize.Height;
            Width = 800;
            this.Height = (tmpHeight - 35) > 750 ? 750 : tmpHeight - 35;
        }

        /// <summary>
        /// Starts at 800 by 690 with maximize allowed; only the cancel and confirm commands are
        /// created here.
        /// </summary>
        public AddCompanyArchivesViewModel()
        {
            this.Width = 800;
            this.Height = 690;
            this.CanMaxBox = true;

            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);

        }

        /// <summary>
        /// Host hooks: ConfirmComplated gets the edited copy and ValidateNameEvent answers whether
        /// a company name is taken. The person-name check and member-removal hook are passed on to
        /// the person box in Initialized.
        /// </summary>
        public System.Action<RelationshipDepict.Diagram.Object.CompanyInfoModel> ConfirmComplated;
        public System.Action<int> CancleComplated;
        public System.Func<string, bool> ValidateNameEvent;
        public System.Func<string, bool> ValidatePersonNameEvent;
        public System.Action<PersonInfoModel> RemoveMemberEvent;
        ManualResetEvent sign = new ManualResetEvent(false);
        /// <summary>
        /// The copy, tag box and person box are built only when param is given, and CompanyModel
        /// must be set by the end because the title choice reads its OperationType. CanEdit becomes
        /// true whenever param is supplied.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {

            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"].ToString();
                }

                this.CanEdit = true;

                if (param.ContainsKey("data") && param["data"] != null)
                {
                    var comanymodel = (CompanyInfoModel)param["data"];
                    if (comanymodel != null)
                    {
                        // The JSON round trip gives the dialog its own object graph, keeping edits
                        // out of the caller's model until confirm.
                        string objjson = JsonConvert.SerializeObject(comanymodel);
                        this.CompanyModel = JsonConvert.DeserializeObject<CompanyInfoModel>(objjson);
                        if (this.CompanyModel != null && this.CompanyModel.PersonList != null && this.CompanyModel.PersonList.Count > 0)
                        {
                            //做兼容处理
                            this.CompanyModel.PersonList.ToList().ForEach(p =>
                            {
                                string duty;
                                this.CompanyModel.DutyValues.TryGetValue(p.Id, out duty);
                                p.Duty = duty;

                                var findperson = comanymodel.PersonList.FirstOrDefault(t => t.Id == p.Id);
                                //给图标实例化
                                if (findperson != null)
                                {
                                    if (findperson.DisplayIconList != null)
                                    {
                                        // Icons are rebuilt with CloneImages from the caller's
                                        // matching person rather than kept from the JSON copy.
                                        p.DisplayIconList = new ObservableCollection<FileInfoModel>();
                                        findperson.DisplayIconList.ToList().ForEach(f =>
                                        {
                                            p.DisplayIconList.Add(PersonInfoModel.CloneImages(f));
                                        });
                                    }

                                    if (findperson.DisplayIcon != null)
                                    {
                                        p.DisplayIcon = PersonInfoModel.CloneImages(findperson.DisplayIcon);
                                    }
                                }
                            });
                        }
                    }
                }


                TagListBox = new TagListBoxViewModel();
                TagListBox.TagList = CompanyModel.TagList;
                TagListBox.TaskId = this.TaskId;
                TagListBox.TagType = TagTypeEnum.Company;

                this.PersonListBox = new PersonListBoxViewModel();
                this.PersonListBox.PersonList = this.CompanyModel.PersonList;
                this.PersonListBox.TaskId = this.TaskId;
            }


            // None and Update both mean an existing archive; any other value marks a new one.
            if (CompanyModel.OperationType == OperationType.None || CompanyModel.OperationType == OperationType.Update)
            {
                this.Name = "编辑企业档案";
            }
            else
            {
                isAdd = true;
                this.Name = "新增企业档案";
            }
        }

        /// <summary>
        /// Fills two state choices and three organization-type choices, then forwards the host's
        /// hooks and edit command to the person box. Delegate references are taken at this moment,
        /// so hooks assigned after Initialized never reach the box; a null PersonListBox skips the
        /// forwarding.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();

            this.StateList = new List<string>() {
                "在业","停业"
            };

            this.OrganizationTypeList = new List<string>()
            {
                "企业","团伙","办事处"
            };

            if (this.PersonListBox != null)
            {
                this.PersonListBox.ValidateNameEvent = this.ValidatePersonNameEvent;
                this.PersonListBox.RemoveMemberEvent = this.RemoveMemberEvent;
                this.PersonListBox.EditPersonArchiveCommand = this.EditPersonArchiveCommand;
            }
        }

        #endregion

        #region command

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand EditPersonArchiveCommand { get; set; }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            try
            {
                // While CanEdit is false nothing happens: no validation, no callback, and the
                // window stays open.
                if (CanEdit)
                {
                    var str = ValidateInput();
                    if (str.Length > 0)
                    {
                        ToolDialog.ShowInfo(str);
                        return;
                    }

                    CompanyModel.TaskId = this.TaskId;
                    // Only None is promoted to Update, so a new archive keeps its own
                    // OperationType.
                    if (CompanyModel.OperationType == OperationType.None)
                    {
                        CompanyModel.OperationType = OperationType.Update;
                    }

                    //设置组织图结构数据
                    if (CompanyModel.OrganizationChart != null)
                    {
                        CompanyModel.OrganizationChart.DiagramData = this.Organize.Serialize();
                    }

                    // Keyed by person Id from each member's current Duty; two members with the
                    // same Id make ToDictionary throw, which ends in the error dialog below.
                    CompanyModel.DutyValues = CompanyModel.PersonList.ToDictionary(k => k.Id, v => v.Duty);

                    ConfirmComplated?.Invoke(CompanyModel);
                    Windowbase.Close();
                }


            }
            catch (Exception exp)
            {
                if (string.IsNullOrWhiteSpace(exp.Message))
                {
                    Miverio.IA.Client.Windows.ExceptionHelper.Show(exp);
                }
                else
                {
                    Miverio.IA.Client.Windows.ExceptionHelper.Show(exp, this.Name + "失败。");
                }
            }
        }


        /// <summary>
        /// 检查输入
        /// </summary>
        /// <returns></returns>
        private string ValidateInput()
        {
            // Returns the first failing check's message, or an empty string when all pass. The
            // name is trimmed and written back, so " Acme " is stored as "Acme". Ranges: name and
            // English name 1-50, contact 1-20, address 1-200, position 1-100, remark 1-200.
            var infomsg = string.Empty;
            CompanyModel.Name = (CompanyModel.Name ?? "").Trim();
            if (string.IsNullOrEmpty(CompanyModel.Name))
            {
                return "企业名称不能为空！";
            }

            infomsg = ValidateHelper.ValidateStringLength(CompanyModel.Name, "企业名称", new int[] { 1, 50 });
            if (infomsg.Length > 0)
            {
                return infomsg;
            }

            // A true answer rejects the name as a duplicate; with no handler attached the check
            // passes.
            if (ValidateNameEvent?.Invoke(CompanyModel.Name) ?? false)
            {
                return "企业名称在画布中已存在！";
            }

            infomsg = ValidateHelper.ValidateStringLength(CompanyModel.EnglishName, "英文名称", new int[] { 1, 50 });
            if (infomsg.Length > 0)
            {
                return infomsg;
            }

            infomsg = ValidateHelper.ValidateStringLength(CompanyModel.Contact, "联系电话", new int[] { 1, 20 });
            if (infomsg.Length > 0)
            {
                return infomsg;
            }

            infomsg = ValidateHelper.ValidateStringLength(CompanyModel.Address, "地址", new int[] { 1, 200 });
            if (infomsg.Length > 0)
            {
                return infomsg;
            }

            infomsg = ValidateHelper.ValidateStringLength(CompanyModel.Position, "地位作用", new int[] { 1, 100 });
            if (infomsg.Length > 0)
            {
                return infomsg;
            }

            infomsg = ValidateHelper.ValidateStringLength(CompanyModel.Remark, "描述", new int[] { 1, 200 }, false);
            if (infomsg.Length > 0)
            {
                return infomsg;
            }
            return string.Empty;
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes without calling any host hook, unlike confirm.
            Windowbase.Close();
        }



        #endregion



    }
}
