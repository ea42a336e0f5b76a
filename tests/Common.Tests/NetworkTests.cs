using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Net;
using Common.NetUtilities;
using Common.NetUtilities.AddressAvailability;
using Common.NetUtilities.AddressAvailability.Private;
using Xunit;

namespace Common.Tests
{
    public class NetworkTests
    {
        private static BasicAuthenticationWebTaskClient CreateClient() =>
            new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new Value("1.2.3"))));

        [Fact]
        public void AddressesAreValidatedAndCompared()
        {
            Assert.True(IPAddressValidator.IsValidIPAddress("192.168.0.10", "255.255.255.0"));
            Assert.False(IPAddressValidator.IsValidIPAddress("192.168.0.255", "255.255.255.0"));
            Assert.False(IPAddressValidator.IsValidIPAddress("0.0.0.0"));
            Assert.False(IPAddressValidator.IsValidSubnetMask("255.0.255.0"));
            Assert.True(IPAddressValidator.IsInSameSubnet("10.0.1.2", "10.0.1.200", "255.255.255.0"));
            Assert.False(NetworkUtilities.IsIpv4AddressesInSameSubnet("10.0.1.2", "10.0.2.2", "255.255.255.0"));
            Assert.True(LinkLocalIdentifier.IsAddressLinkLocal("169.254.3.4"));
            Assert.True(LinkLocalIdentifier.IsIpv6LinkLocalAddress("fe80::1"));
            Assert.False(LinkLocalIdentifier.IsIpv6LinkLocalAddress("not an address"));
        }

        [Fact]
        public async Task TheProxyProviderConnectsDirectlyToLoopback()
        {
            Assert.Null(await new ProxyProvider().TryGetProxyUriToUseAsync(new Uri("http://127.0.0.1/"), CancellationToken.None));
        }

        [Fact]
        public async Task TheBasicAuthenticationClientSendsCredentialsAndUserAgent()
        {
            using (var server = new LocalHttpServer(
                c => $"{((HttpListenerBasicIdentity)c.User.Identity).Name}:{((HttpListenerBasicIdentity)c.User.Identity).Password} {c.Request.UserAgent} {c.Request.HttpMethod} {new StreamReader(c.Request.InputStream).ReadToEnd()}",
                AuthenticationSchemes.Basic))
            {
                var client = CreateClient();
                var credentials = new NetworkCredential("root", "pass");

                Assert.Equal("root:pass Axis Companion Classic/1.2.3 GET ", await client.GetStringAsync(server.BaseUri, credentials, CancellationToken.None));
                Assert.Equal("root:pass Axis Companion Classic/1.2.3 POST {}", await client.PostStringAsync(server.BaseUri, "{}", credentials, "application/json", CancellationToken.None));
            }
        }

        [Fact]
        public async Task ASlowAnswerTimesOut()
        {
            using (var server = new LocalHttpServer(c => { Thread.Sleep(2000); return "late"; }))
            {
                var e = await Assert.ThrowsAsync<WebException>(() => CreateClient().GetStringAsync(server.BaseUri, CancellationToken.None, TimeSpan.FromMilliseconds(200)));
                Assert.Equal(WebExceptionStatus.Timeout, e.Status);
            }
        }

        [Fact]
        public void TheUdpSocketWrapperSendsAndReceivesOnLoopback()
        {
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var socket = (UdpSocketWrapper)new UdpSocketWrapperFactory().Create(AddressFamily.InterNetwork))
            {
                socket.Connect(IPAddress.Loopback, ((IPEndPoint)receiver.Client.LocalEndPoint).Port);
                Assert.Equal(4, socket.Send(Encoding.ASCII.GetBytes("ping")));

                var from = new IPEndPoint(IPAddress.Any, 0);
                var received = receiver.Receive(ref from);
                receiver.Send(Encoding.ASCII.GetBytes("pong"), 4, from);
                var buffer = new byte[16];
                socket.ReceiveTimeout = 2000;

                Assert.Equal("ping", Encoding.ASCII.GetString(received));
                Assert.Equal("pong", Encoding.ASCII.GetString(buffer, 0, socket.Receive(buffer)));
            }
        }

        [Fact]
        public async Task AnAnsweringAddressIsNotAvailable()
        {
            Assert.Equal(AvailabilityResult.Unavailable, await new AddressAvailabilityService().IsAddressAvailableAsync("127.0.0.1"));
        }
    }
}
