/*
 * Immutable message carrying the serial number of a newly selected device; the constructor rejects
 * a null serial.
 */
using Axis.Core;
using Axis.Core.Contracts;

namespace CameraCompanion.Configuration
{
    public class DeviceSelectionChangedNotification
    {
        public DeviceSelectionChangedNotification(string serialNumber)
        {
            Parameter.RequiresNotNull(serialNumber);

            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }
    }
}
