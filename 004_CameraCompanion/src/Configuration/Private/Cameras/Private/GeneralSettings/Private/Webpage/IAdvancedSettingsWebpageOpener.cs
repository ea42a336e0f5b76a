/*
 * Opens a camera's settings webpage asynchronously, completing without a result value.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings.Private.Webpage
{
    internal interface IAdvancedSettingsWebpageOpener
    {
        Task OpenSettingsWebpageAsync(CameraCompanion.Cameras.Camera camera);
    }
}
