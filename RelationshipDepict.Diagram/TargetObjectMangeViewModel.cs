/*
 * Holds a task's target statistics and the target objects shown on the diagram. The constructor
 * starts loading the statistics on a worker thread and returns at once, so Statistics is null
 * until the load finishes. LoadComplated is set whether the load succeeds or fails, so anything
 * waiting on it is always released. AddTarget and RemoveTarget change Targets only on the UI
 * thread.
 */
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系图中的目标对象（关注的人员、号码、账号）
    /// </summary>
    public class TargetObjectMangeViewModel : ViewModelBase
    {
        public TargetObjectMangeViewModel(string taskId)
        {
            TaskId = taskId;
            Task.Run(() => Load());
        }

        public string TaskId { get; private set; }

        /// <summary>
        /// 加载完成后置位
        /// </summary>
        public ManualResetEvent LoadComplated { get; } = new ManualResetEvent(false);

        /// <summary>
        /// 目标对象统计
        /// </summary>
        public TargetObjectStatisticsDto Statistics { get; private set; }

        /// <summary>
        /// 图中的目标对象
        /// </summary>
        public ObservableCollection<ISynModel> Targets { get; } = new ObservableCollection<ISynModel>();

        private void Load()
        {
            try
            {
                Statistics = RelationshipServiceProxy.Instance.GetTargetObject(TaskId);
                OnPropertyChanged("Statistics");
            }
            catch (Exception e)
            {
                // A failed load is logged, and Statistics stays null.
                e.CatchAndLog();
            }
            finally
            {
                LoadComplated.Set();
            }
        }

        /// <summary>
        /// 加入目标
        /// </summary>
        public void AddTarget(params ISynModel[] models)
        {
            InvokeOnUIThread(() =>
            {
                // Nulls and models already in the list are skipped.
                foreach (var model in models.Where(m => m != null && !Targets.Contains(m)))
                {
                    Targets.Add(model);
                }
            });
        }

        /// <summary>
        /// 移出目标
        /// </summary>
        public void RemoveTarget(params ISynModel[] models)
        {
            InvokeOnUIThread(() =>
            {
                foreach (var model in models)
                {
                    // Removing a model that is not in the list has no effect.
                    Targets.Remove(model);
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            // The wait handle is released here, so it must not be waited on after disposal.
            LoadComplated.Dispose();
            base.Dispose(disposing);
        }
    }
}
