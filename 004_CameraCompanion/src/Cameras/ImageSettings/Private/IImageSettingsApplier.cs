/*
 * Applies named image settings asynchronously, with a separate call to await until they take
 * effect.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsApplier
    {
        Task ApplyImageSettingsAsync(NameValueCollection imageSettings);

        Task WaitForSettingsToBeAppliedAsync();
    }
}
