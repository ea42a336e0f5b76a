/*
 * Locks one or several serial numbers asynchronously, returning an IDisposable handle for the
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices
{
    internal interface IDeviceSerialLocker
    {
        Task<IDisposable> LockAsync(IEnumerable<string> serialNumbers);

        Task<IDisposable> LockAsync(string serialNumber);
    }
}
