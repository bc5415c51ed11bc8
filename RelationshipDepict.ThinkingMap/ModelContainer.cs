/*
 * Keeps one shared instance per Id of synchronized model objects, so callers asking for an Id that
 * is already stored get the stored object back. Objects enter through GetObject(o, ...), which
 * adds them or revives deleted ones and can record a reference key. UpdateObject copies incoming
 * values onto the stored instance, and Remove drops a key and marks the object DELETE once no keys
 * remain. Deleted entries stay in the store, and CheckName and GetAllObject filter them out by
 * default, until DeleteKey or Clear drops them.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.ThinkingMap
{
    public class ModelContainer
    {
        public event SynchroEventHandler SynchroEvent;
        #region 属性
        private static ModelContainer _container;
        /// <summary>
        /// Creates the shared container on first read; every later read returns that same instance.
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
        #endregion

        /// <summary>
        /// Maps each Id to its stored object.
        /// </summary>
        private ConcurrentDictionary<string, ISynBaseModel> ModelList = new ConcurrentDictionary<string, ISynBaseModel>();

        /// <summary>
        /// Maps each Id to its reference keys, with one entry per quoted GetObject call, so
        /// duplicates are kept.
        /// </summary>
        private ConcurrentDictionary<string, List<string>> ModelQuote = new ConcurrentDictionary<string, List<string>>();

        /// <summary>
        /// 更新对象的方法
        /// </summary>
        public Dictionary<Type, Action<ISynBaseModel, ISynBaseModel>> UpdateModeMethod { get; private set; } = new Dictionary<Type, Action<ISynBaseModel, ISynBaseModel>>();

        public event Action<ISynBaseModel> AddedEvent;

        /// <summary>
        /// 只查询对象，不做修改
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ISynBaseModel GetObject(string id)
        {
            ISynBaseModel rlt = null;
            if (id != null)
            {
                ModelList.TryGetValue(id, out rlt);
            }

            return rlt;
        }

        /// <summary>
        /// 更新对象的方法
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public T UpdateObject<T>(T o) where T : class, ISynBaseModel
        {
            if (o == null) return o;
            // rlt is null when the Id is unknown or the stored object is not a T; o is then not
            // stored and null is returned.
            T rlt = GetObject(o.Id) as T;
            if (rlt != null && !rlt.Equals(o))
            {
                // A registered updater, chosen by the runtime type of o, receives (stored,
                // incoming); otherwise MapToValue copies o onto the stored object.
                if (UpdateModeMethod.ContainsKey(o.GetType()))
                {
                    UpdateModeMethod[o.GetType()](rlt, o);

                }
                else
                {
                    o.MapToValue(rlt);
                }

                // A NEW object keeps NEW, so an object not yet saved is not reported as an update.
                if (rlt.OperationType != OperationType.NEW)
                { rlt.OperationType = OperationType.UPDATE; }

                rlt.UpdatePropertyChanged();
            }
            return rlt;
        }

        /// <summary>
        /// 获取对象，如果没有加入 o
        /// </summary>
        /// <param name="o">o为null时返回o</param>
        /// <param name="quote">如果为true则以key添加一个引用</param>
        /// <param name="key"></param>
        /// <returns></returns>
        public ISynBaseModel GetObject(ISynBaseModel o, bool quote = false, string key = "")
        {
            if (o == null) { return o; }

            ISynBaseModel rlt = null;
            if (o != null && o.Id != null)
            {
                // For a new Id, o itself is stored and returned; for a known Id, the stored
                // instance is returned, and o's values are copied onto it only if it was marked
                // DELETE.
                rlt = ModelList.AddOrUpdate(o.Id, o, (k, v) =>
                {
                    //如果被删除后又添加了需要更新
                    if (v.OperationType == OperationType.DELETE)
                    {
                        o.MapToValue(v);
                    }
                    return v;
                });
                // The revived object becomes UPDATE, since it exists again but was stored before.
                if (rlt.OperationType == OperationType.DELETE)
                {
                    rlt.OperationType = OperationType.UPDATE;
                }
                // Subscribers are called for both newly added and already stored objects.
                if (AddedEvent != null)
                {
                    AddedEvent.GetInvocationList()
                           .ToList()
                           .ForEach(T => (T as Action<ISynBaseModel>)(rlt));
                }
            }
            if (quote)
            {
                // Each call appends the key, so a key added twice needs two Remove calls.
                ModelQuote.AddOrUpdate(o.Id, new List<string>() { key },
                    (k, v) =>
                    {
                        v.Add(key);
                        return v;
                    });
            }

            return rlt;
        }

        public void AddOrUpdateObject(ISynBaseModel o)
        {
            // o must not be null, because o.Id is read directly.
            if (this.GetObject(o.Id) == null)
            {
                this.GetObject(o);
            }
            else
            {
                this.UpdateObject(o);
            }
        }

        /// <summary>
        /// 减少一个引用关系，如果数量减少为0，标记为删除
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public ISynBaseModel Remove(ISynBaseModel o, string key = "")
        {
            List<string> refs = null;
            if (!this.ModelQuote.TryGetValue(o?.Id, out refs))
            {
                refs = new List<string>();
            }

            // Only the first matching key is removed; an unknown key leaves the list unchanged.
            refs.Remove(refs.FirstOrDefault(T => T == key));

            var rlt = o;
            // An object that was never quoted has no keys, so the first Remove marks it DELETE.
            // The caller's o is returned, not the stored instance.
            if (refs.Count == 0)
            {
                ISynBaseModel m = this.GetObject(o?.Id);
                if (m != null)
                {
                    m.OperationType = OperationType.DELETE;
                }

            }

            return rlt;
        }

        /// <summary>
        /// 根据 key 删除对象
        /// </summary>
        /// <param name="key"></param>
        public void DeleteKey(string key)
        {
            ISynBaseModel o;
            // Removes the object outright; its reference keys in ModelQuote remain.
            this.ModelList.TryRemove(key, out o);
        }


        public void ExecuteSynchro(SynchroEventArgs e)
        {
            if (SynchroEvent == null) { return; }
            foreach (SynchroEventHandler ev in SynchroEvent.GetInvocationList())
            {
                // Handlers receive e.Source as the sender.
                ev(e.Source, e);
            }
        }

        public void Clear()
        {
            this.ModelList.Clear();
            this.ModelQuote.Clear();
            // SynchroEvent subscribers are kept.
            this.AddedEvent = null;
        }

        public bool CheckName<T>(string name, params string[] ignoreIds) where T : class, ISynBaseModel
        {
            // Returns true when the name is already used. Every object that is not deleted
            // counts, so only deleted objects never cause a clash.
            return ModelList.Values.Where(p => p is T && !ignoreIds.Contains(p.Id)).Any(t => t.OperationType != OperationType.DELETE && t.ValidName == name);
        }

        public IEnumerable<T> GetAllObject<T>(bool ignoredeleted = true) where T : class, ISynBaseModel
        {
            if (ignoredeleted)
            {
                // The query is lazy, so it reflects the store at the time it is enumerated.
                return ModelList.Values.Where(t => t is T).Where(t => t.OperationType != OperationType.DELETE).Cast<T>();
            }
            else
            {
                return ModelList.Values.Where(t => t is T).Cast<T>();
            }
        }

    }
}
