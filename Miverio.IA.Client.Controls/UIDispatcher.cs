/*
 * Starts new STA background threads that each run their own WPF Dispatcher loop, for UI work off
 * the main thread. RunNew blocks until the new thread has created its dispatcher and returns it,
 * rethrowing any setup exception on the caller. RunNewAsync reports the same result through the
 * callback handed out by Create instead of blocking. In both methods, an exception escaping the
 * loop is rethrown on the caller's dispatcher with its stack trace preserved.
 */
namespace Miverio.IA.Client.Controls
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using Telerik.Windows.Controls;
    using Miverio.IA.LogService.LogLocal;
    public static class UIDispatcher
    {
        public static DispatcherAsyncOperation<Dispatcher> RunNewAsync(string name = null)
        {
            DispatcherAsyncOperation<Dispatcher> op = DispatcherAsyncOperation<Dispatcher>.Create(out Action<Dispatcher, Exception> reportResult);
            // Captured on the calling thread, where Dispatcher.CurrentDispatcher creates a
            // dispatcher if the thread has none; this dispatcher later receives any exception from
            // the new loop.
            var originDispatcher = Dispatcher.CurrentDispatcher;
            Thread thread = new Thread(() =>
            {
                try
                {
                    var d = Dispatcher.CurrentDispatcher;
                    // Installs a context so that asynchronous continuations started on this thread
                    // resume on its dispatcher.
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(d));
                    reportResult(d, null);
                }
                catch (Exception ex)
                {
                    reportResult(null, ex);
                }
                try
                {
                    Dispatcher.Run();
                }
                catch (Exception ex)
                {
                    originDispatcher.InvokeAsync(() => { ExceptionDispatchInfo.Capture(ex).Throw(); });
                }
            })
            {
                // A background thread does not keep the process alive, and the STA setting below
                // is required for WPF objects created on it.
                Name = name ?? "BackgroundUI",
                IsBackground = true
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return op;
        }
        public static Dispatcher RunNew(string name = null)
        {
            AutoResetEvent resetEvent = new AutoResetEvent(false);
            var originDispatcher = Dispatcher.CurrentDispatcher;
            Exception innerException = null;
            Dispatcher dispatcher = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(dispatcher));
                    resetEvent.Set();
                }
                catch (Exception e)
                {
                    innerException = e;
                    resetEvent.Set();
                }
                try
                {
                    Dispatcher.Run();
                }
                catch (Exception ex)
                {
                    originDispatcher.InvokeAsync(() => { ExceptionDispatchInfo.Capture(ex).Throw(); });
                }
            })
            {
                Name = name ?? "BackgroundUI",
                IsBackground = true
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the thread has either created its dispatcher or failed, so dispatcher
            // or innerException is set when read below.
            resetEvent.WaitOne();
            resetEvent.Dispose();
            resetEvent = null;
            if (innerException != null)
            {
                // Rethrows the setup failure here, keeping the original stack trace, instead of
                // returning null.
                ExceptionDispatchInfo.Capture(innerException).Throw();
            }
            return dispatcher;
        }

    }
}
