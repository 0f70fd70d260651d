/*
 * Runs a function on the main thread; the task carries its result.
 */
using System;
using System.Threading.Tasks;

namespace LansaVan.Core.External.Tools.Dispatcher
{
    internal interface IMainThreadDispatcher
    {
        Task<T> InvokeInMainThread<T>(Func<T> func);
    }
}
