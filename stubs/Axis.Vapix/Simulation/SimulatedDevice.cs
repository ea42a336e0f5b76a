// Stand-in for the maker's Axis.Vapix device API: the in-memory state of one simulated device
// (camera, recorder or door station), seeded from SimulatedDevices.json and changed by writes.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;

    public partial class SimulatedDevice
    {
        private readonly object sync = new object();

        public string SerialNumber { get; set; }

        public string Address { get; set; }

        public int HttpPort { get; set; } = 80;

        public int HttpsPort { get; set; } = 443;

        /// <summary>The ports on which a recorder's gateway relays a request to the device its x-device-id header names.</summary>
        public const int GatewayHttpPort = 8080;

        public const int GatewayHttpsPort = 8443;

        public string Model { get; set; }

        /// <summary>Camera, Recorder or DoorStation.</summary>
        public string ProductType { get; set; } = "Camera";

        public string Firmware { get; set; }

        public string HardwareId { get; set; }

        public List<SimulatedUser> Users { get; set; } = new List<SimulatedUser>();

        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        public List<string> Capabilities { get; set; } = new List<string>();

        /// <summary>Times the device was restarted since it was seeded.</summary>
        [JsonIgnore]
        public int RestartCount { get; private set; }

        /// <summary>The device clock runs this far from the PC clock; setting the time changes it.</summary>
        public TimeSpan ClockOffset { get; set; }

        [JsonIgnore]
        public DateTime UtcNow => DateTime.UtcNow + ClockOffset;

        [JsonIgnore]
        internal Dictionary<string, string> SeedParameters { get; private set; }

        [JsonIgnore]
        internal List<SimulatedUser> SeedUsers { get; private set; }

        public bool HasCapability(string capability) => Capabilities.Contains(capability, StringComparer.OrdinalIgnoreCase);

        public string GetParameter(string name)
        {
            lock (sync)
            {
                return Parameters.TryGetValue(name, out var value) ? value : null;
            }
        }

        /// <summary>The parameters whose names equal or start with one of the given names or groups (* stands for one index).</summary>
        public IList<KeyValuePair<string, string>> GetParameters(IEnumerable<string> namesOrGroups)
        {
            var wanted = namesOrGroups.ToList();
            lock (sync)
            {
                var patterns = wanted.Select(w => new Regex("^" + Regex.Escape(w).Replace("\\*", "[^.]*") + "(\\..*)?$", RegexOptions.IgnoreCase)).ToList();
                return Parameters
                    .Where(p => patterns.Count == 0 || patterns.Any(r => r.IsMatch(p.Key)))
                    .ToList();
            }
        }

        public void SetParameter(string name, string value)
        {
            lock (sync)
            {
                Parameters[name] = value;
            }
        }

        public bool RemoveParameter(string name)
        {
            lock (sync)
            {
                return Parameters.Remove(name);
            }
        }

        public SimulatedUser FindUser(string name) => Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.Ordinal));

        public void Restart()
        {
            lock (sync)
            {
                RestartCount++;
            }
        }

        /// <summary>Restore keeps network settings only: every other parameter goes back to its seeded value, the accounts
        /// and tables are dropped, as on a device out of the box, so the device must be set up again.</summary>
        public void Restore()
        {
            lock (sync)
            {
                var kept = Parameters.Where(p => p.Key.StartsWith("Network.", StringComparison.OrdinalIgnoreCase)).ToList();
                Parameters = new Dictionary<string, string>(SeedParameters);
                foreach (var p in kept)
                {
                    Parameters[p.Key] = p.Value;
                }

                Users = new List<SimulatedUser>();
                Tables.Clear();
                RestartCount++;
            }
        }

        /// <summary>Factory default drops the accounts and tables too, so the device must be set up again.</summary>
        public void FactoryDefault()
        {
            lock (sync)
            {
                Parameters = new Dictionary<string, string>(SeedParameters);
                Users = new List<SimulatedUser>();
                Tables.Clear();
                ClockOffset = TimeSpan.Zero;
                RestartCount++;
            }
        }

        internal void Seed()
        {
            SetDefault("Properties.System.SerialNumber", SerialNumber);
            SetDefault("Brand.ProdNbr", Model);
            SetDefault("Brand.ProdShortName", Model);
            SetDefault("Brand.ProdType", ProductType == "Recorder" ? "Network Video Recorder" : ProductType == "DoorStation" ? "Network Video Door Station" : "Network Camera");
            SetDefault("Properties.Firmware.Version", Firmware);
            SetDefault("Properties.System.HardwareID", HardwareId);
            SetDefault("Network.eth0.IPAddress", Address);
            SetDefault("Network.HTTP.Port", HttpPort.ToString());
            SetDefault("Network.HTTPS.Port", HttpsPort.ToString());
            SetDefault("System.BoaPort", HttpPort.ToString());
            SetDefault("HTTPS.Port", HttpsPort.ToString());
            SeedSetupParameters();
            Applications ??= new List<SimulatedApplication>();
            SeedParameters = new Dictionary<string, string>(Parameters);
            SeedUsers = Users.Select(u => new SimulatedUser { Name = u.Name, Password = u.Password, Group = u.Group }).ToList();
        }

        private void SetDefault(string name, string value)
        {
            if (value != null && !Parameters.ContainsKey(name))
            {
                Parameters[name] = value;
            }
        }
    }
}
