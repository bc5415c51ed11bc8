/*
 * Base view model that keeps a tag value and task id and refreshes its TagsModel from
 * CustomTagClient on one background worker shared by all instances. TagInitCommandExecute stores
 * the tag value, subscribes TagChange to TagChangeEvent, and calls TagChange once itself.
 * TagChange queues the instance when the message sender equals its tag value. The first instance
 * constructed creates the static queue, the event and a never-ending task that drains the queue.
 * TaskId must be set before an instance is drained, or it is skipped.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Common;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 标签展示模型
    /// </summary>
    public class TagModelBase : ViewModelBase
    {
        /// <summary>
        /// 标签值
        /// </summary>
        private string _TagValue;

        /// <summary>
        /// 任务Id
        /// </summary>
        private string _taskId;

        /// <summary>
        /// 标签对象
        /// </summary>
        private TagsModel _TagObject;

        /// <summary>
        /// 标签消费线程事件
        /// </summary>
        private static ManualResetEvent tagConsumeEvent;

        /// <summary>
        /// 标签消费队列
        /// </summary>
        private static ConcurrentQueue<TagModelBase> tagConsumeQueue;

        /// <summary>
        /// 构造
        /// </summary>
        public TagModelBase()
        {
            // Starts with an empty TagsModel so bindings and TagObjectFilter have a value before
            // the first load. Every constructor call goes through TagConsumerInit, which does real
            // work only once.
            this.TagObject = new TagsModel();
            TagConsumerInit();
        }

        /// <summary>
        /// 标签值
        /// </summary>
        public string TagValue
        {
            get
            {
                return _TagValue;
            }
            set
            {
                this._TagValue = value;
            }
        }

        /// <summary>
        /// 任务Id
        /// </summary>
        public string TaskId
        {
            get
            {
                return _taskId;
            }
            set
            {
                this._taskId = value;
            }
        }
        /// <summary>
        /// 标签集合对象--双向绑定
        /// </summary>
        public TagsModel TagObject
        {
            get
            {
                return this._TagObject;
            }
            set
            {
                this._TagObject = value;
                this.OnPropertyChanged("TagObject");
                // TagObjectFilter is derived from TagObject, so it is notified here too. When the
                // consumer task sets TagObject, both notifications are raised on that task's
                // thread.
                this.OnPropertyChanged("TagObjectFilter");
            }
        }

        /// <summary>
        /// 标签集合字符串对象--用于查询过滤器
        /// </summary>
        public string TagObjectFilter
        {
            get
            {
                // Yields the titles joined by commas via TagsModel.ToString: tags A and B give
                // "A,B".
                if (this.TagObject != null)
                    return this.TagObject.ToString();
                return "";
            }
        }

        /// <summary>
        /// 标签初始化命令
        /// 根据传入的标签值 初始化标签属性
        /// </summary>
        public DelegateCommand TagInitCommand
        {
            get
            {
                return new DelegateCommand(TagInitCommandExecute);
            }
        }

        /// <summary>
        /// 标签初始化命令执行
        /// </summary>
        /// <param name="obj">标签值</param>
        public void TagInitCommandExecute(object obj)
        {
            // A null value, or one whose text is empty, returns before TagValue changes or
            // anything is subscribed.
            if (obj == null)
            {
                return;
            }
            //数据源
            string tagDatas = obj.ToString();
            if (string.IsNullOrEmpty(tagDatas))
            {
                return;
            }
            this.TagValue = tagDatas;

            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagChangeEvent, TagChange);
            //订阅和取消订阅是一对 先取消再订阅 保证订阅唯一
            //这样可以避免内存泄漏问题
            MessageEventBus.Instance.Subscribe(MessageTokens.TagChangeEvent, TagChange);
            // This direct call, with the instance's own tag value as sender, queues an immediate
            // load without waiting for a bus message.
            TagChange(this.TagValue, new MessageEventArgs());
        }

        /// <summary>
        /// 标签变更消息事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void TagChange(object sender, MessageEventArgs args)
        {
            if (sender != null && this.TagValue != null)
            {
                string tagValue = sender as string;
                // Messages for other tag values are ignored. A matching one queues this instance
                // even if it is already queued, so it may be fetched twice.
                if (tagValue != null && tagValue.Equals(this.TagValue))
                {
                    StartConsume(this);
                }
            }
        }

        /// <summary>
        /// 标签消费者线程初始化
        /// </summary>
        private void TagConsumerInit()
        {
            // 双层校验锁
            if (tagConsumeQueue == null)
            {
                lock (lockObj)
                {
                    if (tagConsumeQueue == null)
                    {
                        tagConsumeQueue = new ConcurrentQueue<TagModelBase>();
                        // The event is created signaled, so the worker's first pass runs at once
                        // on an empty queue and then resets it.
                        tagConsumeEvent = new ManualResetEvent(true);

                        // The loop never exits. It blocks again only when the queue is empty after
                        // a drain, so items added during a drain are taken on the next pass.
                        Task.Factory.StartNew(() =>
                        {
                            while (true)
                            {
                                tagConsumeEvent.WaitOne();
                                TagConsume();
                                if (tagConsumeQueue.Count == 0)
                                {
                                    tagConsumeEvent.Reset();
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        ///  标签消费者开始消费
        /// </summary>
        private void StartConsume(TagModelBase model)
        {
            if (tagConsumeQueue != null)
            {
                tagConsumeQueue.Enqueue(model);
                tagConsumeEvent.Set();
            }
        }

        /// <summary>
        /// 标签消费者消费
        /// </summary>
        private static void TagConsume()
        {
            try
            {
                while (tagConsumeQueue.Count > 0)
                {
                    TagModelBase tagModelBase;
                    if (tagConsumeQueue.TryDequeue(out tagModelBase))
                    {
                        // Items with an empty TagValue or TaskId are dequeued and dropped without
                        // a fetch.
                        if (tagModelBase != null && !string.IsNullOrEmpty(tagModelBase.TagValue)
                            && !string.IsNullOrEmpty(tagModelBase.TaskId))
                        {
                            // 获取实时的所有标签
                            ObjectCustomTagModel objectCustomTags = CustomTagClient.Instance.GetTagsByTagValue(tagModelBase.TaskId
                                   , tagModelBase.TagValue);
                            // A null result or null Tags keeps the existing TagObject. Otherwise a
                            // new TagsModel copy replaces it, and that new object is what makes a
                            // bound TagButtonShowList redraw.
                            if (objectCustomTags != null && objectCustomTags.Tags != null)
                            {
                                TagsModel tagObject = new TagsModel()
                                {
                                    Tags = new System.Collections.ObjectModel.ObservableCollection<CustomTagModel>(objectCustomTags.Tags)
                                };
                                tagModelBase.TagObject = tagObject;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One failure ends this drain, and the item that failed is lost. The remaining
                // items stay queued, so the worker skips the reset and drains again.
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// 执行与释放或重置非托管资源相关的应用程序定义的任务。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Removes the TagChange handler so later tag messages stop queueing this instance.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagChangeEvent, TagChange);
            base.Dispose(disposing);
        }

        /// <summary>
        /// This hides the base Dispose and forwards to it, so calls through this type also run
        /// the unsubscribe above.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Static field initializers run before any constructor, so the lock exists before
        /// TagConsumerInit first uses it.
        /// </summary>
        private static object lockObj = new object();
    }
}
