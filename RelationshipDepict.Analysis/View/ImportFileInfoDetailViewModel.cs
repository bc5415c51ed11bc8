/*
 * Shows the import file records of one number within one task and deletes those the user selects.
 * InitParm reads the type, task and number from the navigation parameters. Initialized loads the
 * records, newest first. DeleteCommand removes the selected records, reloads the list and then
 * raises DeletedComplated. Service errors are logged through CatchAndLog rather than rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Interface;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 导入文件记录：一个号码（账号、电话）在本案中的导入文件，可删除选中的记录
    /// </summary>
    [RegisterViewModelUrl(typeof(ImportFileInfoDetailView), "ImportFileInfoDetailViewModel")]
    public class ImportFileInfoDetailViewModel : RsWindowBase
    {
        public ImportFileInfoDetailViewModel()
        {
            // The window is 800×500 with maximize allowed. Both commands are created here, before
            // any binding reads them.
            this.Width = 800;
            this.Height = 500;
            this.CanMaxBox = true;
            CancelCommand = new DelegateCommand(CancelExecute);
            DeleteCommand = new DelegateCommand(DeleteExecute);
        }

        /// <summary>
        /// 删除记录后的回调
        /// </summary>
        public event Action<ImportFileInfoDetailViewModel> DeletedComplated;

        /// <summary>
        /// 文件类型（FileTypes的值）：1话单，2银行流水
        /// </summary>
        public FileTypes Type { get; set; }
        public string TaskId { get; set; }
        /// <summary>
        /// This is the number whose records are listed. A null number is sent to the service as an
        /// empty string.
        /// </summary>
        public string TargetNumber { get; set; }

        private ObservableCollection<ImportFileRecordDto> _RecordList = new ObservableCollection<ImportFileRecordDto>();
        /// <summary>
        /// 导入文件记录
        /// </summary>
        public ObservableCollection<ImportFileRecordDto> RecordList
        {
            get { return _RecordList; }
            set
            {
                _RecordList = value;
                this.OnPropertyChanged("RecordList");
            }
        }

        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// 删除选中记录，参数为选中项集合
        /// </summary>
        public DelegateCommand DeleteCommand { get; set; }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            Name = "导入文件记录";
            if (param != null)
            {
                if (param.ContainsKey("type"))
                {
                    // The type parameter must be numeric text such as "2", which is cast straight
                    // to FileTypes. Non-numeric text makes int.Parse throw out of InitParm.
                    Type = (FileTypes)int.Parse(param["type"].ToString());
                }
                if (param.ContainsKey("taskid"))
                {
                    TaskId = param["taskid"].ToString();
                }
                if (param.ContainsKey("targetnumber"))
                {
                    TargetNumber = param["targetnumber"].ToString();
                }
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            // The load uses the TaskId, Type and TargetNumber that InitParm stored, so it depends
            // on InitParm having run first.
            LoadRecords();
        }

        private void LoadRecords()
        {
            try
            {
                var list = RelationshipServiceProxy.Instance.GetImportFileRecord(TaskId, Type, TargetNumber ?? string.Empty);
                // A null result shows an empty list. Records are sorted by ImportDate descending.
                // A new collection replaces the old one, so the setter notifies the view.
                RecordList = new ObservableCollection<ImportFileRecordDto>((list ?? new List<ImportFileRecordDto>()).OrderByDescending(t => t.ImportDate));
            }
            catch (Exception ex)
            {
                ex.CatchAndLog();
            }
        }

        private void DeleteExecute(object obj)
        {
            // The parameter is the selected-items collection. Objects that are not records, and
            // records with an empty Id, are dropped.
            var ids = (obj as IEnumerable)?.OfType<ImportFileRecordDto>().Select(t => t.Id).Where(t => !string.IsNullOrEmpty(t)).ToList();
            // Nothing selected, or a parameter that is not a collection, returns without calling
            // the service.
            if (ids == null || ids.Count == 0)
            {
                return;
            }
            try
            {
                RelationshipServiceProxy.Instance.DeleteBillsById(Type, ids);
                // The list is reloaded from the service instead of being edited locally.
                // DeletedComplated fires only after the delete succeeds; an exception is logged
                // and skips both steps.
                LoadRecords();
                DeletedComplated?.Invoke(this);
            }
            catch (Exception ex)
            {
                ex.CatchAndLog();
            }
        }

        void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
    }
}
