/*
 * Runs a delegate asynchronously through delegate BeginInvoke. When a callback is given, it runs
 * that callback asynchronously too, passing the first call's IAsyncResult.
 */
using System;

namespace Miverio.IA.Client.Windows.Proxy
{
    public class ProxyAsync<T>
    {
        public delegate void AsyncTaskCallback(IAsyncResult ar, AsyncTask fun);

        public delegate T AsyncTask();

        public IAsyncResult BeginInvoke(AsyncTask fun, AsyncTaskCallback asyncCallback = null, object state = null)
        {
            IAsyncResult ar = fun.BeginInvoke(null, state);
            // Returns null when no callback is given; otherwise the callback's completion closes
            // and disposes both wait handles.
            return asyncCallback == null ? null : asyncCallback.BeginInvoke(ar, fun, (al) =>
            {
                ar.AsyncWaitHandle.Close();
                ar.AsyncWaitHandle.Dispose();

                al.AsyncWaitHandle.Close();
                al.AsyncWaitHandle.Dispose();
            }, state);
        }
    }
}
