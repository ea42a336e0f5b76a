/*
 * Declares one asynchronous call that builds NvrConfigurationData from an AccessibleDeviceNvrInfo
 * and takes a cancellation token.
 */
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal interface INvrConfigurationSheetSequence
    {
        Task<NvrConfigurationData> GetConfigurationDataAsync(AccessibleDeviceNvrInfo nvrInfo, CancellationToken ct);
    }
}
