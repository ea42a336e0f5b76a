/*
 * Declares an async, cancellable read of one device's Nvr configuration data.
 */
using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet {
    internal interface INvrConfigurationSheetSequence {
        Task<NvrConfigurationData> GetConfigurationDataAsync(Device device, CancellationToken ct);
    }
}
