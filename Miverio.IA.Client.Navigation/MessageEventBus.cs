/*
 * Process-wide publish/subscribe channel for messages between pages. Handlers are stored per
 * MessageToken, and tokens with the same Guid match because MessageToken compares Id strings.
 * Subscribe and UnSubscribe change the handler lists under a lock. Publish copies the list under
 * the lock and calls the handlers outside it, so a handler may subscribe or unsubscribe without
 * disturbing the delivery in progress. The handler table is static, so every MessageEventBus
 * instance shares the same subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// page间信息传递事件总线
    /// </summary>
    public class MessageEventBus
    {
        /// <summary>
        /// EventBus实例
        /// </summary>
        public static MessageEventBus Instance
        {
            get
            {
                // Created lazily on first access; subscriptions live in the static table whichever
                // instance is used.
                return _EventBus ?? (_EventBus = new MessageEventBus());
            }
        }

        private readonly object sync = new object();

        /// <summary>
        /// 订阅事件
        /// </summary>
        /// <param name="token">事件类型标志</param>
        /// <param name="eventHandler">订阅处理委托</param>
        public void Subscribe(MessageToken token, MessageEventHandler eventHandler)
        {
            lock (sync)
            {
                if (_EventHandlers.ContainsKey(token))
                {
                    var deds = _EventHandlers[token];
                    if (deds != null)
                    {
                        // A handler equal to one already listed is not added again, so subscribing
                        // twice still delivers once. Two MessageEventHandler delegates are equal
                        // when they share target and method.
                        if (!deds.Exists(deh => _EventHandlerEquals(deh, eventHandler)))
                        {
                            deds.Add(eventHandler);
                        }
                    }
                    else
                    {
                        deds = new List<object>();
                        deds.Add(eventHandler);
                    }
                }
                else
                {
                    _EventHandlers.Add(token, new List<object>() { eventHandler });
                }
            }
        }


        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="token">事件类型标志</param>
        /// <param name="eventHandler">取消订阅处理委托</param>
        public void UnSubscribe(MessageToken token, MessageEventHandler eventHandler)
        {
            lock (sync)
            {
                if (_EventHandlers.ContainsKey(token))
                {
                    var deds = _EventHandlers[token];
                    if (deds != null)
                    {
                        if (deds.Exists(deh => _EventHandlerEquals(deh, eventHandler)))
                        {
                            // Only the first equal handler is removed; unknown tokens or handlers
                            // are ignored.
                            var deh_del = deds.First((deh) => _EventHandlerEquals(deh, eventHandler));
                            deds.Remove(deh_del);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 发布事件
        /// </summary>
        public void Publish(MessageToken token, object sender = null, MessageEventArgs args = null)
        {
            List<object> deds = null;
            lock (sync)
            {
                if (_EventHandlers.ContainsKey(token))
                {
                    var deds_tobepublish = _EventHandlers[token];
                    if (deds_tobepublish != null && deds_tobepublish.Count > 0)
                    {
                        // The snapshot is taken while locked, so the loop below does not see later
                        // changes.
                        deds = deds_tobepublish.ToList();
                    }
                }
            }
            
            if (deds != null)
            {
                // Handlers run in subscription order on the publishing thread; an exception from
                // one stops the rest and reaches the caller.
                foreach (var item in deds)
                {
                    (item as MessageEventHandler)(sender, args);
                }
            }
        }

        /// <summary>
        /// 发布事件（泛型发送者）
        /// </summary>
        public void Publish<T>(MessageToken token, T sender, MessageEventArgs args = null)
        {
            Publish(token, (object)sender, args);
        }

        /// <summary>
        /// EventHandler比较
        /// </summary>
        /// <param name="o1">源对象</param>
        /// <param name="o2">目标对象</param>
        /// <returns>bool</returns>
        readonly Func<object, object, bool> _EventHandlerEquals = (o1, o2) =>
            {
                // Delegates are compared by value; any other pair counts as equal when their
                // runtime types match.
                var t1 = o1.GetType();
                var t2 = o2.GetType();

                if (o1 is MessageEventHandler && o2 is MessageEventHandler)
                {
                    return o1.Equals(o2);
                }

                return t1 == t2;
            };

        static volatile MessageEventBus _EventBus = null;
        /// <summary>
        /// Lookups rely on MessageToken's Equals and GetHashCode, both based on the Id string.
        /// </summary>
        static Dictionary<MessageToken, List<object>> _EventHandlers = new Dictionary<MessageToken, List  <object>>();
    }
}
