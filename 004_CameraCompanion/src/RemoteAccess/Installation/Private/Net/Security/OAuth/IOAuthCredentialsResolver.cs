/*
 * Declares an internal resolver that obtains OAuthCredentials from user creation parameters and a
 * client X.509 certificate, asynchronously and with cancellation.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Web.OAuth;
    using Axis.Web.Unil;

    internal interface IOAuthCredentialsResolver
    {
        Task<OAuthCredentials> GetOAuthCredentialsAsync(
            CreateUserParameters parameters,
            X509Certificate2 clientCertificate,
            CancellationToken ct);
    }
}
