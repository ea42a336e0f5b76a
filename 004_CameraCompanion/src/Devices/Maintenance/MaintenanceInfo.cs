/*
 * Immutable pairing of a device serial number with the maintenance operation to run on it; the
 * constructor rejects a null, empty or whitespace serial number.
 */
namespace CameraCompanion.Devices.Maintenance
{
    using Axis.Core.Contracts;

    internal class MaintenanceInfo
    {
        public MaintenanceInfo(string serialNumber, MaintenanceOperation operation)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            this.SerialNumber = serialNumber;
            this.Operation = operation;
        }

        public string SerialNumber { get; }

        public MaintenanceOperation Operation { get; }
    }
}
