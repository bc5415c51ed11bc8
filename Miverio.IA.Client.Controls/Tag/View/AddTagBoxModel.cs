/*
 * View model for the add-tag popup, which edits a comma-separated list of tag titles for one or
 * more tagged objects. InitParm takes the type, task id and tagged objects, and Initialized then
 * uses CustomTagClient to load the existing tags of a single object and the recent tags for the
 * objects' title types. The user types in CurrentTags or clicks recent tags to append them. When
 * the window loses activation it closes, and if the text was edited it hands the deduplicated
 * titles to ConfirmComplated.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Tag.View
{
    /// <summary>
    /// AddTagBoxModel
    /// </summary>
    [RegisterViewModelUrl(typeof(AddTagBox), "AddTagBoxModel", false)]
    public class AddTagBoxModel : RsWindowBase
    {
        /// <summary>
        /// Receives the final tag titles. While it is null, edits are dropped without notice.
        /// </summary>
        public Action<List<string>> ConfirmComplated = null;
        /// <summary>
        /// AddTagBoxModel
        /// </summary>
        public AddTagBoxModel()
        {
            this.OpenManagerCommand = new DelegateCommand(OpenManagerCommandExecute);
            this.DeactivatedCommand = new DelegateCommand(DeactivatedCommandExecute);

            this.AddTagTxtCommand = new DelegateCommand(AddTagTxtCommandExecute);
        }
        #region 界面属性

        /// <summary>
        /// Type goes into the manager window's URI as its type query value.
        /// </summary>
        public string Type;
        public string TaskId;
        /// <summary>
        /// 最近使用和推荐
        /// </summary>
        private ObservableCollection<ECustomTagModel> recentTagItemSource;
        public ObservableCollection<ECustomTagModel> RecentTagItemSource
        {
            get
            {
                return recentTagItemSource;
            }
            set
            {
                recentTagItemSource = value;
                OnPropertyChanged("RecentTagItemSource");
            }
        }

        /// <summary>
        /// 当前已使用
        /// </summary>
        private ObservableCollection<CustomTagModel> currentTagItemSource;
        public ObservableCollection<CustomTagModel> CurrentTagItemSource
        {
            get
            {
                return currentTagItemSource;
            }
            set
            {
                currentTagItemSource = value;
                // The changed flag is reset after the text is rebuilt, because the CurrentTags
                // setter marks it true. Without the reset, loading existing tags would count as a
                // user edit.
                CurrentTags = string.Join(",", value.Select(t => t.Title));
                CurrentTagsChenged = false;
                OnPropertyChanged("CurrentTagItemSource");
            }
        }

        /// <summary>
        /// 标签集
        /// </summary>
        private string currentTags = string.Empty;
        public string CurrentTags
        {
            get
            {
                return currentTags;
            }
            set
            {

                CurrentTagsChenged = true;
                // Full-width commas become ASCII commas so that every later split on ',' sees
                // them. For example, "a，b" becomes "a,b".
                currentTags = value.Replace('，', ',');
                OnPropertyChanged("CurrentTags");
            }

        }

        /// <summary>
        /// 标签集Changed
        /// </summary>
        private bool CurrentTagsChenged = false;

        #endregion

        #region 交互属性
        /// <summary>
        /// It starts as an empty list so that Initialized can run when InitParm supplied no data.
        /// </summary>
        private List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
        /// <summary>
        /// 管理BTN
        /// </summary>
        public DelegateCommand OpenManagerCommand { get; set; }
        /// <summary>
        /// 失活Command
        /// </summary>
        public DelegateCommand DeactivatedCommand { get; set; }

        /// <summary>
        /// 直接添加
        /// </summary>
        public DelegateCommand AddTagTxtCommand { get; set; }
        #endregion

        #region 交互方法

        /// <summary>
        /// 点击添加
        /// </summary>
        /// <param name="obj"></param>
        private void AddTagTxtCommandExecute(object obj)
        {
            var currentModel = obj as ECustomTagModel;
            if (currentModel == null)
            {
                return;
            }
            currentModel.IsChecked = false;
            var ctags = CurrentTags.Split(',');
            // Splitting an empty or blank string gives one element, so this case appends the title
            // without a leading comma. Example: "" becomes "work", then clicking "home" gives
            // "work,home", and clicking "work" again changes nothing.
            if (ctags.Length == 1 && string.IsNullOrWhiteSpace(ctags[0]))
            {
                CurrentTags += currentModel.Title;
                return;
            }
            // Matching is exact, so an entry typed with surrounding spaces does not count as the
            // same title.
            if (!ctags.Contains(currentModel.Title.ToString()))
            {
                CurrentTags += "," + currentModel.Title;
            }
        }
        /// <summary>
        /// 窗口失去激活
        /// </summary>
        /// <param name="obj"></param>
        private void DeactivatedCommandExecute(object obj)
        {
            //关闭
            Windowbase.Close();
            //当前标签集有变更
            if (CurrentTagsChenged)
            {
                CreateOrUpdateTags();
            }
        }

        /// <summary>
        /// 创建或更新交互
        /// </summary>
        private void CreateOrUpdateTags()
        {
            List<string> Tags = new List<string>();
            if (!string.IsNullOrWhiteSpace(CurrentTags))
            {
                // Blank entries are dropped but kept entries are not trimmed. Example: "a,,b,a, "
                // gives ["a","b","a"].
                var T1 = CurrentTags.Split(',').Where(T => !string.IsNullOrWhiteSpace(T)).ToList();
                // FindIndex returns the first position of a value, so only first occurrences
                // survive, in their original order. ["a","b","a"] becomes ["a","b"].
                Tags = T1.Where((x, i) => T1.FindIndex(z => z == x) == i).ToList();
            }
            //交互
            ConfirmComplated?.Invoke(Tags);
        }

        /// <summary>
        /// 打开标签管理窗口
        /// </summary>
        /// <param name="obj"></param>
        private void OpenManagerCommandExecute(object obj)
        {
            //打开标签管理窗口
            this.Parent.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddTagManagerViewModel?type=" + Type), (para) =>
            {
                //回调
                var viewmodel = para as AddTagManagerViewModel;
                if (viewmodel != null)
                {
                    viewmodel.ConfirmComplated = (data) =>
                    {

                    };
                }
            });
        }

       #endregion

        #region 初始参数

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="param"></param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param == null)
            {
                // A null dictionary leaves Type, TaskId and the default empty list unchanged.
                return;
            }
            // The dictionary indexer throws for a missing key, so "type", "taskid" and "data" must
            // all be present even when null.
            if (param["type"] != null)
            {
                Type = param["type"].ToString();
            }
            if (param["taskid"] != null)
            {
                TaskId = param["taskid"].ToString();
            }
            if (param["data"] != null)
            {
                // The 'as' cast yields null when the value is a different type.
                TagApplyModels = param["data"] as List<ModifyApplyCustomTagModel>;
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化加载
        /// </summary>
        public override void Initialized()
        {
            try
            {
                //选中对象，默认加载已标记标签
                if (TagApplyModels.Count == 1)
                {
                    var currenttaglists = CustomTagClient.Instance.GetTagsByTagValue(TaskId, TagApplyModels.First().TagValue);
                    if (currenttaglists != null && currenttaglists.Tags != null)
                    {
                        CurrentTagItemSource = new ObservableCollection<CustomTagModel>(currenttaglists.Tags);
                    }
                }

                var Ttitltypes = TagApplyModels.Select(T => T.TitleType).ToList();
                // The title types are deduplicated with the same first-occurrence filter, and
                // eight recent tags are requested for them.
                var Dtitletypes = Ttitltypes.Where((x, i) => Ttitltypes.FindIndex(z => z == x) == i).ToList();
                var ctags = CustomTagClient.Instance.GetRecentTags(Dtitletypes, 8);
                if (ctags != null && ctags.Any())
                {
                    var etags = ctags.MapToList<ECustomTagModel>();
                    etags.ForEach(t => t.IsEnabled = true);
                    RecentTagItemSource = new ObservableCollection<ECustomTagModel>(etags);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the popup still opens with whatever was
                // loaded before the error.
                ex.CatchAndLog();
            }
        }


        #endregion
    }
}
