/*
 * Declares applying a network settings dialog's values to a device by serial number. Also declares
 * a try-style asynchronous fetch of assign-IP dialog parameters for that device.
 */
using System.Threading.Tasks;
using CameraCompanion.Configuration.NetworkSettings.Private.Dialog;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Service
{
    internal interface INetworkSettingsDialogService
    {
        Task ApplyAsync(string serialNumber, INetworkSettingsDialogViewModel networkSettingsDialogViewModel);

        Task<NetworkSettingsDialogViewModelParameters> TryGetAssignIpDialogViewModelParametersAsync(string serialNumber);
    }
}
