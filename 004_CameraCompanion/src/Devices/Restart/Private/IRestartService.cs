/*
 * Restarts a device that is identified only by its serial number string.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Restart.Private
{
    internal interface IRestartService
    {
        Task RestartAsync(string serialNumber);
    }
}
