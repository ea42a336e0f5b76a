/*
 * Reads a firmware's identity from a header that starts FirmwareInfoMagic bytes into the stream
 * and falls back to IFirmwareFileInfoService scanning when the header can't supply it. The path
 * overload opens the file and delegates to the stream overload. That overload seeks to the header,
 * follows any chain of major-version-3 parts, then parses a version 1 or 2 layout for hardware ids
 * and a release string. Scanning is used when the marker is absent, the major version is unknown,
 * or the release text is blank or "no release". For a FileStream, the file name is recorded as the
 * path.
 */
namespace Telvonex.Firmware.FirmwareInfo.Private
{
    using Axis.Core.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    /// <inheritdoc />
    internal class FirmwareFileInfoReader : IFirmwareFileInfoReader
    {
        /// <summary>
        /// Offset from the start of the stream where the first header part is read.
        /// </summary>
        private const uint FirmwareInfoMagic = 0x200;
        /// <summary>
        /// Width of a release field; version 1 parts also skip a field of this width before the
        /// hardware id.
        /// </summary>
        private const int FirmwareInfoReleaseLength = 32;
        private const int FirmwareInfo1HwidLength = 8;
        private const int FirmwareInfo1HwidExtendedLength = 32;
        /// <summary>
        /// Version 2 stores ids in one 40-byte field (8 + 32).
        /// </summary>
        private const int FirmwareInfo2HwidLength = FirmwareInfo1HwidLength + FirmwareInfo1HwidExtendedLength;
        /// <summary>
        /// Release text that counts as missing; it is compared ignoring case.
        /// </summary>
        private const string FirmwareInfoNoRelease = "no release";
        /// <summary>
        /// The first uint of a part must equal this, otherwise the whole file is handled by
        /// scanning.
        /// </summary>
        private const uint FirmwareInfoMagicInitialized = 0xA930EBF3;
        
        private const int MaxFirmwareSize = 200*DataSize.Megabyte;
        private readonly IFirmwareFileInfoService firmwareFileInfoService;

        /// <summary>
        /// The service is used for every fallback path: no marker, an unknown major version, or a
        /// missing release.
        /// </summary>
        public FirmwareFileInfoReader(IFirmwareFileInfoService firmwareFileInfoService)
        {
            this.firmwareFileInfoService = firmwareFileInfoService;
        }

        /// <inheritdoc />
        public async Task<FirmwareFileInfo> GetFirmwareFileInfoAsync(string path, CancellationToken ct)
        {
            // The stream is disposed only after the awaited read completes.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {

                return await this.GetFirmwareFileInfoAsync(stream, ct);
            }
        }

        /// <inheritdoc />
        public async Task<FirmwareFileInfo> GetFirmwareFileInfoAsync(Stream stream, CancellationToken ct)
        {
            // The stream must be seekable; both this seek and the Length check depend on it.
            stream.Seek(FirmwareInfoMagic, SeekOrigin.Begin);
            return await this.ReadFirmwareFileInfoAsync(stream, ct);
        }

        private async Task<FirmwareFileInfo> ReadFirmwareFileInfoAsync(Stream stream, CancellationToken ct)
        {
            // 200 * 1,048,576 = 209,715,200 bytes; larger streams are rejected before any parsing.
            if (stream.Length > MaxFirmwareSize)
            {
                throw new UnrecognizedFormatException("File too large to be a firmware.");
            }
            string path = null;
            var fileStream = stream as FileStream;
            if (fileStream != null)
            {
                path = fileStream.Name;
            }

            // Offsets where a part started; seeing one twice means the chain of version-3 parts
            // loops back on itself.
            var visitedOffsets = new HashSet<long>();
            Version firmwareHeaderVersion;
            while (true)
            {
                if (!visitedOffsets.Add(stream.Position))
                {
                    throw new UnrecognizedFormatException("Firmware info parts refer to each other in a loop.");
                }

                uint firmwareInfoMagic = await ReadUInt32Async(stream, ct);
                if (firmwareInfoMagic != FirmwareInfoMagicInitialized)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    var version = await this.firmwareFileInfoService.ExtractVersionAsync(stream);
                    var hardwareIds = await this.firmwareFileInfoService.ExtractHardwareIdsAsync(stream);

                    return new FirmwareFileInfo(null, version, hardwareIds, path);
                }

                // A major or minor above int.MaxValue turns negative in the cast, and the Version
                // constructor then throws ArgumentOutOfRangeException.
                uint firmwareHeaderMajor = await ReadUInt32Async(stream, ct);
                uint firmwareHeaderMinor = await ReadUInt32Async(stream, ct);

                firmwareHeaderVersion = new Version((int)firmwareHeaderMajor, (int)firmwareHeaderMinor);

                // A major version of 3 is only a link: its next uint is an absolute offset where
                // another part with its own marker begins.
                if (firmwareHeaderVersion.Major != 3)
                {
                    break;
                }

                uint nextPartOffset = await ReadUInt32Async(stream, ct);
                stream.Seek(nextPartOffset, SeekOrigin.Begin);
            }

