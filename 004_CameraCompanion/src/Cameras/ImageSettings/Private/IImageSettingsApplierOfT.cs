/*
 * Generic form of the image settings applier, declaring the same apply and wait calls.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsApplier<T>
    {
        Task ApplyImageSettingsAsync(NameValueCollection imageSettings);
        Task WaitForSettingsToBeAppliedAsync();
    }
}
