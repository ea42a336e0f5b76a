using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Service responsible for checking whether a camera's action rules need stream profile-related upgrade, and upgrade if neccessary.
    /// </summary>
    public interface IActionRuleStreamProfileUpgradeService
    {
        /// <summary>
        /// Check whether the action rules need to be upgraded and if required, upgrade them to the current standards.
        /// </summary>
        /// <param name="onDevice">The device where the camera let residence.</param>
        /// <param name="camera">The camera the action rules are defined for.</param>
        /// <param name="actionRules">The action rules to check and upgrade.</param>
        /// <param name="streamProfiles">The available stream profiles</param>
        /// <param name="ct">The cancellation token.</param>
        Task<bool> UpgradeAsync(Device onDevice, VapixCamera camera, IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct);

        /// <summary>
        /// Check whether the camera's action rules need to be upgraded.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        /// <param name="streamProfiles">The available stream profiles</param>
        /// <returns>True if the action rules need to be upgraded to keep recordings, false otherwise.</returns>
        bool IsUpgradeNeeded(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles);
    }
}
