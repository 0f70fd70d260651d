using System;
using System.Threading;
using System.Threading.Tasks;
using LansaVan.Core.External.Tools.Dispatcher;

namespace LansaVan.Analytics.Unity.Shared
{
    /// <summary>
    /// Posts each call to the main thread's context; with no context the call runs in place.
    /// </summary>
    internal class MainThreadDispatcher : IMainThreadDispatcher
    {
        private readonly SynchronizationContext mainThreadContext;

        public MainThreadDispatcher(SynchronizationContext mainThreadContext)
        {
            this.mainThreadContext = mainThreadContext;
        }

        public Task<T> InvokeInMainThread<T>(Func<T> func)
        {
            // The awaiting code goes on off the main thread, not inside the posted call.
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendOrPostCallback call = state =>
            {
                try
                {
                    completion.SetResult(func());
                }
                catch (Exception exception)
                {
                    completion.SetException(exception);
                }
            };
            if (mainThreadContext == null)
            {
                call(null);
            }
            else
            {
                mainThreadContext.Post(call, null);
            }
            return completion.Task;
        }
    }
}
