/*
 * Gets the privacy mask resolution of a device as a string rather than as a parsed size.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ResolutionFinder
{
    public interface IResolutionFinderService
    {
        Task<string> TryGetPrivacyMaskResolutionAsync(Device device, CancellationToken ct);
    }
}
