// Stand-in for the maker's Axis.RemoteAccess library: the program's client certificate. The stand-in
// makes one self-signed RSA certificate per run (instead of one issued by the maker's cloud) and keeps it.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;

namespace Axis.RemoteAccess
{
    [SingleInstance]
    public class ApplicationCertificateService : IApplicationCertificateService
    {
        private readonly Lazy<X509Certificate2> certificate = new Lazy<X509Certificate2>(Create);

        public Task<X509Certificate2> GetApplicationCertificateAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(certificate.Value);
        }

        private static X509Certificate2 Create()
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=Remote access client", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var now = DateTimeOffset.UtcNow;
                using (var created = request.CreateSelfSigned(now.AddMinutes(-5), now.AddYears(1)))
                    return new X509Certificate2(created.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.Exportable);
            }
        }
    }
}
