using System.Collections.Generic;
using System.Globalization;

namespace Telvonex.Firmware.FirmwareInfo
{
    using Axis.Core.Contracts;

    /// <summary>
    /// Information related to a firmware file
    /// </summary>
    public class FirmwareFileInfo
    {
        /// <summary>
        /// Creates a new instance of <see cref="FirmwareFileInfo"/>
        /// </summary>
        /// <param name="firmwareHeaderVersion">Version of the firmware info format, see <see cref="FirmwareHeaderVersion"/></param>
        /// <param name="firmwareVersion">Version of the firmware </param>
        /// <param name="hardwareIds">Identities of hardware this firmware supports</param>
        public FirmwareFileInfo(System.Version firmwareHeaderVersion, string firmwareVersion, IEnumerable<HardwareId> hardwareIds, string path = null)
        {
            Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
            Parameter.RequiresNotNull(hardwareIds, nameof(hardwareIds));

            // Not checked for null: null means no initialized header was found and the data came
            // from scanning the file.
            FirmwareHeaderVersion = firmwareHeaderVersion;
            // The list is copied, so later changes to the caller's sequence do not alter
            // HardwareIds, and the sequence is enumerated only once.
            HardwareIds = new List<HardwareId>(hardwareIds);
            FirmwareVersion = firmwareVersion;
            Path = path;
        }

        /// <summary>
        /// Path to firmware file if available.
        /// </summary>
        public string Path
        {
            get; set;
        }

        /// <summary>
        /// Version of the format of the firmwhare info. <code>null</code> if the firmware
        /// has the pre firmwareinfo v1.0 format.
        /// </summary>
        public System.Version FirmwareHeaderVersion
        {
            get;
        }

        /// <summary>
        /// Version of the firmware.
        /// </summary>
        public string FirmwareVersion
        {
            get;
        }
        /// <summary>
        /// Identifiers matching target hardware.
        /// </summary>
        /// <remarks>
        /// You'll have to compare the primary id with the hardware indenfitier.
        /// This array cannot be null, and neither can any of it's entries.
        /// </remarks>
        public IReadOnlyList<HardwareId> HardwareIds
        {
            get;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Invariant culture keeps the output independent of the thread culture. Null Path or
            // header version format as empty text.
            return string.Format(CultureInfo.InvariantCulture, "Path: {0}\nFirmwareInfoVersion: {1}\nFirmwareVersion: {2}\nHardwareIds: {3}", Path, this.FirmwareHeaderVersion, this.FirmwareVersion, string.Join(", ", this.HardwareIds));
        }
    }
}
