// Stand-in for the maker's Axis.Vapix device API: the simulated devices of this machine, kept in
// memory and seeded from SimulatedDevices.json beside this assembly (address, accounts, parameters, certificates with
// their keys, applications, clock and the device's tables from the state file of the program's former run, when there is one). Every client of the stand-in
// reaches its device through here: an unknown address is no contact, wrong credentials are refused.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Axis.Vapix.Common.Net;
    using Newtonsoft.Json;

    public static class SimulatedDevices
    {
        public const string DataFileName = "SimulatedDevices.json";

        private static readonly object Sync = new object();
        private static List<SimulatedDevice> devices;
        private static IUriBuilderProvider uriBuilderProvider;
        private static IHeaderProvider headerProvider;

        public static IReadOnlyList<SimulatedDevice> All
        {
            get
            {
                lock (Sync)
                {
                    return (devices ??= Load()).ToList();
                }
            }
        }

        /// <summary>
        /// The file the devices' addresses, accounts, parameters, certificates, applications, clocks and tables are kept in across starts of the program (set at its start,
        /// see SimulatedDevicesState); null, as in tests unless one sets it, keeps them in memory only.
        /// </summary>
        public static string StateFile { get; set; }

        /// <summary>Writes the devices' addresses, accounts, parameters, certificates, applications, clocks and tables to <see cref="StateFile"/>, when set.</summary>
        public static void SaveState()
        {
            lock (Sync)
            {
                if (StateFile != null && devices != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StateFile)));
                    File.WriteAllText(StateFile, JsonConvert.SerializeObject(
                        devices.Select(d => new
                        {
                            d.SerialNumber, d.Address, d.Users, d.Parameters, d.DeviceCertificates, d.DefaultCertificateMade, d.Applications, d.ClockOffset, d.RemoteAccessCertificate, d.GatewayCertificate, d.NotifierConfiguration, d.NotifierSecret,
                            Tables = d.SavedTables(),
                        }), Formatting.Indented));
                }
            }
        }

        /// <summary>Throws the data away, so the next call reads the data file (and the state file) again.</summary>
        public static void Reset()
        {
            lock (Sync)
            {
                devices = null;
            }
        }

        public static SimulatedDevice TryFind(string address)
            => All.FirstOrDefault(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase));

        public static SimulatedDevice TryFindBySerialNumber(string serialNumber)
            => All.FirstOrDefault(d => string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The device at the address and port of <paramref name="vapixDevice"/>, whatever the credentials; built with the program's
        /// URI builder and headers once handed over (see SimulatedVapixRequests): a recorder's gateway ports relay to the device
        /// an x-device-id header names when its gateway lists it, else refuse (404).
        /// </summary>
        public static SimulatedDevice Reach(VapixDevice vapixDevice) => Reach(vapixDevice, out _);

        /// <summary>As <see cref="Reach(VapixDevice)"/>; <paramref name="gateway"/> is the recorder that relayed the request, else null.</summary>
        private static SimulatedDevice Reach(VapixDevice vapixDevice, out SimulatedDevice gateway)
        {
            if (vapixDevice == null)
            {
                throw new ArgumentNullException(nameof(vapixDevice));
            }

            var uri = uriBuilderProvider?.GetUriBuilder(vapixDevice.SecurityMode.HasFlag(VapixSecurityMode.Https) ? "https" : "http", vapixDevice.Address, vapixDevice.Port, "/");
            return Reach(uri?.Host ?? vapixDevice.Address, uri?.Port ?? vapixDevice.Port, headerProvider?.GetHeaders(vapixDevice.Address), vapixDevice.ToString(), out gateway);
        }

        /// <summary>
        /// The device a request to <paramref name="host"/>:<paramref name="port"/> with <paramref name="headers"/> reaches (a client that sends
        /// its own headers, as the streaming library does, passes them here); <paramref name="name"/> names the request in errors.
        /// </summary>
        public static SimulatedDevice Reach(string host, int port, IReadOnlyDictionary<string, string> headers, string name, out SimulatedDevice gateway)
        {
            var device = TryFind(host);
            string serial = null;
            var relayed = device != null && device.HasCapability("Storage") && (port == SimulatedDevice.GatewayHttpPort || port == SimulatedDevice.GatewayHttpsPort)
                && headers?.TryGetValue("x-device-id", out serial) == true;
            if (device == null || (!relayed && port != device.HttpPort && port != device.HttpsPort && port != 0))
            {
                throw new NoContactException($"No contact with {name}.", new System.Net.WebException("Unable to connect.", System.Net.WebExceptionStatus.ConnectFailure));
            }

            gateway = relayed ? device : null;
            return relayed
                ? device.RelayedDevice(serial) ?? throw new VapixProtocolException($"{name}: {device.SerialNumber} relays no device {serial}.", System.Net.HttpStatusCode.NotFound)
                : device;
        }

        /// <summary>Builds each request's address with <paramref name="uriBuilder"/> and sends the headers of <paramref name="headers"/> (the program's, from the container).</summary>
        internal static void UseRequestBuilders(IUriBuilderProvider uriBuilder, IHeaderProvider headers)
        {
            uriBuilderProvider = uriBuilder;
            headerProvider = headers;
        }

        /// <summary>The device, when the credentials of <paramref name="vapixDevice"/> name one of its accounts in at least <paramref name="required"/>.</summary>
        public static SimulatedDevice Authorize(VapixDevice vapixDevice, UserGroup required = UserGroup.Viewer)
        {
            var device = Reach(vapixDevice);
            if (device.Users.Count == 0)
            {
                throw new UserSetupRequiredException($"{vapixDevice} has no user accounts yet.");
            }

            var credentials = vapixDevice.Credentials;
            var user = credentials == null ? null : device.FindUser(credentials.UserName);
            if (user == null || user.Password != credentials.Password)
            {
                throw new InvalidCredentialsException($"The credentials were refused by {vapixDevice}.") { SerialNumber = device.SerialNumber };
            }

            if (Rank(user.Group) < Rank(required))
            {
                throw new VapixForbiddenException($"User {user.Name} may not do this on {vapixDevice}.");
            }

            return device;
        }

        /// <summary>
        /// The device whose action rules answer the request, when <see cref="Authorize"/> lets it through: a recorder answers a
        /// request it relays with its own rules (those of the recordings it makes of the devices it relays, which the program
        /// writes on the recorder); any other request is answered by the device reached.
        /// </summary>
        public static SimulatedDevice AuthorizeActionRules(VapixDevice vapixDevice, UserGroup required)
        {
            var device = Authorize(vapixDevice, required);
            Reach(vapixDevice, out var gateway);
            return gateway ?? device;
        }

        private static int Rank(UserGroup group)
            => group switch
            {
                UserGroup.Root => 4,
                UserGroup.Admin => 3,
                UserGroup.Operator => 2,
                UserGroup.Viewer => 1,
                _ => 0,
            };

        private static List<SimulatedDevice> Load()
        {
            var directory = Path.GetDirectoryName(typeof(SimulatedDevices).Assembly.Location) ?? ".";
            var path = Path.Combine(directory, DataFileName);
            if (!File.Exists(path))
            {
                // Test runners may shadow-copy the assembly away from its data file.
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory ?? ".", DataFileName);
            }

            var loaded = File.Exists(path)
                ? JsonConvert.DeserializeObject<List<SimulatedDevice>>(File.ReadAllText(path)) ?? new List<SimulatedDevice>()
                : new List<SimulatedDevice>();
            // The state a former run left wins over the seed; the seed stays what a factory default goes back to. Its tables stay JSON
            // until asked for, their text as written (no dates read into them).
            var saved = StateFile != null && File.Exists(StateFile)
                ? JsonConvert.DeserializeObject<List<SimulatedDevice>>(File.ReadAllText(StateFile), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new List<SimulatedDevice>()
                : new List<SimulatedDevice>();
            foreach (var device in loaded)
            {
                device.Seed();
                var state = saved.FirstOrDefault(d => d.SerialNumber == device.SerialNumber);
                if (state != null)
                {
                    device.Address = state.Address ?? device.Address;
                    device.Users = state.Users;
                    device.Parameters = state.Parameters;
                    device.DeviceCertificates.AddRange(state.DeviceCertificates);
                    device.DefaultCertificateMade = state.DefaultCertificateMade;
                    device.Applications = state.Applications ?? device.Applications;
                    device.ClockOffset = state.ClockOffset;
                    device.RemoteAccessCertificate = state.RemoteAccessCertificate;
                    device.GatewayCertificate = state.GatewayCertificate;
                    device.NotifierConfiguration = state.NotifierConfiguration;
                    device.NotifierSecret = state.NotifierSecret;
                    device.Tables = state.Tables;
                    SimulatedRemoteAccessSetup.Follow(device);
                }
            }

            return loaded;
        }
    }
}
