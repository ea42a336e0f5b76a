using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Properties;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Telvonex.Firmware.FirmwareInfo;

namespace CameraCompanion.Devices.Firmware.Private.Validation
{
    /// <summary>
    /// The members of FirmwareValidator that its callers use.
    /// </summary>
    internal interface IFirmwareValidator
    {
        Task<IFirmwareValidationResult> ValidateFirmwareFileAsync(string serialNumber, string firmwareFilePath, CancellationToken ct);

        Task<IFirmwareValidationResult> ValidateFirmwareFileAsync(string firmwareFilePath, CancellationToken ct);
    }
}
