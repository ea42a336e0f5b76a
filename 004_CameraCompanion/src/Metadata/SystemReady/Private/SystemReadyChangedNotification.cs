/*
 * Immutable per-device ready flag carried through SystemReadyMediator, raised both from
 * system-ready events and from metadata disconnects.
 */
using Common.Mediating;

namespace CameraCompanion.Metadata.SystemReady.Private
{
    internal class SystemReadyChangedNotification : IMediatorData
    {
        public SystemReadyChangedNotification(string serialNumber, bool isReady)
        {
            SerialNumber = serialNumber;
            IsReady = isReady;
        }

        public string SerialNumber { get; }
        public bool IsReady { get; }
    }
}
