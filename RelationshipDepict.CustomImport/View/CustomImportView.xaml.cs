using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.CustomImport.View.Dialogs;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View
{
    /// <summary>
    /// CustomImportView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomImportView : UserControl
    {
        public CustomImportView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// The custom-import wizard, opened from the diagram page and the custom panel with the chosen
    /// file: the file is read as the panel reads it when it applies a template, a model is picked
    /// (CustomImportSelectModelViewModel), its fields are mapped (CustomImportMapFieldViewModel);
    /// import converts the rows by the template so built, hands them to the diagram on
    /// CustomImportData and offers to keep the template for the panel (CustomTemplateData).
    /// </summary>
    [RegisterViewModelUrl(typeof(CustomImportView))]
    public class CustomImportViewModel : RsWindowBase
    {
        private bool _canGoPrevious;
        private bool _canGoNext;
        private bool _canImport;

        // The row of the table that holds the titles: the first sheet's title row comes back as
        // row 0; a text file gives its titles as column names only.
        private int _titleIndex = -1;

        public CustomImportViewModel()
        {
            Name = "自定义导入";
            CanMaxBox = true;
            PreviousCommand = new DelegateCommand(PreviousExecute);
            NextCommand = new DelegateCommand(NextExecute);
            ImportCommand = new DelegateCommand(ImportExecute);
            CancelCommand = new DelegateCommand(CancelExecute);
            MapFieldViewModel.CanGoPreviousHandler = b => CanGoPrevious = b;
            MapFieldViewModel.CanGoNextHandler = b => CanGoNext = b;
            MapFieldViewModel.CanImportHandler = b => CanImport = b;
        }

        public string TaskId { get; set; }

        public string FileName { get; private set; }

        public CustomImportSelectModelViewModel SelectModelViewModel { get; } = new CustomImportSelectModelViewModel();

        public CustomImportMapFieldViewModel MapFieldViewModel { get; } = new CustomImportMapFieldViewModel();

        /// <summary>
        /// 最近一次导入所用的模板
        /// </summary>
        public CustomImportTemplate Template { get; private set; }

        public bool CanGoPrevious
        {
            get { return _canGoPrevious; }
            set { _canGoPrevious = value; OnPropertyChanged("CanGoPrevious"); }
        }

        public bool CanGoNext
        {
            get { return _canGoNext; }
            set { _canGoNext = value; OnPropertyChanged("CanGoNext"); }
        }

        public bool CanImport
        {
            get { return _canImport; }
            set { _canImport = value; OnPropertyChanged("CanImport"); }
        }

        public DelegateCommand PreviousCommand { get; set; }

        public DelegateCommand NextCommand { get; set; }

        public DelegateCommand ImportCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            if (param == null)
            {
                return;
            }
            if (param.ContainsKey("taskid"))
            {
                TaskId = param["taskid"]?.ToString();
            }
            FileName = param.ContainsKey("data") ? param["data"] as string : null;
            if (string.IsNullOrEmpty(FileName))
            {
                return;
            }
            var reader = new CustomImportFileReader(FileName);
            if (reader.HasSheet)
            {
                SelectModelViewModel.DataTable = reader.GetDataTable(reader.GetSheets()[0], 0, 0, -1, true);
                _titleIndex = 0;
            }
            else
            {
                SelectModelViewModel.DataTable = reader.GetDataTable(FileName, 0, 0, -1, false);
            }
            SelectModelViewModel.SelectedModel = SelectModelViewModel.ModelList.First();
            Content = SelectModelViewModel;
            CanGoNext = true;
        }

        private void PreviousExecute(object obj)
        {
            Content = SelectModelViewModel;
            CanGoPrevious = false;
            CanGoNext = true;
            CanImport = false;
        }

        private void NextExecute(object obj)
        {
            if (SelectModelViewModel.SelectedModel == null || SelectModelViewModel.DataTable == null)
            {
                return;
            }
            MapFieldViewModel.InitParm(new Dictionary<string, object> { { "data", SelectModelViewModel } });
            Content = MapFieldViewModel;
        }

        /// <summary>
        /// The template of the mapping: the table's titles, the title row and the rules per node
        /// and link.
        /// </summary>
        private CustomImportTemplate BuildTemplate()
        {
            return new CustomImportTemplate
            {
                SourceFile = FileName,
                HeaderTitleList = CustomImportFileReader.GetHeaderListFromColumnName(SelectModelViewModel.DataTable),
                TitleIndex = _titleIndex,
                ModelType = SelectModelViewModel.SelectedModel.ModelType,
                RuleDict = MapFieldViewModel.RuleDict.ToDictionary(t => t.Key, t => t.Value.ToList()),
            };
        }

        private void ImportExecute(object obj)
        {
            try
            {
                Template = BuildTemplate();
                // The converter renames and drops the title rows of the table it is given.
                var data = CustomImportTemplateConverter.Convert(SelectModelViewModel.DataTable.Copy(), Template);
                MessageEventBus.Instance.Publish(MessageTokens.CustomImportData, this, new MessageEventArgs { EventType = "CustomImportCompleted", Argument = data });
                NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SaveCustomImportTemplateDialogViewModel"), para =>
                {
                    if (para is SaveCustomImportTemplateDialogViewModel vm)
                    {
                        vm.ConfirmComplated = rst =>
                        {
                            if (rst)
                            {
                                SaveTemplate(vm.NewName);
                            }
                        };
                    }
                });
                Windowbase.Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "自定义导入失败！");
            }
        }

        /// <summary>
        /// Keeps the template of the last import under the name given, as the panel reads it, and
        /// hands it to the panel's list.
        /// </summary>
        public void SaveTemplate(string name)
        {
            var dto = new DataTemplateDto
            {
                Id = Guid.NewGuid().ToString(),
                Name = name,
                TemplateType = (int)TemplateTypes.自定义模板,
                CreateTime = DateTime.Now,
                Origin = Path.GetFileName(FileName),
                Content = SerializeHelp.BinarySerializer(new List<object> { Template }, new TmplateSerializationBinder())
            };
            RelationshipServiceProxy.Instance.AddTemplate(dto);
            MessageEventBus.Instance.Publish(MessageTokens.CustomTemplateData, this, new MessageEventArgs { Argument = dto });
        }

        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
    }
}
