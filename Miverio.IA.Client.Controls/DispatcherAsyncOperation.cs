namespace Miverio.IA.Client.Controls
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Windows.Threading;

    /// <summary>
    /// An awaitable result that another thread reports; the awaiting code continues on the
    /// dispatcher of the thread that created the operation.
    /// </summary>
    public class DispatcherAsyncOperation<T> : DispatcherObject,
        IAwaitable<DispatcherAsyncOperation<T>, T>, IAwaiter<T>
    {
        private readonly object _locker = new object();
        private Action _continuation;
        private Exception _exception;

        private DispatcherAsyncOperation()
        {
        }

        public T Result { get; private set; }

        public bool IsCompleted { get; private set; }

        public DispatcherAsyncOperation<T> GetAwaiter()
        {
            return this;
        }

        public T GetResult()
        {
            if (_exception != null)
            {
                ExceptionDispatchInfo.Capture(_exception).Throw();
            }
            return Result;
        }

        public void OnCompleted(Action continuation)
        {
            lock (_locker)
            {
                if (!IsCompleted)
                {
                    _continuation += continuation;
                    return;
                }
            }
            Dispatcher.InvokeAsync(continuation);
        }

        /// <summary>
        /// Creates an operation and hands out the callback that completes it with a result or an exception.
        /// </summary>
        public static DispatcherAsyncOperation<T> Create(out Action<T, Exception> reportResult)
        {
            var operation = new DispatcherAsyncOperation<T>();
            reportResult = operation.ReportResult;
            return operation;
        }

        private void ReportResult(T result, Exception exception)
        {
            Action continuation;
            lock (_locker)
            {
                Result = result;
                _exception = exception;
                IsCompleted = true;
                continuation = _continuation;
                _continuation = null;
            }
            if (continuation != null)
            {
                Dispatcher.InvokeAsync(continuation);
            }
        }
    }
}
