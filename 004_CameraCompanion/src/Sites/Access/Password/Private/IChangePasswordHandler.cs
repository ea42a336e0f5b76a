/*
 * Declares changing one device's password and returning the outcome of the change.
 */
using CameraCompanion.Devices;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access.Password.Private {
    internal interface IChangePasswordHandler {
        Task<ChangePasswordResultType> ChangePasswordAsync(Device device, string newPassword);
    }
}
