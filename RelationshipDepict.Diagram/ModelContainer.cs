/*
 * Keeps a shared in-memory registry of synchronisable models keyed by Id, plus a per-Id list of
 * reference keys. Objects enter through GetObject(ISynModel), which keeps the first instance
 * stored for an Id and hands that instance back, so callers work on the stored object.
 * UpdateObject copies incoming values onto that stored object. Deletion is soft: OperationType is
 * set to Delete instead of removing the entry, and GetAllObject and CheckName skip deleted objects
 * by default. AddedEvent fires after each store with a non-null Id, and SynchroEvent fires when
 * ExecuteSynchro is called.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Diagram.Object;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 同步事件
    /// </summary>
    /// <param name="sender">同步发起方</param>
    /// <param name="e">同步事件参数</param>
    public delegate void SynchroEventHandler(object sender, SynchroEventArgs e);

    /// <summary>
    /// 数据容器
    /// </summary>
    public class ModelContainer
    {
        /// <summary>
        /// Per-type merge routines, keyed by the runtime type of the incoming object. When an entry
        /// exists, UpdateObject calls it with (stored, incoming) instead of MapToValue.
        /// </summary>
        public Dictionary<Type, Action<ISynModel, ISynModel>> UpdateModeMethod { get; private set; } = new Dictionary<Type, Action<ISynModel, ISynModel>>();
        /// <summary>
        /// 数据容器
        /// </summary>
        private ConcurrentDictionary<string, ISynModel> ModelList = new ConcurrentDictionary<string, ISynModel>();

        /// <summary>
        /// Maps an object Id to the keys that reference it. Remove drops one key, and the object is
        /// marked deleted once the list is empty.
        /// </summary>
        private ConcurrentDictionary<string, List<string>> ModelQuote = new ConcurrentDictionary<string, List<string>>();//每个元素的引用

        #region ====单实例===
        private static ModelContainer _container;

        /// <summary>
        /// 单实例
        /// </summary>
        public static ModelContainer Current
        {
            get
            {
                if (_container == null)
                {
                    _container = new ModelContainer();
                }

                return _container;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public ModelContainer()
        {
        }
        #endregion

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ISynModel GetObject(string id)
        {
            // A null id returns null without a lookup, since ConcurrentDictionary rejects null
            // keys.
            ISynModel rlt = null;
            if (id != null)
            {
                this.ModelList.TryGetValue(id, out rlt);
            }
            return rlt;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        public T UpdateObject<T>(T o) where T : class, ISynModel
        {
            // Merges o into the stored instance with the same Id and returns that stored instance.
            // If nothing is stored under o.Id, it returns null and stores nothing;
            // AddOrUpdateObject covers that case.
            if (o == null)
            {
                return o;
            }
            var old = GetObject(o.Id) as T;

            // If o is the stored instance itself, or Equals treats the two as equal, nothing is
            // copied or flagged and the stored instance is returned unchanged.
            if (old != null && !old.Equals(o))
            {
                if (UpdateModeMethod.ContainsKey(o.GetType()))
                {
                    UpdateModeMethod[o.GetType()].Invoke(old, o);
                }
                else
                {
                    o.MapToValue(old);
                }
                // An object flagged New keeps that flag. Any other state, including Delete,
                // becomes Update.
                if (old.OperationType != OperationType.New)
                {
                    old.OperationType = OperationType.Update;
                }
                old.UpdatePropertyChanged();
            }
            return old;
        }


        public ISynModel GetObject(ISynModel o, bool quote = false, string key = "")
        {
            if (o == null)
            {
                return o;
            }
            ISynModel rlt = null;
            if (o != null && o.Id != null)
            {
                // AddOrUpdate keeps the instance already stored under this Id, and o is added only
                // when the Id is new. If the stored instance is soft-deleted, o's values are
                // copied onto it, so the old instance is revived with fresh data instead of being
                // replaced.
                rlt = this.ModelList.AddOrUpdate(o.Id, o, (k, v) =>
                {
                    if (v.OperationType == OperationType.Delete)
                    {
                        o.MapToValue(v);
                    }
                    return v;
                });
                // The revived object is flagged Update, so GetAllObject and CheckName see it
                // again.
                if (rlt.OperationType == OperationType.Delete)
                {
                    rlt.OperationType = OperationType.Update;
                }

                var sn = this.AddedEvent;
                if (sn != null)
                {
                    // Each handler receives the stored instance, which may differ from o. This
                    // runs even when the object was already present and not deleted.
                    sn.GetInvocationList().ToList().ForEach(T =>
                    {
                        (T as Action<ISynModel>).Invoke(rlt);
                    });
                }
            }


            //if the obj is start to be a new's child,we should add a quote to it.
            if (quote)
                this.ModelQuote.AddOrUpdate(o.Id, new List<string> { key }, (k, v) =>
                {
                    // The key is appended even if it is already in the list. A key added twice
                    // therefore needs two Remove calls with that key before the object is marked
                    // deleted.
                    v.Add(key);
                    return v;
                });

            return rlt;
        }


        public event Action<ISynModel> AddedEvent;

        /// <summary>
        /// Stores o when its Id is unknown, and otherwise merges it into the stored instance. A
        /// null Id stores nothing.
        /// </summary>
        public void AddOrUpdateObject(ISynModel o)
        {
            if (this.GetObject(o.Id) == null)
            {
                this.GetObject(o);
            }
            else
                this.UpdateObject(o);
        }

        /// <summary>
        /// Removes one occurrence of key from the object's reference list, then soft-deletes the
        /// stored object if no references remain. An object never added with quote has no list, so
        /// a single Remove marks it deleted at once. The argument is returned as given.
        /// </summary>
        public ISynModel Remove(ISynModel o, string key = "")
        {
            if (!ModelQuote.TryGetValue(o?.Id, out List<string> v))
            {
                v = new List<string>();
            }
            v.Remove(v.FirstOrDefault(T => (T == key)));

            var rlt = o;
            if (v.Count == 0)
            {
                var rule = this.GetObject(o?.Id);
                if (rule != null)
                {
                    rule.OperationType = OperationType.Delete;
                }
            }
            return rlt;
        }

        public event SynchroEventHandler SynchroEvent;

        /// <summary>
        /// Calls each SynchroEvent handler in turn, passing e.Source as the sender rather than the
        /// container.
        /// </summary>
        public void ExecuteSynchro(SynchroEventArgs e)
        {
            if (SynchroEvent == null)
            {
                return;
            }

            foreach (var item in SynchroEvent.GetInvocationList())
            {
                ((SynchroEventHandler)item).Invoke(e.Source, e);
            }
        }

        /// <summary>
        /// Empties both maps and detaches AddedEvent handlers. SynchroEvent subscribers and
        /// UpdateModeMethod entries stay in place.
        /// </summary>
        public void Clear()
        {
            this.ModelList.Clear();
            this.ModelQuote.Clear();
            AddedEvent = null;
        }

        /// <summary>
        /// 判断名称是否存在
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="ignoreIds"></param>
        /// <returns></returns>
        public bool CheckName<T>(string name, params string[] ignoreIds) where T : class, ISynModel
        {
            // Every object that is not deleted counts. Names are compared exactly.
            return ModelList.Values.Where(p => p is T && !ignoreIds.Contains(p.Id))
                .Any(t => t.OperationType != OperationType.Delete && t.ValidName == name);
        }
        /// <summary>
        /// 获取所有
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ignoredeleted"></param>
        /// <returns></returns>
        public IEnumerable<T> GetAllObject<T>(bool ignoredeleted = true) where T : class, ISynModel
        {
            if (ignoredeleted)
            {
                // Objects of types derived from T are included. With ignoredeleted false,
                // soft-deleted objects are returned as well.
                return this.ModelList.Values.Where(t => t is T).Where(t => !(t.OperationType == OperationType.Delete)).Cast<T>();
            }

            return this.ModelList.Values.Where(t => t is T).Cast<T>();
        }
    }
    /// <summary>
    /// 同步事件参数
    /// </summary>
    public class SynchroEventArgs : EventArgs
    {
        public object Source { get; set; }

        /// <summary>
        /// 同步发起方
        /// </summary>
        public string Ower { get; set; }

        /// <summary>
        /// 同步数据
        /// </summary>
        public object Paramaters { get; set; }

        /// <summary>
        /// 事件类型
        /// </summary>
        public string EventType = string.Empty;
    }
}
