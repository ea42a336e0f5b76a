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
    }
}
