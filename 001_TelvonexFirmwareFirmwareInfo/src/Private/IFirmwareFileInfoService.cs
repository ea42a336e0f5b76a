using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Telvonex.Firmware.FirmwareInfo.Private
{
    /// <summary>
    /// Service providing basic firmware info operations
    /// </summary>
    internal interface IFirmwareFileInfoService
    {
        /// <summary>
        /// Searches the file for hardware identifiers.
        /// </summary>
        /// <param name="sourceStream">Stream pointer to the file</param>
        /// <returns>List containing the found hardware identifiers</returns>
        /// <exception cref="ArgumentException">If no input, or input is not accessible</exception>
        /// <exception cref="UnrecognizedFormatException">If the hardware identifier could not be located or read</exception>
        Task<IList<HardwareId>> ExtractHardwareIdsAsync(Stream sourceStream);

        /// <summary>
        /// Searches the file for the firmware version.
        /// </summary>
        /// <param name="sourceStream">Stream pointer to the file</param>
        /// <returns>String containing the firmware version if found</returns>
        /// <exception cref="ArgumentException">If no input, or input is not accessible</exception>
        /// <exception cref="UnrecognizedFormatException">If the firmware version text could not be located or read</exception>
        Task<string> ExtractVersionAsync(Stream sourceStream);
    }
}
