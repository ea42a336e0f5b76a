/*
 * Declares async, cancellable checks of whether a password is the admin, operator or viewer
 * password on the device reached through the given login connection info.
 */
using CameraCompanion.Devices.DeviceConnection;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access.User {
    internal interface IUserCredentialsVerifier {
        Task<bool> IsAdminPasswordAsync(LogInConnectionInfo loginConnectionInfo, string password, CancellationToken ct);
        Task<bool> IsOperatorPasswordAsync(LogInConnectionInfo loginConnectionInfo, string password, CancellationToken ct);
        Task<bool> IsViewerPasswordAsync(LogInConnectionInfo loginConnectionInfo, string password, CancellationToken ct);
    }
}
