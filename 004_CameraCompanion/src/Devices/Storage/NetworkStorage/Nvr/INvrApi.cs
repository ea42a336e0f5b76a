using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr.Authentication;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api;
using CameraCompanion.Devices.Storage.Nvr;
using Common.Net;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    /// <summary>
    /// The members of NvrApi that its callers use.
    /// </summary>
    internal interface INvrApi
    {
        Task<bool> VerifyAsync(string host, CancellationToken ct);

        Task<bool> VerifyCredentialsAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        Task<NasDeviceToken> GetNasDeviceTokenAsync(string host, NetworkCredential credentials, CancellationToken ct);

        Task<ShareInfo> GetShareInfoAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct);

        Task<IEnumerable<NasUser>> ListUsersAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        Task AddUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct);

        Task ModifyUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct);

        Task DeleteUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<string> userNames, CancellationToken ct);

        Task<bool> DeleteDirectoryAsync(NasDeviceToken nasDeviceToken, string shareName, string directoryPath, CancellationToken ct);

        Task<bool> ChangePasswordAsync(NasDeviceToken nasDeviceToken, string userName, string password, CancellationToken ct);

        Task<IEnumerable<VolumeInfo>> ListVolumesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        Task<bool> IsQuotaEnabledAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        Task<bool> EnableQuotaAsync(NasDeviceToken nasDeviceToken, int defaultSizeMB, CancellationToken ct);

        Task<bool> DisableRecycleBinAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct);

        Task<bool> DisableServicesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        string GetDefaultUserName();
    }
}
