/*
 * Lists the user's custom import templates and lets the user rename, delete or apply one to a
 * chosen data file. The view model loads the templates from the relationship service proxy when it
 * is built, and it appends each new template that arrives on the CustomTemplateData message token.
 * Applying a template reads a file into a DataTable, finds the header row the template expects,
 * renames the columns, converts the table and publishes the result on the CustomImportData token.
 * Renaming takes two steps: RenameCusTemplateCommand puts the current template into edit mode, and
 * LostEditedCommand commits or reverts the name when editing ends.
 */
using System;
using System.Data;
using System.Windows;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core.Serializer;
using Microsoft.Win32;
using RelationshipDepict.CustomImport.View;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// CustomPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomPanelView : System.Windows.Controls.UserControl
    {
        public CustomPanelView()
        {
            InitializeComponent();
        }
    }

    [RegisterViewModelUrl(typeof(CustomPanelView))]
    public class CustomPanelViewModel : TViewModelBase
    {
        /// <summary>
        /// Filled by InitParm from the "taskid" parameter and passed on in the query string when
        /// the custom import window is opened.
        /// </summary>
        public string TaskId { get; set; }
        private ObservableCollection<CusTemplateModel> _templateSource { get; set; }

        public ObservableCollection<CusTemplateModel> TemplateSource
        {
            get { return _templateSource; }
            set
            {
                this._templateSource = value;
                OnPropertyChanged("TemplateSource");
            }
        }

        private CusTemplateModel currentTemplate { get; set; }
        public CusTemplateModel CurrentTemplate
        {
            get { return currentTemplate; }
            set
            {
                this.currentTemplate = value;
                OnPropertyChanged("CurrentTemplate");
            }
        }

        public ICommand CustomImportCommand { get; set; }
        public ICommand RenameCusTemplateCommand { get; set; }
        public ICommand DeleteCusTemplateCommand { get; set; }
        public ICommand ImportCusDataCommand { get; set; }
        public ICommand DoubleClickItemCommand { get; set; }
        public ICommand LostEditedCommand { get; set; }

        public CustomPanelViewModel()
        {
            this.CustomImportCommand = new DelegateCommand(CustomImportCommandExecute);
            this.RenameCusTemplateCommand = new DelegateCommand(RenameCusTemplateCommandExecute);
            this.DeleteCusTemplateCommand = new DelegateCommand(DeleteCusTemplateCommandCommandExecute);
            this.ImportCusDataCommand = new DelegateCommand(ImportCusDataCommandExecute);
            // A double-click runs the same import path as ImportCusDataCommand, including its
            // guard against a missing or edited template.
            this.DoubleClickItemCommand = new DelegateCommand(ImportCusDataCommandExecute);
            this.LostEditedCommand = new DelegateCommand(LostEditedCommandExecute);
            // Templates published on this token are appended to the list that is loaded on the
            // next line.
            MessageEventBus.Instance.Subscribe(MessageTokens.CustomTemplateData, OnCustomTemplateExcute);
            this.TemplateSource = GetCustomData();
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // The key lookup is exact and lowercase, and a null value leaves TaskId null.
            if (param != null && param.ContainsKey("taskid"))
            {
                this.TaskId = param["taskid"]?.ToString();
            }
        }

        private void OnCustomTemplateExcute(object sender, MessageEventArgs args)
        {
            try
            {
                // A message without an argument is ignored, so the list only grows when template
                // data is actually sent.
                if (args.Argument == null)
                {
                    return;
                }
                var t = new CusTemplateModel(args.Argument as DataTemplateDto);
                this.TemplateSource.Add(t);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
                ExceptionHelper.Show(ex, "刷新模板列表失败！");
            }
        }

        /// <summary>
        /// The name is committed only when the command parameter is boolean true and the template
        /// is in edit mode. Every path, including a failed service call, ends with IsEdited false.
        /// </summary>
        private void LostEditedCommandExecute(object obj)
        {
            if (CurrentTemplate.IsEdited && obj is bool && (bool)obj)
            {
                try
                {
                    // A blank name is not saved: NewName falls back to the current Name and the
                    // service is not called.
                    if (string.IsNullOrWhiteSpace(CurrentTemplate.NewName))
                    {
                        CurrentTemplate.IsEdited = false;
                        CurrentTemplate.NewName = CurrentTemplate.Name;
                        return;
                    }
                    // The local Name and Dto.Name are set before UpdateTemplate runs, so they keep
                    // the new value even if that call throws.
                    CurrentTemplate.Name = CurrentTemplate.NewName;
                    CurrentTemplate.Dto.Name = CurrentTemplate.NewName;
                    RelationshipServiceProxy.Instance.UpdateTemplate(currentTemplate.Dto);

                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                    ExceptionHelper.Show(ex, CurrentTemplate.NewName + "重命名模板失败");
                }
            }
            CurrentTemplate.IsEdited = false;
        }


        /// <summary>
        /// Acts on the template passed as the command parameter, not on CurrentTemplate. The
        /// template is removed from the list first and then deleted on the service by its Dto Id.
        /// </summary>
        private void DeleteCusTemplateCommandCommandExecute(object obj)
        {
            if (obj is CusTemplateModel template)
            {
                if (ToolDialog.ShowConfirm("确定要删除该条模板：" + template.Name + "？"))
                {
                    this.TemplateSource.Remove(template);
                    RelationshipServiceProxy.Instance.DeleteTemplates(new List<string> { template.Dto.Id });
                }
            }
        }

        private void RenameCusTemplateCommandExecute(object obj)
        {
            if (this.CurrentTemplate != null)
            {
                // IsEdited is reset before it is set, so the assignment to true always follows a
                // change from false, even when editing is already on.
                this.CurrentTemplate.IsEdited = false;
                this.CurrentTemplate.IsEdited = true;
            }
        }

        private void ImportCusDataCommandExecute(object obj)
        {
            // Importing is blocked while no template is selected or while its name is being
            // edited.
            if (currentTemplate == null || currentTemplate.IsEdited)
            {
                return;
            }
            var ofd = new OpenFileDialog { Filter = "数据文件|*.csv;*.xlsx;*.xls;*.txt", Multiselect = false, Title = "请选择数据文件" };
            if (ofd.ShowDialog() == true)
            {
                var filePath = ofd.FileName;
                // The template's binary Content is deserialized into a list whose first element is
                // used below as the CustomImportTemplate.
                var objs = SerializeHelp.BinaryDeserialize<List<object>>(this.CurrentTemplate.Dto.Content, new RelationshipDepict.Import.TmplateSerializationBinder());
                CustomImportFileReader importReader = new CustomImportFileReader(filePath);
                DataTable dataTable = null;
                // For workbook files only the first sheet is read. For other files the file path
                // itself is passed where a sheet name would go.
                if (importReader.HasSheet)
                {
                    var sheets = importReader.GetSheets();
                    dataTable = importReader.GetDataTable(sheets[0], 0, 0, -1, true);
                }
                else
                {
                    dataTable = importReader.GetDataTable(filePath, 0, 0, -1, false);
                }

                if (dataTable == null)
                {
                    return;
                }
                var converter = objs[0] as CustomImportTemplate;
                var headerTitleIndex = converter.TitleIndex;
                // Starts from the template's stored TitleIndex. HasAvaliable may move it to the
                // row where the headers were actually found.
                if (!HasAvaliable(dataTable, converter.HeaderTitleList, ref headerTitleIndex))
                {
                    TORTAVIOMessageBox.Alert($"所选文件与当前模板不匹配，请重新选择！");
                    return;
                }
                // Columns are renamed by position, up to the shorter of the column count and the
                // title count. Any extra columns keep their names.
                if (headerTitleIndex >= 0)
                {
                    for (var j = 0; j < dataTable.Columns.Count && j < converter.HeaderTitleList.Count; j++)
                    {
                        dataTable.Columns[j].ColumnName = converter.HeaderTitleList[j];
                    }
                }
                try
                {
                    // Conversion errors are only shown here, not logged as in the other handlers.
                    var data = CustomImportTemplateConverter.Convert(dataTable, converter);
                    var msg = new MessageEventArgs()
                    {
                        EventType = "CustomImportCompleted",
                        Argument = data
                    };
                    // Subscribers to CustomImportData receive the converted data with EventType
                    // "CustomImportCompleted".
                    MessageEventBus.Instance.Publish(MessageTokens.CustomImportData, this, msg);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.Show(ex);
                }
            }
        }

        /// 检测匹配满足的标题，是否可用
        private bool HasAvaliable(DataTable dataTable, List<string> titiles, ref int rowidx)
        {
            // The check runs in three stages. First it tests the remembered row. Then it scans the
            // early rows for the same titles in the same order, updating rowidx on a hit. Last it
            // falls back to the column names, where order is ignored. For example, titles [A,B]
            // with columns [B,A,C] give headList [B,A], so the result is true and rowidx is
            // unchanged. An empty title list always passes.
            if (rowidx >= 0 && rowidx < dataTable.Rows.Count
                && CustomImportFileReader.GetHeaderListFromDataRow(dataTable.Rows[rowidx]).SequenceEqual(titiles))
            {
                return true;
            }
            var has = false;
            // The scan for a header row is capped at the first 50 rows.
            var maxCount = dataTable.Rows.Count < 50 ? dataTable.Rows.Count : 50;
            for (int i = 0; i < maxCount; i++)
            {
                var rowHeadList = CustomImportFileReader.GetHeaderListFromDataRow(dataTable.Rows[i]);
                if (rowHeadList.SequenceEqual(titiles))
                {
                    has = true;
                    rowidx = i;
                    break;
                }
            }
            if (!has)
            {
                List<string> headList = new List<string>();
                for (var j = 0; j < dataTable.Columns.Count && j < titiles.Count; j++)
                {
                    headList.Add(dataTable.Columns[j].ColumnName);
                }
                // Only the first titles.Count column names are compared, so a title that appears
                // only in a later column does not match.
                has = titiles.All(T => headList.Contains(T));
            }
            return has;
        }

        private void CustomImportCommandExecute(object obj)
        {
            // A validity date of zero opens the purchase window instead of starting an import.
            if (SystemContext.Product.ValidityDate == 0)
            {
                SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://PurchaseInfoViewModel"));
                return;
            }
            var ofd = new OpenFileDialog { Filter = "数据文件|*.csv;*.xlsx;*.xls;*.txt", Multiselect = false, Title = "请选择数据文件" };
            if (ofd.ShowDialog() == true)
            {
                // The file is read once only to prove it can be opened. The results are discarded,
                // and a read failure stops here with a message.
                try
                {
                    var filePath = ofd.FileName;
                    var importReader = new CustomImportFileReader(filePath);
                    if (importReader.HasSheet)
                    {
                        importReader.GetSheets();
                    }
                    else
                    {
                        importReader.GetDataTable(ofd.FileName, 0, 0, 1, false);
                    }
                }
                catch (Exception)
                {
                    ToolDialog.ShowInfo("读取文件出错了！");
                    return;
                }
                // The custom import window receives the task id in its URL and the chosen file
                // path as an argument.
                SystemContext.MainViewModel?.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://CustomImportViewModel?taskId={this.TaskId}"), null, ofd.FileName);
            }
        }

        /// <summary>
        /// Returns an empty collection when the service returns null or no templates, so
        /// TemplateSource is non-null after construction.
        /// </summary>
        public ObservableCollection<CusTemplateModel> GetCustomData()
        {
            var templates = RelationshipServiceProxy.Instance.GetAllTemplates(TemplateTypes.自定义模板);
            if ((templates != null) && (templates.Count > 0))
            {
                return new ObservableCollection<CusTemplateModel>(templates.Select(m => new CusTemplateModel(m)));
            }
            return new ObservableCollection<CusTemplateModel>();
        }
    }
}
