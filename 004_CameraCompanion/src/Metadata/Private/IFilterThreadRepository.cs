/*
 * Keeps filter threads keyed by device serial number, with get, store and remove operations, plus
 * a reverse lookup that returns the serial of a given thread.
 */
using Axis.MediaStreaming;

namespace CameraCompanion.Metadata.Private
{
    internal interface IFilterThreadRepository
    {
        IFilterThread GetFilterThread(string serialNumber);

        void StoreFilterThread(string serialNumber, IFilterThread filterThread);

        void RemoveFilterThread(string serialNumber);

        string TryGetDeviceSerial(IFilterThread filterThread);
    }
}
