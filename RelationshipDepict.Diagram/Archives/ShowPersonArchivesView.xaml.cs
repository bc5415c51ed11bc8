/*
 * Pairs the person-archive view with two view models that share it under different registered
 * names. Each looks up a person dto from the relationship service in InitParm and passes it to
 * ShowPerson. ShowPerson maps the dto into a new PersonInfoModel and publishes it through
 * PersonModel, which notifies the view. Only a cancel command exists, so nothing is written back
 * from this window.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// 人员档案界面
    /// </summary>
    public partial class ShowPersonArchivesView : UserControl
    {
        public ShowPersonArchivesView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Shows the person archive the relation lists name by its id (personid).
    /// </summary>
    [RegisterViewModelUrl(typeof(ShowPersonArchivesView), "ShowPersonArchivesViewModel")]
    public class ShowPersonArchivesViewModel : RsWindowBase
    {
        private PersonInfoModel _personModel;

        public ShowPersonArchivesViewModel()
        {
            this.Width = 800;
            this.Height = 640;
            this.CanMaxBox = true;
            this.Name = "查看人员档案";
            this.CancelCommand = new DelegateCommand(obj => this.Windowbase.Close());
        }

        public PersonInfoModel PersonModel
        {
            get { return this._personModel; }
            set
            {
                this._personModel = value;
                this.OnPropertyChanged("PersonModel");
            }
        }

        public DelegateCommand CancelCommand { get; set; }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null && param.ContainsKey("personid"))
            {
                // Without a personid key the window stays empty, since PersonModel is never set.
                this.ShowPerson(RelationshipServiceProxy.Instance.GetPerson(param["personid"]?.ToString()));
            }
        }

        protected void ShowPerson(PersonDto dto)
        {
            // A null dto leaves any earlier PersonModel in place rather than clearing it.
            if (dto != null)
            {
                var model = new PersonInfoModel();
                model.MapToModel(dto);
                this.PersonModel = model;
            }
        }
    }

    /// <summary>
    /// Shows the person of the case that the diagram page names (taskid, name), as the service
    /// finds it by name, in the same view as the person archive.
    /// </summary>
    [RegisterViewModelUrl(typeof(ShowPersonArchivesView), "ShowPersonInfoViewModel")]
    public class ShowPersonInfoViewModel : ShowPersonArchivesViewModel
    {
        public ShowPersonInfoViewModel()
        {
            // Runs after the base constructor, so this title replaces the one set there.
            this.Name = "人员详情";
        }

        public string TaskId { get; set; }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Both keys are needed; with either missing nothing is loaded and TaskId stays null.
            if (param != null && param.ContainsKey("taskid") && param.ContainsKey("name"))
            {
                this.TaskId = param["taskid"]?.ToString();
                this.ShowPerson(RelationshipServiceProxy.Instance.GetPersonByName(this.TaskId, param["name"]?.ToString()));
            }
        }
    }
}
