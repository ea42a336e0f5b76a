// Stand-in for the maker's Axis.Vapix device API: a device without user accounts asks for setup; the simulated
// devices hold no certificates, so a certificate error is reported only when the caller says so.
namespace Axis.Vapix.Maintenance
{
    public partial class HttpConnectivity
    {
        public HttpConnectivity(bool isConnectable, bool isAuthorized, string serialNumber, bool isUserSetupRequired, bool isCertificateError)
            : this(isConnectable, isAuthorized, serialNumber)
        {
            IsUserSetupRequired = isUserSetupRequired;
            IsCertificateError = isCertificateError;
        }

        public bool IsUserSetupRequired { get; }

        public bool IsCertificateError { get; }
    }
}
