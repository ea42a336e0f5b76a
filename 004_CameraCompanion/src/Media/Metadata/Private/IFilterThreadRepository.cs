/*
 * Declares storage for filter threads keyed by device serial number, with store, lookup and
 * removal by serial, plus a reverse lookup of a thread's serial.
 */
using Axis.MediaStreaming;

namespace CameraCompanion.Media.Metadata.Private
{
    internal interface IFilterThreadRepository
    {
        IFilterThread GetFilterThread(string serialNumber);
        void StoreFilterThread(string serialNumber, IFilterThread filterThread);
        void RemoveFilterThread(string serialNumber);
        string GetDeviceSerial(IFilterThread filterThread);
    }
}