            string firmwareVersion = null;
            IList<HardwareId> hwdIds;

            // Layout 1 reads: skip 32 bytes, read an 8-byte id, then a 32-byte extended id from
            // minor 2, then a 32-byte release from minor 3. For example, "UDBL" with extension
            // "UDBL.2" becomes "UDBL:UDBL.2".
            if (firmwareHeaderVersion.Major == 1)
            {
                stream.Seek(FirmwareInfoReleaseLength, SeekOrigin.Current);

                string hardwareIdString = await ReadStringAsync(stream, FirmwareInfo1HwidLength, ct);
                if (firmwareHeaderVersion.Minor >= 2)
                {
                    string firmwareHwdId2 = await ReadStringAsync(stream, FirmwareInfo1HwidExtendedLength, ct);
                    if (!string.IsNullOrWhiteSpace(firmwareHwdId2))
                    {
                        hardwareIdString = hardwareIdString+ ":" + firmwareHwdId2;
                    }
                }
                hwdIds = ParseHardwareIds(hardwareIdString);
                if (firmwareHeaderVersion.Minor >= 3)
                {
                    firmwareVersion = await ReadStringAsync(stream, FirmwareInfoReleaseLength, ct);
                    firmwareVersion = firmwareVersion.Trim();
                }
            }
            else if (firmwareHeaderVersion.Major == 2)
            {
                // Layout 2 skips 24 bytes, reads a 40-byte id field, and reads a 32-byte release
                // from minor 2.
                stream.Seek(FirmwareInfoReleaseLength - FirmwareInfo1HwidLength, SeekOrigin.Current);

                hwdIds = ParseHardwareIds(await ReadStringAsync(stream, FirmwareInfo2HwidLength, ct));

                if (firmwareHeaderVersion.Minor >= 2)
                {
                    firmwareVersion = await ReadStringAsync(stream, FirmwareInfoReleaseLength, ct);
                    firmwareVersion = firmwareVersion.Trim();
                }
            }
            else
            {
                Log.Info("Unknown version of firmware info, fallback to old parsing technique");
                // The service sets its own stream positions, so no seek is needed here.
                firmwareVersion = await this.firmwareFileInfoService.ExtractVersionAsync(stream);
                hwdIds = await this.firmwareFileInfoService.ExtractHardwareIdsAsync(stream);
            }

            if (string.IsNullOrWhiteSpace(firmwareVersion) ||
                string.Equals(firmwareVersion, FirmwareInfoNoRelease, StringComparison.InvariantCultureIgnoreCase))
            {
                // The message is logged only when this layout has a release field but that field
                // was empty or "no release".
                if ((firmwareHeaderVersion.Major == 1 && firmwareHeaderVersion.Minor >= 3) || (firmwareHeaderVersion.Major == 2 && firmwareHeaderVersion.Minor >= 2))
                {
                    Log.Info("No release information: FirmwareInfomationVersion: {0} Release: {1}", firmwareHeaderVersion, firmwareVersion);
                }

                firmwareVersion = await this.firmwareFileInfoService.ExtractVersionAsync(stream);
            }

            return new FirmwareFileInfo(firmwareHeaderVersion, firmwareVersion, hwdIds, path);
        }

        /// <summary>
        /// Pieces are split on ':', and blank pieces are dropped; "UDBL::DUCC.2" gives two ids.
        /// </summary>
        private static IList<HardwareId> ParseHardwareIds(string ids)
        {
            return ids.Split(':').Where(id => !string.IsNullOrWhiteSpace(id.Trim())).Select(id => new HardwareId(id.Trim())).ToList();
        }

        /// <summary>
        /// Cancellation is checked before the read. The 4 bytes are decoded in the machine's byte
        /// order, and bytes the read didn't fill stay zero.
        /// </summary>
        private static async Task<uint> ReadUInt32Async(Stream stream, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var b = new byte[sizeof(uint)];
            await stream.ReadAsync(b, 0, sizeof(uint), ct);
            return BitConverter.ToUInt32(b, 0);
        }

        /// <summary>
        /// The call advances the stream past the field, so successive calls read consecutive fields
        /// in layout order.
        /// </summary>
        private static async Task<string> ReadStringAsync(Stream stream, int length, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var b = new byte[length];
            await stream.ReadAsync(b, 0, length, ct);

            // Bytes not filled by the read stay zero; trailing '\0' padding is removed. Bytes above
            // 0x7F decode as '?'.
            return Encoding.ASCII.GetString(b).TrimEnd('\0');
        }
    }
}
