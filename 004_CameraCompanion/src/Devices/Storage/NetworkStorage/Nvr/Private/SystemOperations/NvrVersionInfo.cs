/*
 * Holds an NVR firmware version string, which the constructor requires to be non-null and not
 * whitespace.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
    using Axis.Core.Contracts;

    internal class NvrVersionInfo
    {
        public NvrVersionInfo(string firmwareVersion)
        {
            Parameter.RequiresNotNullOrWhiteSpace(firmwareVersion, nameof(firmwareVersion));

            this.FirmwareVersion = firmwareVersion;
        }

        public string FirmwareVersion { get; private set; }
    }
}
