using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Firmware.FirmwareInfo
{

    /// <summary>
    /// Interface for retreiving information about a firmware file.
    /// </summary>
    public interface IFirmwareFileInfoReader
    {
        /// <summary>
        /// Get file info from path.
        /// <exception cref="UnrecognizedFormatException">Is thrown when the file format is unrecognized.</exception>
        /// </summary>
        /// <param name="path">path to file to read</param>
        /// <param name="ct">Cancellation token</param>
        Task<FirmwareFileInfo> GetFirmwareFileInfoAsync(string path, CancellationToken ct);

        /// <summary>
        /// Gets file info from stream.
        /// <exception cref="UnrecognizedFormatException">Is thrown when the file format is unrecognized.</exception>
        /// </summary>
        /// <param name="stream">Stream holding the firmware file</param>
        /// <param name="ct">Cancellation token</param>
        Task<FirmwareFileInfo> GetFirmwareFileInfoAsync(Stream stream, CancellationToken ct);
    }
}
