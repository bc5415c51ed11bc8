/*
 * Lets the user pick analysis targets for a task. InitParm reads the task id, target type,
 * common-contact flag and title, and must run before Initialized, which uses them. Initialized
 * loads the task's target persons, numbers or accounts into one group, pre-checking those whose
 * node is in Context, and builds a phone or fund filter view model fed with the loaded numbers.
 * Confirm requires at least one checked target, then publishes StartAnalysis with this instance as
 * source and closes the window.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 选择分析目标：列出案件的目标人员、号码或账号，勾选后按条件开始分析（发布 StartAnalysis）
    /// </summary>
    [RegisterViewModelUrl(typeof(SelectTargetObjectView), "SelectTargetObjectViewModel")]
    public class SelectTargetObjectViewModel : RsWindowBase
    {
        public SelectTargetObjectViewModel()
        {
            this.ConfirmCommand = new DelegateCommand(this.ConfirmExecute);
            this.CancelCommand = new DelegateCommand(this.CancelExecute);
        }

        #region 属性
        public string TaskId { get; private set; }

        public string TaskName { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// 分析的目标类型
        /// </summary>
        public TargetSearchTypes TargetSearchType { get; private set; } = TargetSearchTypes.Person;

        private bool _IsAnalysisSameObject;
        /// <summary>
        /// 是否分析共同联系对象
        /// </summary>
        public bool IsAnalysisSameObject
        {
            get { return _IsAnalysisSameObject; }
            set { _IsAnalysisSameObject = value; OnPropertyChanged("IsAnalysisSameObject"); }
        }

        /// <summary>
        /// 分析条件（通话分析或资金分析的条件）
        /// </summary>
        public HViewModelBase FilterViewModel { get; private set; }

        /// <summary>
        /// 目标分组，每组的 Children 为可勾选的目标
        /// </summary>
        public ObservableCollection<TargetItemModel> TargetList { get; } = new ObservableCollection<TargetItemModel>();

        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }
        #endregion

        /// <summary>
        /// 参数：taskid、taskname、filtertype（TargetSearchTypes 的数值）、iscommon、title
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // With no parameters, every property keeps its default.
            if (param == null)
                return;
            // A missing key or a null value leaves the property null.
            TaskId = param.ContainsKey("taskid") ? param["taskid"]?.ToString() : null;
            TaskName = param.ContainsKey("taskname") ? param["taskname"]?.ToString() : null;
            Title = param.ContainsKey("title") ? param["title"]?.ToString() : null;
            // An unparsable value keeps Person. Any integer is cast as is, and a value that is
            // neither Phone nor BankCard loads persons in LoadTargets.
            if (param.ContainsKey("filtertype") && int.TryParse(param["filtertype"]?.ToString(), out var type))
            {
                TargetSearchType = (TargetSearchTypes)type;
            }
            if (param.ContainsKey("iscommon") && bool.TryParse(param["iscommon"]?.ToString(), out var isCommon))
            {
                IsAnalysisSameObject = isCommon;
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            try
            {
                LoadTargets();
                // Numbers of all loaded targets are taken, checked or not, with empty values and
                // duplicates removed.
                var numbers = TargetList.SelectMany(T => T.Children).Select(T => T.ElementNO).Where(T => !string.IsNullOrEmpty(T)).Distinct().ToList();
                // For person targets no filter view model is created, so FilterViewModel stays
                // null.
                if (TargetSearchType == TargetSearchTypes.Phone)
                {
                    FilterViewModel = new SelectCommunicateAnalysisFilterViewModel(TaskId);
                }
                else if (TargetSearchType == TargetSearchTypes.BankCard)
                {
                    FilterViewModel = new SelectFundAnalysisFilterViewModel(TaskId);
                }
                if (FilterViewModel != null)
                {
                    // The filter receives the target numbers under the key "targetlist" and is
                    // then initialized.
                    FilterViewModel.InitParm(new Dictionary<string, object> { { "targetlist", numbers } });
                    FilterViewModel.Initialized();
                    // The setter raises no change notice, so one is raised here once the filter is
                    // ready.
                    OnPropertyChanged("FilterViewModel");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "获取目标失败。");
            }
        }

        /// <summary>
        /// 读出目标；图中已有的目标预先勾选
        /// </summary>
        private void LoadTargets()
        {
            var onChart = new HashSet<string>();
            // If Context is not a node sequence, nothing is pre-checked.
            foreach (var node in (Context as IEnumerable<RelationshipNode>) ?? Enumerable.Empty<RelationshipNode>())
            {
                switch (node.Content)
                {
                    // Persons are matched by Id, while phones and cards are matched by number,
                    // just as the targets below are compared.
                    case PersonInfoModel person: onChart.Add(person.Id); break;
                    case PhoneInfoModel phone: onChart.Add(phone.PhoneNO); break;
                    case BankCardInfoModel card: onChart.Add(card.AccountNumber); break;
                }
            }
            // All targets of the chosen type go into this single group.
            var group = new TargetItemModel();
            switch (TargetSearchType)
            {
                case TargetSearchTypes.Phone:
                    group.Name = "目标号码";
                    // A null service reply or a null list adds no children.
                    foreach (var phone in RelationshipServiceProxy.Instance.GetTargetObject(TaskId)?.Phones ?? new List<PhoneDto>())
                    {
                        group.Children.Add(new TargetItemModel { Id = phone.Id, Name = phone.PhoneUser, ElementNO = phone.PhoneNo, IsChecked = onChart.Contains(phone.PhoneNo) });
                    }
                    break;
                case TargetSearchTypes.BankCard:
                    group.Name = "目标账号";
                    foreach (var card in RelationshipServiceProxy.Instance.GetTargetObject(TaskId)?.BankCards ?? new List<BankCardDto>())
                    {
                        group.Children.Add(new TargetItemModel { Id = card.Id, Name = card.AccountName, ElementNO = card.AccountNumber, IsChecked = onChart.Contains(card.AccountNumber) });
                    }
                    break;
                default:
                    group.Name = "目标人员";
                    foreach (var person in RelationshipServiceProxy.Instance.GetTargetList(TaskId, (int)TargetSearchTypes.Person) ?? new List<TargetDto>())
                    {
                        group.Children.Add(new TargetItemModel { Id = person.Id, Name = person.Name, ElementNO = person.ElementNO, IsChecked = onChart.Contains(person.Id) });
                    }
                    break;
            }
            // The collection is replaced on the UI thread, so the view bound to it is updated
            // there.
            InvokeOnUIThread(() =>
            {
                TargetList.Clear();
                TargetList.Add(group);
            });
        }

        private void ConfirmExecute(object obj)
        {
            // Only the children are checked; the group's own flag does not count.
            if (!TargetList.SelectMany(T => T.Children).Any(T => T.IsChecked))
            {
                TORTAVIOMessageBox.Show("提示", "请选择分析目标。");
                return;
            }
            MessageEventBus.Instance.Publish(MessageTokens.StartAnalysis, this, new MessageEventArgs { Source = this });
            // The window closes only after the message is published.
            this.Windowbase?.Close();
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase?.Close();
        }
    }

    /// <summary>
    /// 分析目标（或目标分组）
    /// </summary>
    public class TargetItemModel : ViewModelBase
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 号码、账号或人员编号
        /// </summary>
        public string ElementNO { get; set; }

        private bool _IsChecked;
        /// <summary>
        /// Setting a group's flag sets every child to the same value. A child's change does not
        /// update its parent.
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                // There is no equality check, so the notice is raised and the change pushed to
                // children on every set.
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
                foreach (var child in Children)
                {
                    child.IsChecked = value;
                }
            }
        }

        public ObservableCollection<TargetItemModel> Children { get; } = new ObservableCollection<TargetItemModel>();
    }
}
