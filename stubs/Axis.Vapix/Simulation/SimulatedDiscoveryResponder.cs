// Stand-in for the devices' own network announcement (mDNS/Bonjour, 224.0.0.251:5353): answers the
// program's Bonjour queries for "_axis-video._tcp.local" (cameras, door stations) and "_axis-nvr._tcp.local"
// (recorders) with one reply per simulated device (name, serial number as "macaddress=", HTTP port,
// address), sent to the asking socket only. Started with the container (Autofac IStartable) or by a test.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using Autofac;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    [SingleInstance]
    public sealed class SimulatedDiscoveryResponder : IStartable, IDisposable
    {
        public const int Port = 5353;
        private const string CameraService = "_axis-video";
        private const string RecorderService = "_axis-nvr";
        private static readonly IPAddress Group = IPAddress.Parse("224.0.0.251");
        private UdpClient client;

        public void Start()
        {
            try
            {
                var udp = new UdpClient(AddressFamily.InterNetwork);
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, Port));
                foreach (var address in InterfaceAddresses())
                {
                    try
                    {
                        udp.JoinMulticastGroup(Group, address);
                    }
                    catch (SocketException e)
                    {
                        Log.Debug("Simulated discovery: not listening on {0}: {1}", address, e.Message);
                    }
                }

                client = udp;
                Task.Run(() => ReceiveLoop(udp));
            }
            catch (SocketException e)
            {
                // Another responder holds the port: the simulated devices stay unannounced.
                Log.Warn("Simulated discovery responder not started: {0}", e.Message);
            }
        }

        public void Dispose()
        {
            client?.Close();
            client = null;
        }

        /// <summary>The replies to <paramref name="query"/>, one packet per simulated device of the asked service.</summary>
        public static IReadOnlyList<byte[]> Answer(byte[] query)
        {
            // Only queries (QR bit clear) with at least one question are answered.
            if (query == null || query.Length <= 12 || (query[2] & 0x80) != 0 || ((query[4] << 8) | query[5]) == 0)
            {
                return new byte[0][];
            }

            var asked = ReadName(query, 12);
            var service = asked.StartsWith(CameraService + ".", StringComparison.OrdinalIgnoreCase) ? CameraService
                : asked.StartsWith(RecorderService + ".", StringComparison.OrdinalIgnoreCase) ? RecorderService
                : null;
            if (service == null)
            {
                return new byte[0][];
            }

            // Cameras and door stations announce video; recorders announce the recorder service.
            return SimulatedDevices.All
                .Where(d => string.Equals(d.ProductType, "Recorder", StringComparison.OrdinalIgnoreCase) == (service == RecorderService))
                .Where(d => IPAddress.TryParse(d.Address, out var a) && a.AddressFamily == AddressFamily.InterNetwork)
                .Select(d => Reply(d, service))
                .ToList();
        }

        private void ReceiveLoop(UdpClient udp)
        {
            try
            {
                while (true)
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    var query = udp.Receive(ref remote);
                    foreach (var reply in Answer(query))
                    {
                        udp.Send(reply, reply.Length, remote);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
                // Closed by Dispose.
            }
        }

        private static IEnumerable<IPAddress> InterfaceAddresses()
            => NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(u => u.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                .Distinct()
                .ToList();

        private static byte[] Reply(SimulatedDevice device, string service)
        {
            var serviceName = service + "._tcp.local";
            var instance = $"{device.Model} - {device.SerialNumber}";
            var host = device.SerialNumber.ToLowerInvariant() + ".local";
            var packet = new List<byte> { 0, 0, 0x84, 0, 0, 0, 0, 4, 0, 0, 0, 0 };
            AddRecord(packet, serviceName, 12, Name(instance + "." + serviceName));
            AddRecord(packet, instance + "." + serviceName, 16, Text("macaddress=" + device.SerialNumber.ToLowerInvariant()));
            var port = (ushort)device.HttpPort;
            AddRecord(packet, instance + "." + serviceName, 33, new byte[] { 0, 0, 0, 0, (byte)(port >> 8), (byte)port }.Concat(Name(host)).ToArray());
            AddRecord(packet, host, 1, IPAddress.Parse(device.Address).GetAddressBytes());
            return packet.ToArray();
        }

        private static void AddRecord(List<byte> packet, string name, ushort type, byte[] data)
        {
            packet.AddRange(Name(name));
            packet.AddRange(new byte[] { (byte)(type >> 8), (byte)type, 0x80, 1, 0, 0, 0x11, 0x94, (byte)(data.Length >> 8), (byte)data.Length });
            packet.AddRange(data);
        }

        private static byte[] Name(string name)
            => name.Split('.').SelectMany(Text).Concat(new byte[] { 0 }).ToArray();

        private static byte[] Text(string label)
        {
            var bytes = Encoding.UTF8.GetBytes(label);
            return new[] { (byte)bytes.Length }.Concat(bytes).ToArray();
        }

        private static string ReadName(byte[] packet, int offset)
        {
            var labels = new List<string>();
            while (offset < packet.Length && packet[offset] != 0 && (packet[offset] & 0xC0) == 0)
            {
                var length = packet[offset];
                labels.Add(Encoding.UTF8.GetString(packet, offset + 1, Math.Min(length, packet.Length - offset - 1)));
                offset += length + 1;
            }

            return string.Join(".", labels);
        }
    }
}
