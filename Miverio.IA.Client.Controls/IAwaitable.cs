/*
 * Describes the pattern that C# await binds to: GetAwaiter returns an awaiter that reports
 * IsCompleted, takes a continuation through INotifyCompletion, and supplies GetResult, with or
 * without a result value.
 */
using System.Runtime.CompilerServices;

namespace Miverio.IA.Client.Controls
{
    public interface IAwaitable<out TAwaiter>
        where TAwaiter : IAwaiter
    {
        TAwaiter GetAwaiter();
    }
    public interface IAwaitable<out TAwaiter, out TResult>
        where TAwaiter : IAwaiter<TResult>
    {
        TAwaiter GetAwaiter();
    }
    public interface IAwaiter : INotifyCompletion
    {
        bool IsCompleted { get; }
        void GetResult();
    }
    public interface IAwaiter<out TResult> : INotifyCompletion
    {
        bool IsCompleted { get; }
        TResult GetResult();
    }
}
