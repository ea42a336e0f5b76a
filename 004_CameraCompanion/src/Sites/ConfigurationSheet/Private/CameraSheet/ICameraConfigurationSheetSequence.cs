/*
 * Declares an async, cancellable read of one camera's configuration data for the configuration
 * sheet.
 */
using CameraCompanion.Cameras;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet {
    internal interface ICameraConfigurationSheetSequence {
        Task<CameraConfigurationData> GetConfigurationDataAsync(Camera camera, CancellationToken ct);
    }
}
