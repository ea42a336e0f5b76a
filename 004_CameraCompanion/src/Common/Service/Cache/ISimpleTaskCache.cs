/*
 * Declares running a task produced by a provider under a given key.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Common.Service.Cache
{
    public interface ISimpleTaskCache<in TKey>
    {
        Task RunAsync(TKey key, Func<Task> taskProvider);
    }
}
