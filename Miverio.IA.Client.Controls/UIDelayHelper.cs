using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// Delays actions and runs only the last one. AddExecute starts the timer only for the first
    /// queued action, so the delay counts from that first add, not from the latest. Example: with a
    /// delay of 300, adding A at 0 and B at 100 runs only B, at about 300.
    /// </summary>
    public class UIDelayHelper
    {
        private System.Threading.Timer _timer;
        List<Action> _executes = new List<Action>();
        public UIDelayHelper(int delayMillionSeconds)
        {
            DelayMillionSeconds = delayMillionSeconds;
            // The timer is created stopped, because the due time is Infinite.
            _timer = new System.Threading.Timer(TimmerCallback, null, System.Threading.Timeout.Infinite, DelayMillionSeconds);
        }

        public int DelayMillionSeconds { get; private set; }

        public void Stop()
        {
            // The queued action is dropped with the timer, so the next add starts it again.
            lock (_executes)
            {
                _executes.Clear();
                _timer.Change(System.Threading.Timeout.Infinite, DelayMillionSeconds);
            }
        }

        public void AddExecute(Action execute)
        {
            lock (_executes)
            {
                _executes.Add(execute);
                if (_executes.Count == 1)
                {
                    _timer.Change(DelayMillionSeconds, DelayMillionSeconds);
                }
            }


        }

        private void TimmerCallback(object state)
        {
            Action DoAction = null;
            lock (_executes)
            {
                if (_executes.Count == 0)
                {
                    return;
                }
                // Only the most recent action runs; earlier queued ones are discarded.
                DoAction = _executes.LastOrDefault();
                _executes.Clear();
                // Stopped inside the lock, so an action added right after restarts the timer.
                _timer.Change(System.Threading.Timeout.Infinite, DelayMillionSeconds);
            }
            // The action runs outside the lock and is dispatched to the UI thread, so it can
            // safely touch controls.
            Telerik.Windows.Controls.ViewModelBase.InvokeOnUIThread(() =>
            {
                DoAction.Invoke();
            });
        }
    }
}
