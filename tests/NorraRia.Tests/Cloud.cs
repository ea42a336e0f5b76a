using System;
using System.Net;
using System.Net.Sockets;
using CloudStandIn;
using NorraRia.Common.Private;
using NorraRia.Communication.CommunicationAgents.Private;
using NorraRia.Folders.Private;
using NorraRia.Internal;
using NorraRia.Internal.Private;
using NorraRia.Inventory.Devices.Private;
using NorraRia.Users.Private;

namespace NorraRia.Tests
{
    /// <summary>
    /// The cloud stand-in on a free port of 127.0.0.1, and the NorraRia clients joined as the container
    /// joins them, their base address pointed at the stand-in.
    /// </summary>
    internal sealed class Cloud : IDisposable
    {
        private readonly CloudServer server;

        public Cloud(bool start = true)
        {
            server = new CloudServer(FreePort());
            if (start)
            {
                server.Start();
            }

            var json = new JsonSerializer();
            var uris = new UriHelper(new BaseAddressSetting(server.BaseAddress));
            var client = new NorraRiaClient(new AppendHeadersHttpClient(new DefaultSessionIdHeaderProvider()), json);
            Folders = new FoldersClient(client, new FolderRequestBuilder(uris, json));
            Users = new UsersClient(client, new UsersRequestBuilder(uris, json));
            Devices = new DevicesClient(client, new DeviceRequestBuilder(uris), new DeviceResponseParser(json));
            Agents = new CommunicationAgentClient(client, new AgentRequestBuilder(uris, json), new AgentResponseParser(json));
        }

        public string BaseAddress => server.BaseAddress;

        public FoldersClient Folders { get; }

        public UsersClient Users { get; }

        public DevicesClient Devices { get; }

        public CommunicationAgentClient Agents { get; }

        public void Dispose() => server.Dispose();

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Plays the program's EnvironmentProvider, which gives the base address from the NorraRia
        /// environment setting; here the setting holds the stand-in's address.
        /// </summary>
        private sealed class BaseAddressSetting : IEnvironmentProvider
        {
            public BaseAddressSetting(string baseAddress) => BaseAddress = baseAddress;

            public string BaseAddress { get; }
        }
    }
}
