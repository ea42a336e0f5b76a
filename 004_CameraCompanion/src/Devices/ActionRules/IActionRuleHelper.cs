/*
 * Checks a Camera for a low action rule, and a VapixCamera for multi streaming support and for
 * being multi port or first.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.Private;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Devices.ActionRules
{
    public interface IActionRuleHelper
    {
        Task<bool> HasLowActionRuleAsync(Camera camera);

        Task<bool> IsMultiStreamingSupportedAsync(VapixCamera camera);

        bool IsMultiPortOrFirstCamera(VapixCamera camera);
    }
}
