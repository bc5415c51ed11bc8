using Miverio.IA.Client.Navigation;
using System.Data;

namespace RelationshipDepict.CustomImport.View
{
    /// <summary>
    /// The step before the column mapping: the table read from the file and the chosen model
    /// type. CustomImportMapFieldViewModel.InitParm receives it as "data".
    /// </summary>
    public class CustomImportSelectModelViewModel : HViewModelBase
    {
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
