// Stand-in for a device's TLS server: the server side of a TLS connection to a simulated device, with the
// device's active certificate (the one its certificate API lists as active) and that certificate's own key.
namespace Axis.Vapix.Simulation
{
    using System.IO;
    using System.Linq;
    using System.Net.Security;
    using System.Security.Authentication;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using Axis.Vapix.DeviceService;

    internal static class SimulatedTls
    {
        /// <summary>Runs the server handshake on <paramref name="inner"/>; the returned stream carries the connection.</summary>
        internal static SslStream AuthenticateAsServer(SimulatedDevice device, Stream inner)
        {
            SimulatedCertificate active;
            lock (CertificateClient.Seed(device).DeviceCertificates)
            {
                active = device.DeviceCertificates.FirstOrDefault(c => c.Active)
                         ?? throw new AuthenticationException($"No active certificate on {device.Address}.");
            }

            return AuthenticateAsServer(active, inner);
        }

        /// <summary>Runs the server handshake on <paramref name="inner"/> with <paramref name="active"/> and its key.</summary>
        internal static SslStream AuthenticateAsServer(SimulatedCertificate active, Stream inner)
        {
            lock (active)
            {
                // Made once per certificate and kept: the round trip is not repeated on every connection.
                if (active.Server == null)
                {
                    using (var key = new RSACryptoServiceProvider())
                    {
                        // Mono has no PrivateKey setter; a PKCS#12 round trip gives SslStream a key it can use on Windows too.
                        key.ImportParameters(active.Key);
                        const string password = "simulated";
                        active.Server = new X509Certificate2(new X509Certificate2(active.Der).CopyWithPrivateKey(key).Export(X509ContentType.Pfx, password), password);
                    }
                }
            }

            var ssl = new SslStream(inner, false);
            ssl.AuthenticateAsServer(active.Server, false, SslProtocols.Tls12, false);
            return ssl;
        }
    }
}
