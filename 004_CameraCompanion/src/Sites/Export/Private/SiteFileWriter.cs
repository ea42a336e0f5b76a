/*
 * Serialises export devices into the site file format: a 2.0 version line followed by one
 * GetConfigurationString line per device. The text is encoded as UTF-8 and written to the stream
 * in a single asynchronous write.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using System.Collections.Generic;

namespace CameraCompanion.Sites.Export.Private
{
    internal class SiteFileWriter : ISiteFileWriter
    {
        private const string ExpectedVersion = "2.0";

        public Task WriteFileAsync(IEnumerable<ExportDevice> devices, Stream targetStream)
        {
            Parameter.RequiresNotNull(devices, "export devices");
            Parameter.RequiresNotNull(targetStream, "targetStream");
            var sb = new StringBuilder();
            sb.AppendLine(ExpectedVersion);
            foreach (var device in devices)
            {
                sb.AppendLine(device.GetConfigurationString());
            }
            var data = Encoding.UTF8.GetBytes(sb.ToString());
            // The stream is neither flushed nor closed here, because the caller owns it. With no
            // devices, only the version line is written.
            return Task.Factory.FromAsync(targetStream.BeginWrite, targetStream.EndWrite, data, 0, 
                data.Length, null);
        }
    }
}
