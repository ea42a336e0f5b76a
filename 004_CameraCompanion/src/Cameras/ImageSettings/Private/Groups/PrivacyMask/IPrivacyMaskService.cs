/*
 * Declares asynchronous adding and deleting of privacy mask windows. Each returns a bool, and
 * deletion takes any number of indexes.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal interface IPrivacyMaskService
    {
        Task<bool> DeleteMaskWindowsAsync(params MaskIndex[] maskIndexes);

        Task<bool> AddMaskWindowAsync(MaskWindowSettings maskWindowSettings);
    }
}
