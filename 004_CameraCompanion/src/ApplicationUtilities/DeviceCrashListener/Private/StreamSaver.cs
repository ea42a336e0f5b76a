/*
 * Copies a stream into a newly created file at the given path, which replaces any existing file,
 * then closes the file.
 */
using System.IO;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    internal class StreamSaver : IStreamSaver
    {
        public async Task CopyStreamToFileAsync(string path, Stream stream)
        {
            using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file);
            }
        }
    }
}
