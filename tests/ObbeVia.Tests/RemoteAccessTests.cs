using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web;
using Axis.Web.OAuth;
using Axis.Web.Unil;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class RemoteAccessTests
    {
        private const string Serial = "0A1B2C3D4E5F";

        private static readonly X509Certificate2 DeviceCertificate = new X509Certificate2(Convert.FromBase64String(
            "MIICADCCAWmgAwIBAgIUKztXWdP7FsqRoeALhlIPsLQphJEwDQYJKoZIhvcNAQELBQAwETEPMA0GA1UEAwwGZGV2aWNlMCAXDTI2MTIxNDAyMzMzM1oYDzIxMjYxMTIwMDIzMzMzWjARMQ8wDQYDVQQDDAZkZXZpY2UwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALIbG8J6eDm5j/Jpk9lE3X+JLEgYLAMqpF8xhrSaQ2uldqZ0yoKAiYvmIfmwlKGcarTTXty+iiOQYpk/IrJD90DwGrrluor9GL+bX+RwCxWA5MrKcFCE0J7brbw+4Svwwq3reW56qjtaLeXjXz7BaUmQet0Yz+CPWd0kGE6OaJHXAgMBAAGjUzBRMB0GA1UdDgQWBBQg01F7et5uisp6DIc/pi8JSRzimjAfBgNVHSMEGDAWgBQg01F7et5uisp6DIc/pi8JSRzimjAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBADlFWTbdByInMhZsGm80DX5FHcAyIdEb4x9iWQiCxPGA0eSSe8nEKccLRrXMl6nQIiGOmwp76RAitliKTe9uC9aL2+2m4H8AGqcyzEXHZnHWixH4MBWTzM3umw6Ehe6HaoB8zNVHGhd2eLQ+uaQh5u2ZmJF8m5LyaZr+hjB4JD6j"));

        [Fact]
        public async Task One_time_setup_gives_the_device_salt_address_and_the_credentials_of_its_cloud_user()
        {
            var client = new ClientCredentialsService();
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
            tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));

            var received = await RunSetupAsync(tokens);

            Assert.Equal(new[] { 5, 3, 2, 4 }, received.ConvertAll(r => r.Key));
            Assert.Equal("https://127.0.0.1/", received[1].Value);
            var credentials = received[3].Value.Split('&');
            Assert.Equal(2, credentials.Length);
            Assert.NotEmpty(credentials[0]);
        }

        [Fact]
        public async Task One_time_setup_without_a_signed_in_account_is_refused()
        {
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), new ClientCredentialsService());

            await Assert.ThrowsAsync<MissingCredentialsException>(() => RunSetupAsync(tokens));
        }

        [Fact]
        public void A_device_is_remote_when_reached_under_the_remote_access_domain()
        {
            var cache = new DeviceConnectionInfoCache();
            var policies = new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https);
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, Serial.ToLowerInvariant() + ".remote", policies));
            cache.AddOrUpdate(new DeviceConnectionInfo("0A1B2C3D4E60", "127.0.0.11", policies));
            var information = new RemoteAccessInformationService(cache, new DomainSetting());

            Assert.True(information.IsRemoteSerial(Serial));
            Assert.False(information.IsRemote(new Device("0A1B2C3D4E60", null)));
            Assert.False(information.IsRemoteSerial("0A1B2C3D4E61"));
            Assert.True(information.IsRemoteAddress("https://x.REMOTE:443/axis-cgi"));
        }

        [Fact]
        public void Https_certificates_are_trusted_only_when_a_trusted_cache_holds_their_thumbprint()
        {
            var devices = new TrustedDeviceCertificateCache();
            var validation = new HttpsCertificateValidationService(devices, new TrustedGatewayCertificateCache());
            var untrusted = SslPolicyErrors.RemoteCertificateChainErrors;

            Assert.False(validation.CertificateCallback(this, DeviceCertificate, null, untrusted));
            devices.AddOrUpdate(new CertificateInfo(Serial, DeviceCertificate.Thumbprint));
            Assert.True(validation.CertificateCallback(this, DeviceCertificate, null, untrusted));
        }

        /// <summary>
        /// Runs the salt, address and token steps against a device end on a loopback connection
        /// that answers each request with success (the signature request with signature bytes).
        /// </summary>
        private static async Task<List<KeyValuePair<int, string>>> RunSetupAsync(TokenCredentialsService tokens)
        {
            var received = new List<KeyValuePair<int, string>>();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var device = Task.Run(async () =>
                {
                    using (var socket = await listener.AcceptTcpClientAsync())
                    {
                        var stream = new StreamWrapper(socket.GetStream());
                        for (var header = new byte[4]; await stream.ReadAsync(header, 0, 4, CancellationToken.None) == 4;)
                        {
                            var body = new byte[(header[2] << 8) | header[3]];
                            await stream.ReadAsync(body, 0, body.Length, CancellationToken.None);
                            received.Add(new KeyValuePair<int, string>(header[1], Encoding.UTF8.GetString(body)));
                            var reply = header[1] == 2 ? new byte[] { 0, 0, 0, 3, 1, 2, 3 } : new byte[] { 0, 0, 0, 0 };
                            await stream.WriteAsync(reply, 0, reply.Length, CancellationToken.None);
                        }
                    }
                });

                var tcp = new TcpClientWrapper();
                await tcp.ConnectAsync(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port, CancellationToken.None);
                using (var stream = tcp.GetStream())
                {
                    var writer = new MessageWriter();
                    var reader = new MessageReader();
                    await new SaltConfigurationService(writer, reader).ConfigureAsync(stream, CancellationToken.None);
                    await new AddressConfigurationService(writer, reader, new Hosts()).ConfigureAsync(stream, CancellationToken.None);
                    var resolver = new OAuthCredentialsResolver(new UnilService(), new DeviceSignInService(), tokens, new SignInDelay());
                    await new TokenConfigurationService(writer, reader, new PasswordGenerator(), resolver)
                        .ConfigureAsync(new DeviceSerialNumber(Serial), stream, DeviceCertificate, CancellationToken.None);
                }

                tcp.Dispose();
                await device;
                return received;
            }
            finally
            {
                listener.Stop();
            }
        }

        private sealed class Hosts : Axis.Web.WebService.IAxisWebServiceHostsService
        {
            public IEnumerable<Uri> GetAxisWebServiceHosts() => new[] { new Uri("https://127.0.0.1/") };

            public Uri GetAxisSoapWebServiceHost() => null;

            public string GetAxisRestWebServiceHost() => null;
        }

        private sealed class DomainSetting : IRemoteAccessTopLevelDomainNameSetting
        {
            public string DefaultValue => "remote";

            public string Value => "remote";

            public void WriteSetting()
            {
            }

            public void SetSettingsService(ISettingsService settingsService)
            {
            }
        }
    }
}
