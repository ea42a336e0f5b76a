// Stand-in for the maker's Axis.Vapix device API: the tables the stand-ins keep on one simulated device beside its
// accounts, parameters and certificates (action rules, recordings, disks, recorder state, gateway list, recording groups,
// VMD, shares, remote-access setup), by name. They go into the state file with the rest (SimulatedDevices.SaveState) and
// are read back at the next start, so the device keeps them across starts of the program and its own restarts; a restore
// or factory default drops them, and each table starts again from its seed.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class SimulatedDevice
    {
        /// <summary>Writes and reads the tables with the types they hold (an action rule's action is one of several kinds).</summary>
        private static readonly JsonSerializer TableSerializer = JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });

        /// <summary>The tables by name; a table read back from the state file stays JSON until it is first asked for.</summary>
        [JsonProperty]
        internal Dictionary<string, object> Tables { get; set; } = new Dictionary<string, object>();

        /// <summary>The device's table of that name: the one read back from the state file, else a new one from <paramref name="seed"/>.</summary>
        internal T Table<T>(string name, Func<T> seed)
        {
            lock (sync)
            {
                if (!Tables.TryGetValue(name, out var table) || !(table is T))
                {
                    Tables[name] = table = table == null ? seed() : JToken.FromObject(table).ToObject<T>(TableSerializer);
                }

                return (T)table;
            }
        }

        /// <summary>The tables as the state file keeps them.</summary>
        internal JObject SavedTables()
        {
            lock (sync)
            {
                return JObject.FromObject(Tables, TableSerializer);
            }
        }
    }
}
