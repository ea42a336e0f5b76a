/*
 * Builds NVR request URIs for adding, updating, deleting and listing network shares per deviceId.
 * Add and update carry an integer quota, a description, and the share's user name and password.
 * Update, delete and list also have ConnectionInfo overloads.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.ShareOperations
{
    internal interface INvrNetworkShareRequestBuilder
    {
        Task<Uri> BuildDeleteRequestUriAsync(Device device, string deviceId);

        Task<Uri> CreateListRequestAsync(Device device);

        Task<Uri> CreateListRequestAsync(ConnectionInfo connectionInfo);

        Task<Uri> BuildAddRequestUriAsync(Device device, string deviceId, int quota, string description, string userName, string sharePassword);

        Task<Uri> BuildUpdateRequestUriAsync(Device device, string deviceId, int quota, string description, string userName, string sharePassword);

        /// <summary>
        /// Only this overload defaults description, user name and password to null, so a caller may
        /// pass just the connection, deviceId and quota.
        /// </summary>
        Task<Uri> BuildUpdateRequestUriAsync(ConnectionInfo connectionInfo, string deviceId, int quota, string description = null, string userName = null, string sharePassword = null);

        Task<Uri> BuildDeleteRequestUriAsync(ConnectionInfo connectionInfo, string deviceId);
    }
}
