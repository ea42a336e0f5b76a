// Stand-in for the maker's Axis.Core threading library: runs work on a dedicated (long-running) thread.
using System;
using System.Threading.Tasks;

namespace Axis.Core.Threading
{
    public static class LongRunningTask
    {
        public static Task Run(Action action)
        {
            return Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);
        }

        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Factory.StartNew(function, TaskCreationOptions.LongRunning);
        }

        public static Task Run(Func<Task> asyncAction)
        {
            return Task.Factory.StartNew(asyncAction, TaskCreationOptions.LongRunning).Unwrap();
        }

        public static Task<T> Run<T>(Func<Task<T>> asyncFunction)
        {
            return Task.Factory.StartNew(asyncFunction, TaskCreationOptions.LongRunning).Unwrap();
        }
    }
}
