/*
 * Backs one chart tab: it tracks selection and inline rename state, lazily builds the tab's
 * diagram view model and view, and converts to a RelationshipChartDto. Selecting the tab activates
 * its diagram if one exists. EditedCommand enters edit mode only while the tab is selected, and
 * LostEditedCommand ends edit mode, raising Editing only when the edit is committed. Until Init
 * runs, DiagramViewModel is null and selection activates nothing.
 */
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Documents;
using ICommand = System.Windows.Input.ICommand;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 图表类
    /// </summary>
    public class ChartItem : ViewModelBase
    {
        private RelationDiagramViewModel _DiagramViewModel;
        public RelationDiagramViewModel DiagramViewModel
        {
            get => _DiagramViewModel;
            set
            {
                _DiagramViewModel = value;
                this.OnPropertyChanged(() => DiagramViewModel);
            }
        }

        private RelationDiagramView _DiagramView;
        public RelationDiagramView DiagramView
        {
            get => _DiagramView;
            set
            {
                _DiagramView = value;
                this.OnPropertyChanged(() => DiagramView);
            }
        }

        /// <summary>
        /// 是否选择
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// 是否编辑
        /// </summary>
        private bool isEdited;

        /// <summary>
        /// key
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        private string name;

        /// <summary>
        /// 选择状态改变调用
        /// </summary>
        public event Action<ChartItem, bool> SelectedChanged;
        /// <summary>
        /// 修改图表选项卡名称
        /// </summary>
        public event Action<ChartItem> Editing;

        public ChartItem()
        {
            EditedCommand = new DelegateCommand(EditedCommandExecute);
            LostEditedCommand = new DelegateCommand(LostEditedCommandExecute);
        }

        /// <summary>
        /// Raises Editing only if the item was in edit mode and the command parameter is the
        /// boolean true. A false, null or non-bool parameter just drops the edit. IsEdited is
        /// cleared in every case, so a second call does nothing.
        /// </summary>
        private void LostEditedCommandExecute(object obj)
        {
            if (IsEdited && obj is bool b && b)
            {
                Editing?.Invoke(this);
            }
            IsEdited = false;
        }

        /// <summary>
        /// 命令编辑命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void EditedCommandExecute(object obj)
        {
            // Unselected items ignore the edit request, so a rename can only begin on the selected
            // tab.
            if (IsSelected)
            {
                IsEdited = true;
            }
        }
        /// <summary>
        /// 编辑命令
        /// </summary>
        public ICommand EditedCommand { get; set; }
        /// <summary>
        /// 失去焦点命令
        /// </summary>
        public ICommand LostEditedCommand { get; set; }
        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Equal assignments are ignored, so neither Active nor SelectedChanged fires twice
                // for the same state.
                if (isSelected != value)
                {
                    isSelected = value;
                    if (value)
                    {
                        // Activation happens before listeners are notified, so SelectedChanged
                        // handlers see the diagram already active. Deselecting does not deactivate
                        // it.
                        DiagramViewModel?.Active();
                    }
                    this.OnPropertyChanged<bool>(() => this.IsSelected);
                    SelectedChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// 是否编辑
        /// </summary>
        public bool IsEdited
        {
            get => isEdited;
            set
            {
                if (isEdited != value)
                {
                    isEdited = value;
                    this.OnPropertyChanged<bool>(() => this.IsEdited);
                }
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    // NewName is reset to the committed name on every real change, which discards
                    // any pending edit text. NewName's own setter does not notify, so the extra
                    // notification here is what refreshes its binding.
                    NewName = name;
                    this.OnPropertyChanged<string>(() => this.Name);
                    this.OnPropertyChanged(() => NewName);
                }
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 新名称
        /// </summary>
        public string NewName { get; set; }

        /// <summary>
        /// 任务key
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>

        public void Init()
        {
            #region  加载当前页面内容
            // Guards against repeated calls: once a diagram view model exists, Init keeps it and
            // its view.
            if (DiagramViewModel != null)
            {
                return;
            }
            DiagramViewModel = new RelationDiagramViewModel();
            DiagramView = new RelationDiagramView
            {
                DataContext = DiagramViewModel
            };
            // Info is assigned and the model activated before InitParm receives the parameters.
            // They are keyed by the lower-case strings "id" and "taskid" and take Id and TaskId as
            // they are at this moment.
            DiagramViewModel.Info = new DiagramInfo();
            DiagramViewModel.Active();
            var parm = new Dictionary<string, object>();
            parm.Add("id", this.Id);
            parm.Add("taskid", this.TaskId);
            DiagramViewModel.InitParm(parm);
            #endregion
        }

        /// <summary>
        /// 转换方法
        /// </summary>
        /// <param name="model"></param>
        public static implicit operator RelationshipChartDto(ChartItem model)
        {
            // Copies only Id, Name, TaskId and Sort, leaving out NewName, the selection state and
            // the diagram. A null ChartItem throws NullReferenceException here.
            return new RelationshipChartDto()
            {
                Id = model.Id,
                Name = model.Name,
                TaskId = model.TaskId,
                Sort = model.Sort
            };
        }
    }
}
