/*
 * Lets the user pick person element types from a two-level tree and appends each choice to a list
 * the caller supplies. InitParm takes that list from the "data" entry and builds the tree from the
 * service's flat type list. ChangeRadioCommand keeps one child checked. ConfirmCommand turns
 * checked children into new elements and closes the window, or warns and stays open when nothing
 * is checked. InitParm has to run before either command, because both walk PersonElementTypeList
 * and each root's ChildList.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// SelectElementTypeView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectElementTypeView : UserControl
    {
        public SelectElementTypeView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 选择要素类型界面模型
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(SelectElementTypeView), "SelectElementTypeViewModel")]
    public class SelectElementTypeViewModel : RsWindowBase
    {
        int _ElementType;
        /// <summary>
        /// 要素类型
        /// </summary>
        public int ElementType
        {
            get { return this._ElementType; }
            set
            {
                this._ElementType = value;
                this.OnPropertyChanged("ElementType");
            }
        }

        /// <summary>
        /// 要素列表
        /// </summary>
        public ObservableCollection<ElementModel> ElementList { get; set; }

        /// <summary>
        /// 要素类型列表
        /// </summary>
        public List<PersonElementTypeModel> PersonElementTypeList { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelectElementTypeViewModel()
        {
            this.Width = 450;
            this.Height = 300;
            CancelCommand = new Telerik.Windows.Controls.DelegateCommand((obj) => CancelExecute(obj));
            ConfirmCommand = new Telerik.Windows.Controls.DelegateCommand((obj) => ConfirmExecute(obj));
            ChangeRadioCommand = new Telerik.Windows.Controls.DelegateCommand((obj) => ChangeRadioCommandExecute(obj));
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            this.Name = "选择要素类型";
            if (param != null && param.ContainsKey("data") && param["data"] != null)
            {
                // The cast keeps the caller's own collection, so elements added in ConfirmExecute
                // show up in the caller's list without any return value.
                ElementList = (ObservableCollection<ElementModel>)param["data"];
            }

            List<PersonElementTypeDto> typeList = RelationshipServiceProxy.Instance.GetPersonElementTypeList();
            PersonElementTypeList = new List<PersonElementTypeModel>();
            foreach (PersonElementTypeDto i in typeList)
            {
                // Only depth-1 entries become roots. Any other entry appears only as a child, and
                // only when its Paretn_Id equals a root's Id.
                if (i.Depth == 1)//类型
                {
                    PersonElementTypeModel temp = PersonElementTypeModel.MapToModel(i);
                    if (temp != null)
                    {
                        // ChildList is set on every root that is added, even one without children,
                        // so the nested ForEach loops in the commands find a list on each root.
                        temp.ChildList = new List<PersonElementTypeModel>();
                        typeList.Where(p => p.Paretn_Id == i.Id).ToList().ForEach(p => temp.ChildList.Add(PersonElementTypeModel.MapToModel(p)));
                        PersonElementTypeList.Add(temp);
                    }
                }
            }
        }

        public Telerik.Windows.Controls.DelegateCommand CancelCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand ConfirmCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand ChangeRadioCommand { get; set; }
        private void ConfirmExecute(object obj)
        {
            bool flag = false;
            // Only children are inspected, so a checked root is ignored. Each checked child
            // becomes an element with an empty EValue and OperationType 1.
            this.PersonElementTypeList.ForEach(e => e.ChildList.ForEach(c =>
            {
                if (c.IsChecked)
                {
                    flag = true;
                    this.ElementList.Add(new ElementModel() { ETypeID = c.Id, EType = c.Meaning, EName = c.Name, EValue = "", IsArchives = c.IsArchives, OperationType = 1 });
                }
            }));

            #region 验证

            // With no checked child nothing was added, and the window stays open after the prompt.
            if (!flag)
            {
                ToolDialog.ShowInfo("请选择一个要素类型！");
                return;
            }
            #endregion 验证
            this.Windowbase.Close();
        }

        private void ChangeRadioCommandExecute(object obj)
        {
            // Clearing every child before checking the passed one gives radio-button behaviour:
            // after a click on a child, only that child is checked. An argument that is not a
            // PersonElementTypeModel changes nothing.
            PersonElementTypeModel model = obj as PersonElementTypeModel;
            if (model != null)
            {
                this.PersonElementTypeList.ForEach(e => e.ChildList.ForEach(c =>
                {
                    c.IsChecked = false;
                }));
                model.IsChecked = true;
            }
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }

    }
}
