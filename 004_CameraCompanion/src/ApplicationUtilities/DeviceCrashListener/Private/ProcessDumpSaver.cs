/*
 * Writes a crash dump stream to a file in a fixed folder under the temp path. The file name is
 * built from the serial number, the local time and the firmware version. The folder is created
 * when needed and the copy itself is handed to the stream saver. Any non-fatal failure is logged
 * and returned as false instead of being thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    internal class ProcessDumpSaver : IProcessDumpSaver
    {
        private const string DumpFileDirectory = "ACC_device_dumps";

        private readonly ITimeSource timeSource;
        private readonly IStreamSaver streamSaver;

        public ProcessDumpSaver(ITimeSource timeSource, IStreamSaver streamSaver)
        {
            this.timeSource = timeSource;
            this.streamSaver = streamSaver;
        }

        public async Task<bool> SaveAsync(string serialNumber, FirmwareVersion firmwareVersion, Stream stream)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
            Parameter.RequiresNotNull(stream, nameof(stream));

            Log.Info($"Storing crash dump for {serialNumber}.");

            try
            {
                // CreateDirectory returns normally when the folder already exists, so it can run
                // on every save.
                Directory.CreateDirectory(GetDumpFilePath());
                var directory = GetDumpFilePath();
                var fileName = BuildFileName(serialNumber, firmwareVersion);
                var fullPath = Path.Combine(directory, fileName);

                await streamSaver.CopyStreamToFileAsync(fullPath, stream);

                Log.Debug($"Stored crash dump for {serialNumber} in {fullPath}.");
                return true;
            }
            catch (Exception exception) when (exception.IsNotFatal())
            {
                Log.Warn($"Unable to store crash dump for {serialNumber}. {exception}.");
            }

            return false;
        }

        private string BuildFileName(string serialNumber, FirmwareVersion firmwareVersion)
        {
            var currentDateTime = timeSource.GetLocalTime();

            // Invariant formatting keeps the name the same in every culture. For example, a local
            // time of 14:05:09 gives the segment "_140509", and the extension is always .lzo. Two
            // dumps for the same serial within the same second get the same name.
            return FormattableString.Invariant($"{serialNumber}_{currentDateTime:yyyy-MM-dd_HHmmss}_{firmwareVersion}.lzo");
        }

        private static string GetDumpFilePath()
        {
            // Worked out again on each call from Path.GetTempPath, joined with the fixed folder
            // name.
            return Path.Combine(Path.GetTempPath(), DumpFileDirectory);
        }
    }
}
