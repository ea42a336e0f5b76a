using System.IO;
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    internal interface IProcessDumpSaver
    {
        Task<bool> SaveAsync(string serialNumber, FirmwareVersion firmwareVersion, Stream stream);
    }
}
