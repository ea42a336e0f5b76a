/*
 * Declares per-device work on operator and viewer accounts. Adds and updates act on one device,
 * while removals take many devices and return a pending task for each device, keyed by that
 * device.
 */
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private {
    internal interface IAccountService {
        Task<AccountStatesResult> GetAccountStatesAsync(Device device);
        Task<bool> AddOrUpdateOperatorAccountAsync(Device device, string newPassword, bool hasPtzAccess);
        Task<bool> AddOrUpdateViewerAccountAsync(Device device, string newPassword, bool hasPtzAccess);

        Dictionary<Device, Task<RemoveAccountResult>> RemoveOperatorAccounts(IEnumerable<Device> devices);
        Dictionary<Device, Task<RemoveAccountResult>> RemoveViewerAccounts(IEnumerable<Device> devices);
    }
}
