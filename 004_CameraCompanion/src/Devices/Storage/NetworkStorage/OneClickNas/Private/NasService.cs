using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Private
{
    /// <summary>
    /// The one-click NAS through the NAS API of the recorder (NvrApi): a host is auto-configurable
    /// when it answers as a recorder, and credentials are checked against it.
    /// </summary>
    internal class NasService : INasService
    {
        /// <summary>
        /// A camera's user on the NAS is this prefix and its serial number (NvrApi maps it back to
        /// the camera's storage device).
        /// </summary>
        private const string CameraUserNamePrefix = "ACC_";

        private readonly INvrApi nvrApi;

        public NasService(INvrApi nvrApi)
        {
            this.nvrApi = nvrApi;
        }

        public async Task<NasCommunicationResult> ValidateCredentialsAsync(NetworkCredential credentials, string host, CancellationToken ct)
        {
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNullOrWhiteSpace(host);

            try
            {
                var token = await nvrApi.GetNasDeviceTokenAsync(host, credentials, ct);
                await nvrApi.VerifyCredentialsAsync(token, ct);
                return NasCommunicationResult.Ok;
            }
            catch (NasAuthenticationException)
            {
                return NasCommunicationResult.AuthenticationError;
            }
            catch (NasProtocolException exception)
            {
                Log.Info($"Could not validate credentials on NAS {host}: {exception.Message}");
                // The recorder's own failure is carried as the inner exception.
                if (exception.InnerException is NvrInvalidCredentialsException)
                    return NasCommunicationResult.AuthenticationError;
                if (exception.InnerException is NvrNoContactException)
                    return NasCommunicationResult.CommunicationError;
                return NasCommunicationResult.ProtocolError;
            }
            catch (WebException exception)
            {
                Log.Info($"Could not reach NAS {host}: {exception.Message}");
                return NasCommunicationResult.CommunicationError;
            }
        }

        public Task<string> GetDefaultUserNameAsync(string host, CancellationToken ct)
        {
            return Task.FromResult(nvrApi.GetDefaultUserName());
        }

        public async Task<bool> IsAutoConfigurableNasAsync(string host, CancellationToken ct)
        {
            if (string.IsNullOrWhiteSpace(host))
                return false;

            try
            {
                return await nvrApi.VerifyAsync(host, ct);
            }
            catch (WebException exception)
            {
                // VerifyAsync lets timeouts through: an unreachable host is not auto-configurable.
                Log.Debug($"NAS {host} did not answer: {exception.Message}");
                return false;
            }
        }

        /// <summary>
        /// Removes the camera's user and its directory on the share from the NAS; false when the NAS
        /// cannot be reached or refuses.
        /// </summary>
        public async Task<bool> DeleteCameraFromNasAsync(CameraNasInfo cameraNasInfo, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameraNasInfo);

            try
            {
                var token = await nvrApi.GetNasDeviceTokenAsync(cameraNasInfo.Host, cameraNasInfo.Credentials, ct);
                await nvrApi.DeleteUsersAsync(token, new[] { CameraUserNamePrefix + cameraNasInfo.SerialNumber }, ct);
                return await nvrApi.DeleteDirectoryAsync(token, cameraNasInfo.ShareName, cameraNasInfo.SerialNumber, ct);
            }
            catch (Exception exception) when (exception is NasException || exception is WebException)
            {
                Log.Info($"Could not delete camera {cameraNasInfo.SerialNumber} from NAS {cameraNasInfo.Host}: {exception.Message}");
                return false;
            }
        }

        /// <summary>
        /// One user per camera that stays on the NAS, each with an equal part of the share's
        /// volume as quota (-1 when the NAS does not tell the volume size).
        /// </summary>
        public async Task<NasConfiguration> BuildNasConfigurationAsync(string host, NetworkCredential credentials, string shareName, IEnumerable<CameraNasInfo> cameraNasInfos, CancellationToken ct)
        {
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNull(cameraNasInfos);

            var result = await ValidateCredentialsAsync(credentials, host, ct);
            if (result != NasCommunicationResult.Ok)
                return new NasConfiguration(result);

            try
            {
                var token = await nvrApi.GetNasDeviceTokenAsync(host, credentials, ct);
                var share = await nvrApi.GetShareInfoAsync(token, shareName, ct);
                var volume = (await nvrApi.ListVolumesAsync(token, ct)).FirstOrDefault(v => v.VolumeId == share.SelectedVolume);
                var cameras = cameraNasInfos.Where(camera => !camera.IsRemoved).ToList();
                var quota = volume == null || volume.CurrentSize < 0 || cameras.Count == 0 ? -1 : volume.CurrentSize / cameras.Count;
                var users = cameras.Select(camera => new NewNasUser(CameraUserNamePrefix + camera.SerialNumber, camera.Credentials?.Password, quota)).ToList();
                return new NasConfiguration(NasCommunicationResult.Ok, token, shareName, users);
            }
            catch (NasAuthenticationException)
            {
                return new NasConfiguration(NasCommunicationResult.AuthenticationError);
            }
            catch (NasException exception)
            {
                Log.Info($"Could not read the configuration of NAS {host}: {exception.Message}");
                return new NasConfiguration(NasCommunicationResult.ProtocolError);
            }
            catch (WebException exception)
            {
                Log.Info($"Could not reach NAS {host}: {exception.Message}");
                return new NasConfiguration(NasCommunicationResult.CommunicationError);
            }
        }

        /// <summary>
        /// Users the NAS already has get their quota changed; the others are added.
        /// </summary>
        public async Task ConfigureNasAsync(NasConfiguration configuration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(configuration);

            var existing = new HashSet<string>((await nvrApi.ListUsersAsync(configuration.Token, ct)).Select(user => user.UserName));
            var toModify = configuration.Users.Where(user => existing.Contains(user.UserName)).ToList();
            var toAdd = configuration.Users.Where(user => !existing.Contains(user.UserName)).ToList();
            if (toModify.Any())
                await nvrApi.ModifyUsersAsync(configuration.Token, toModify, ct);
            if (toAdd.Any())
                await nvrApi.AddUsersAsync(configuration.Token, toAdd, ct);
        }
    }
}
