/*
 * Holds the identifying details of an NVR (model name, serial number, firmware version and
 * hardware id) and passes its address to NvrInfoBase. All values are set once in the constructor
 * and are read-only afterwards.
 */
using Axis.Core.Contracts;
using Axis.Web;
using Axis.Web.Firmware;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public class AccessibleNvrInfo : NvrInfoBase
    {
        public AccessibleNvrInfo(string modelName, string address, string serialNumber, FirmwareVersion firmwareVersion, string hardwareId)
            : base(address)
        {
            // The four values this class keeps are checked before any is stored; the address goes
            // to the base constructor without a check here.
            Parameter.RequiresNotNull(modelName);
            Parameter.RequiresNotNull(serialNumber);
            Parameter.RequiresNotNull(firmwareVersion);
            Parameter.RequiresNotNull(hardwareId);

            SerialNumber = serialNumber;
            FirmwareVersion = firmwareVersion;
            HardwareId = hardwareId;
            ModelName = modelName;
        }

        public string ModelName { get; }
        public string SerialNumber { get; }
        public FirmwareVersion FirmwareVersion { get; }
        public string HardwareId { get; }
    }
}
