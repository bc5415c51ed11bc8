using Miverio.IA.Client.Navigation;
using System.Collections.ObjectModel;
using System.Data;

namespace RelationshipDepict.CustomImport.View
{
    /// <summary>
    /// The step before the column mapping: the table read from the file and the chosen model
    /// type. CustomImportMapFieldViewModel.InitParm receives it as "data".
    /// </summary>
    [RegisterViewModelUrl(typeof(CustomImportSelectModelView))]
    public class CustomImportSelectModelViewModel : HViewModelBase
    {
        /// <summary>
        /// The models the converter builds: entities, and one-to-one relations.
        /// </summary>
        public ObservableCollection<MapModel> ModelList { get; } = new ObservableCollection<MapModel>
        {
            new MapModel { Name = "实体", Description = "每行一个对象", ModelType = CustomModelType.Entity },
            new MapModel { Name = "一对一关系", Description = "每行一个源对象、一个目标对象和它们之间的连线", ModelType = CustomModelType.OneToOne },
        };

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; OnPropertyChanged("DataTable"); }
        }

        private MapModel _selectedModel;
        public MapModel SelectedModel
        {
            get { return _selectedModel; }
            set { _selectedModel = value; OnPropertyChanged("SelectedModel"); }
        }
    }
}
