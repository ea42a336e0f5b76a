/*
 * Declares keyed running of value-returning tasks, with forceNewTask defaulting to false. The
 * generic overload hands a class-typed parameter to the task provider.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Common.Service.Cache
{
    public interface ITaskCache<in TKey, TValue>
    {
        Task<TValue> RunAsync(TKey key, Func<Task<TValue>> taskProvider, bool forceNewTask = false);

        Task<TValue> RunAsync<TParameter>(TKey key, TParameter parameter, Func<TParameter, Task<TValue>> taskProvider, bool forceNewTask = false)
            where TParameter : class;
    }
}
