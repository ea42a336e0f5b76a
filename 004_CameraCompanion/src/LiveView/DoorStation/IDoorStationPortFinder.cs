/*
 * Contract for looking up a device's door station IOPort by serial number.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.LiveView.DoorStation
{
    internal interface IDoorStationPortFinder
    {
        Task<IOPort> TryGetDoorStationPortAsync(string serialNumber);
    }
}
