/*
 * Asynchronously creates a media filter thread for a given device.
 */
using System.Threading.Tasks;
using Axis.MediaStreaming;
using CameraCompanion.Devices;

namespace CameraCompanion.Metadata.Private
{
    internal interface IFilterThreadCreator
    {
        Task<IFilterThread> CreateFilterThreadAsync(Device device);
    }
}
