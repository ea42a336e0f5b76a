/*
 * Specialises NasException without adding state. Callers can throw it with or without a message,
 * which is passed straight to the base.
 */
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas
{
    internal class NasNotAutoConfigurableException : NasException
    {
        public NasNotAutoConfigurableException() { }

        public NasNotAutoConfigurableException(string message)
            : base(message)
        {
        }
    }
}
