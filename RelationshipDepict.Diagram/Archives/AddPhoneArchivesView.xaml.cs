/*
 * Pairs the phone-archive view with a dialog view model registered under the name
 * AddPhoneArchivesViewModel. InitParm must run before the window is used. It reads the task id and
 * the phone from the parameters and falls back to an empty phone when none is given. Confirm
 * stamps the task id and an update operation onto the phone, passes it to ConfirmComplated and
 * closes the window.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using RelationshipDepict.Analysis;
using RelationshipDepict.Diagram.Object;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// 电话档案界面
    /// </summary>
    public partial class AddPhoneArchivesView : UserControl
    {
        public AddPhoneArchivesView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Dialog for viewing or editing one phone record, as AddBankCardArchivesViewModel does for a
    /// bank account: it works on a copy of the phone passed (a diagram phone or a phone-portrait
    /// row) and hands that copy back through ConfirmComplated.
    /// </summary>
    [RegisterViewModelUrl(typeof(AddPhoneArchivesView), "AddPhoneArchivesViewModel")]
    public class AddPhoneArchivesViewModel : RsWindowBase
    {
        private PhoneInfoModel _phoneModel;

        public AddPhoneArchivesViewModel()
        {
            this.Width = 500;
            this.Height = 480;
            this.CanMaxBox = true;
            // Cancel closes the window without calling ConfirmComplated.
            this.CancelCommand = new DelegateCommand(obj => this.Windowbase.Close());
            this.ConfirmCommand = new DelegateCommand(this.ConfirmExecute);
        }

        public string TaskId { get; set; }

        public PhoneInfoModel PhoneModel
        {
            get { return this._phoneModel; }
            set
            {
                this._phoneModel = value;
                this.OnPropertyChanged("PhoneModel");
            }
        }

        public System.Action<PhoneInfoModel> ConfirmComplated;

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand ConfirmCommand { get; set; }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            this.Name = "编辑电话档案";
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"]?.ToString();
                }
                if (param.ContainsKey("data"))
                {
                    if (param["data"] is PhoneInfoModel phone)
                    {
                        // The JSON round trip gives a separate object, so edits in the dialog do
                        // not reach the caller's phone until confirm hands the copy back.
                        this.PhoneModel = JsonConvert.DeserializeObject<PhoneInfoModel>(JsonConvert.SerializeObject(phone));
                    }
                    else if (param["data"] is PhonePortraitInfoModel portrait)
                    {
                        this.PhoneModel = new PhoneInfoModel();
                        // A portrait row is turned into a phone through its dto form.
                        this.PhoneModel.MapToModel(PhonePortraitInfoModel.MapToDto(portrait));
                    }
                }
            }
            // Also reached when data is missing or of another type, so PhoneModel is not null
            // after this point.
            if (this.PhoneModel == null)
            {
                this.PhoneModel = new PhoneInfoModel();
            }
            // An explicit taskid wins; otherwise the phone's own task id is used.
            if (string.IsNullOrEmpty(this.TaskId))
            {
                this.TaskId = this.PhoneModel.TaskId;
            }
            // A phone without an Id is only looked at: the record is read by its number.
            if (this.PhoneModel.Id == null)
            {
                this.Name = "查看电话档案";
                var dto = RelationshipServiceProxy.Instance.GetPhoneByNO(this.TaskId, this.PhoneModel.PhoneNO);
                // Only a found record that has an Id is mapped onto the phone; otherwise the
                // entered number is left as it was.
                if (dto != null && dto.Id != null)
                {
                    this.PhoneModel.MapToModel(dto);
                }
            }
        }

        private void ConfirmExecute(object obj)
        {
            // The operation type is set to update here, even for a phone that was opened in view
            // mode.
            this.PhoneModel.TaskId = this.TaskId;
            this.PhoneModel.OperationType = OperationType.Update;
            this.ConfirmComplated?.Invoke(this.PhoneModel);
            this.Windowbase.Close();
        }
    }
}
