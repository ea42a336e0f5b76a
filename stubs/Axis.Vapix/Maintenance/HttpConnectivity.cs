// Stand-in for the maker's Axis.Vapix device API: whether a device answers, accepts the credentials, and its serial number.
namespace Axis.Vapix.Maintenance
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public partial class HttpConnectivity
    {
        public HttpConnectivity(bool isConnectable, bool isAuthorized, string serialNumber)
        {
            IsConnectable = isConnectable;
            IsAuthorized = isAuthorized;
            SerialNumber = serialNumber;
        }

        public bool IsConnectable { get; }

        public bool IsAuthorized { get; }

        public string SerialNumber { get; }
    }

    public interface IHttpConnectivityClient
    {
        Task<HttpConnectivity> GetConnectivityAsync(VapixDevice device, UserGroup userGroup, TimeSpan timeout, CancellationToken ct);
    }

    public class HttpConnectivityClient : IHttpConnectivityClient
    {
        public Task<HttpConnectivity> GetConnectivityAsync(VapixDevice device, UserGroup userGroup, TimeSpan timeout, CancellationToken ct)
        {
            SimulatedDevice simulated;
            try
            {
                simulated = SimulatedDevices.Reach(device);
            }
            catch (VapixException)
            {
                return Task.FromResult(new HttpConnectivity(false, false, null));
            }

            try
            {
                SimulatedDevices.Authorize(device, userGroup == UserGroup.AnonymousOrCurrent ? UserGroup.Viewer : userGroup);
                return Task.FromResult(new HttpConnectivity(true, true, simulated.SerialNumber));
            }
            catch (UserSetupRequiredException)
            {
                return Task.FromResult(new HttpConnectivity(true, false, simulated.SerialNumber, isUserSetupRequired: true, isCertificateError: false));
            }
            catch (Exception ex) when (ex is VapixProtocolException || ex is InvalidCredentialsException)
            {
                return Task.FromResult(new HttpConnectivity(true, false, simulated.SerialNumber));
            }
        }
    }
}
