using System.Collections.Generic;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// 人员详情界面
    /// </summary>
    public partial class ShowPersonInfoView : UserControl
    {
        public ShowPersonInfoView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Shows the person of the case that the diagram page names (taskid, name), as the service
    /// finds it by name.
    /// </summary>
    [RegisterViewModelUrl(typeof(ShowPersonInfoView), "ShowPersonInfoViewModel")]
    public class ShowPersonInfoViewModel : RsWindowBase
    {
        private PersonInfoModel _personModel;

        public ShowPersonInfoViewModel()
        {
            this.Width = 800;
            this.Height = 640;
            this.CanMaxBox = true;
            this.Name = "人员详情";
            this.CancelCommand = new DelegateCommand(obj => this.Windowbase.Close());
        }

        public string TaskId { get; set; }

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
            if (param != null && param.ContainsKey("taskid") && param.ContainsKey("name"))
            {
                this.TaskId = param["taskid"]?.ToString();
                var dto = RelationshipServiceProxy.Instance.GetPersonByName(this.TaskId, param["name"]?.ToString());
                if (dto != null)
                {
                    var model = new PersonInfoModel();
                    model.MapToModel(dto);
                    this.PersonModel = model;
                }
            }
        }
    }
}
