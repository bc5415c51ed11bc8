/*
 * Runs queued callbacks on the UI dispatcher, counting down once per second. Each entry's Time is
 * decremented on each tick, and when it reaches 0 its Func is queued at Background priority. The
 * Func's return value becomes the new Time: a positive number repeats the countdown, and -1
 * removes the entry on the next tick.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 带后台线程的UI线程定时器
    /// </summary>
    public class UIBackgroundTimer
    {
        /// <summary>
        /// Shared by every caller; AddAction may run on any thread, so both it and CallBack lock
        /// this list.
        /// </summary>
        static List<Info> _Actions = new List<Info>();

        class Info
        {
            public int Time { get; set; }
            public object Param { get; set; }
            public Func<object, int> Func { get; set; }
        }

        /// <summary>
        /// Creating the DispatcherTimer here needs Application.Current, so the first use of this
        /// class must come after the application exists.
        /// </summary>
        static UIBackgroundTimer()
        {
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 1),
                System.Windows.Threading.DispatcherPriority.Normal, CallBack, Application.Current.Dispatcher);
            timer.Start();
        }

       

        static void CallBack(object sender, EventArgs e)
        {
            lock (_Actions)
            {
                _Actions.RemoveAll(t => t.Time == -1);
                foreach (var item in _Actions)
                {
                    // Example: AddAction with time 3 is counted down 3, 2, 1, 0 over three ticks,
                    // and the fourth tick queues the Func. The Func therefore runs about three to
                    // four seconds after the add, depending on where the timer was in its
                    // one-second cycle.
                    if (item.Time == 0)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { item.Time = item.Func(item.Param); }),
                            System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else
                    {
                        item.Time--;
                    }
                }
            }
        }

        public static void AddAction(object obj, int time, Func<object, int> func)
        {
            lock (_Actions)
            {
                _Actions.Add(new Info() { Time = time, Func = func, Param = obj });
            }
        }
        

    }
}
