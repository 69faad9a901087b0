/*
 * Lets code await an AsyncOperation. IsCompleted checks isDone, and if the operation isn't done,
 * the continuation is attached to its completed event. GetResult returns nothing.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Core.Async
{
    /// <summary>
    /// Lets an AsyncOperation be awaited; the await resumes when the operation is done.
    /// </summary>
    public static class AsyncOperationExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation operation)
        {
            return new AsyncOperationAwaiter(operation);
        }
    }

    public readonly struct AsyncOperationAwaiter : INotifyCompletion
    {
        private readonly AsyncOperation _operation;

        public AsyncOperationAwaiter(AsyncOperation operation)
        {
            _operation = operation;
        }

        public bool IsCompleted => _operation.isDone;

        public void OnCompleted(Action continuation)
        {
            // The event's argument is ignored. The continuation runs when Unity raises completed.
            _operation.completed += _ => continuation();
        }

        public void GetResult()
        {
        }
    }
}
