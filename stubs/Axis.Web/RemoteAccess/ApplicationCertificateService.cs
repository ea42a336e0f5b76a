// Stand-in for the maker's Axis.RemoteAccess library: the program's client certificate. The stand-in
// makes one self-signed RSA certificate per run (instead of one issued by the maker's cloud) with the device
// stand-in's certificate writer, puts its key on, and keeps it.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Vapix.DeviceService;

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
            var der = SelfSignedCertificate.Create("Remote access client", DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddYears(1), out var key);
            using (var rsa = new RSACryptoServiceProvider())
            {
                // A PKCS#12 round trip keeps the key on once rsa is disposed; with a password, as Mono reads back none made without.
                rsa.ImportParameters(key);
                const string password = "client";
                using (var created = new X509Certificate2(der).CopyWithPrivateKey(rsa))
                    return new X509Certificate2(created.Export(X509ContentType.Pfx, password), password, X509KeyStorageFlags.Exportable);
            }
        }
    }
}
