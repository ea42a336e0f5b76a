/*
 * Generalises locking to any key type, returning an IDisposable handle for one key or many.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration
{
    internal interface IConfigurationLocker<T>
    {
        Task<IDisposable> LockAsync(IEnumerable<T> keys);

        Task<IDisposable> LockAsync(T key);
    }
}
