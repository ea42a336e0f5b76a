using System;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// Service class which allows an IO port used in a Door Station to be found.
    /// </summary>
    internal class DoorStationPortFinder : IDoorStationPortFinder
    {
        private const string DoorText = "door";

        private readonly IIOPortCache ioPortCache;

        public DoorStationPortFinder(IIOPortCache ioPortCache)
        {
            this.ioPortCache = ioPortCache;
        }

        /// <summary>
        /// Finds the IO port on a Door Station used to change door state.
        /// Will return null if no Door Station IO port could be found.
        /// </summary>
        /// <param name="serialNumber">Device to find door port on</param>
        /// <returns>The IO port used by the Door Station if found, otherwise null</returns>
        public async Task<IOPort> TryGetDoorStationPortAsync(string serialNumber)
        {
            // The ports are searched by serial number, so callers pass the device's serial, not a
            // camera id.
            var doorPorts = await this.ioPortCache.GetIOPortsAsync(serialNumber);

            // The first port whose usage is "door" in any letter case wins; no match or an empty
            // list gives null.
            return doorPorts.FirstOrDefault(p => p.Usage.EqualsIgnoreCase(DoorText));
        }
    }
}
