using System.IO;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    internal interface IStreamSaver
    {
        Task CopyStreamToFileAsync(string path, Stream stream);
    }
}
