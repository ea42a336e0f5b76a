/*
 * Lists the devices directly connected to one port of a recorder, given the recorder serial and an
 * unsigned port number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.ConnectedDevices
{
    public interface IDirectlyConnectedDevicesService
    {
        Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetDevicesUsingPortAsync(string nvrSerialNumber, uint portNumber);
    }
}
