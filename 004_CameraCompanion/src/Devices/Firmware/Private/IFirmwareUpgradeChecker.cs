/*
 * Contract for asking whether a camera, identified by id, current firmware version and model name,
 * has a firmware upgrade; cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal interface IFirmwareUpgradeChecker
    {
        Task<FirmwareUpgradeCheckResult> CheckForFirmwareUpgradeAsync(CameraId cameraId, FirmwareVersion currentFirmwareVersion, string modelName, CancellationToken ct);
    }
}
