/*
 * Contract for a component that replaces an old password with a new one asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access.Password
{
    internal interface IChangePasswordPlugin
    {
        Task ChangePasswordAsync(string oldPassword, string newPassword);
    }
}
