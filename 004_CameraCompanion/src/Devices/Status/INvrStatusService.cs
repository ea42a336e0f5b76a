/*
 * Publishes recorder status through an observable or as a current value. As an IDisposable, its
 * owner must dispose it.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Status
{
    internal interface INvrStatusService : IDisposable
    {
        Task<IObservable<StatusNotification>> RegisterStatusChangedAsync();

        StatusNotification GetCurrentStatus();
    }
}
