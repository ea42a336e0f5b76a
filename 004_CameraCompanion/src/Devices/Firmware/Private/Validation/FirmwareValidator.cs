/*
 * Checks a firmware file by reading its header information through IFirmwareFileInfoReader and
 * returns a result object that carries validity and a resource message. Given a serial number, the
 * file is valid when any hardware id it lists matches the primary id of the cached device. Without
 * one, the file must list at least one hardware id and pass the manual-version check. An
 * unrecognized format or no match gives InvalidFirmwareResult, and IO errors give
 * FileCouldNotBeReadResult.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Properties;
using System.Linq;

namespace CameraCompanion.Devices.Firmware.Private.Validation
{
    internal class FirmwareValidator : IFirmwareValidator
    {
        private readonly IFirmwareFileInfoReader firmwareFileInfoReader;
        private readonly IDeviceInfoCache deviceInfoCache;
        
        public FirmwareValidator(IFirmwareFileInfoReader firmwareFileInfoReader, IDeviceInfoCache deviceInfoCache)
        {
            this.firmwareFileInfoReader = firmwareFileInfoReader;
            this.deviceInfoCache = deviceInfoCache;
        }
        
        public async Task<IFirmwareValidationResult> ValidateFirmwareFileAsync(string serialNumber, string firmwareFilePath, CancellationToken ct)
        {
            // Only the path is checked; serialNumber goes to the cache as given.
            Parameter.RequiresNotNull(firmwareFilePath);

            DeviceInfo deviceInfo;
            try
            {
                deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(serialNumber);
                var firmwareInfo = await firmwareFileInfoReader.GetFirmwareFileInfoAsync(firmwareFilePath, ct);

                // The cached hardware id string is wrapped in a HardwareId and compared on its
                // primary part only, so ids that differ elsewhere still match.
                if (firmwareInfo.HardwareIds.Any(id => id.IsPrimaryIdEqual(new HardwareId(deviceInfo.HardwareId))))
                {
                    return new ValidFirmwareResult();
                }
            }
            catch (UnrecognizedFormatException ex)
            {
                Log.Warn($"Invalid firmware file format. {ex}");
            }
            catch (System.IO.IOException ex)
            {
                Log.Warn($"File {firmwareFilePath} could not be opened. {ex}");
                return new FileCouldNotBeReadResult();
            }
            return new InvalidFirmwareResult();
        }

        public async Task<IFirmwareValidationResult> ValidateFirmwareFileAsync(string firmwareFilePath, CancellationToken ct)
        {
            Parameter.RequiresNotNull(firmwareFilePath);

            try
            {
                var firmwareInfo = await firmwareFileInfoReader.GetFirmwareFileInfoAsync(firmwareFilePath, ct);

                // A file that lists no hardware ids counts as invalid, not as unsupported.
                if (firmwareInfo.HardwareIds.Any())
                {
                    if (SupportedFirmwareVersionChecker.IsManualFirmwareVersionAccepted(firmwareInfo.FirmwareVersion))
                    {
                        return new ValidFirmwareResult();
                    }

                    // Ids are present but the version is refused, which gives a separate message
                    // from an invalid file.
                    return new FirmwareNotSupportedResult();
                }
            }
            catch (UnrecognizedFormatException ex)
            {
                Log.Warn($"Invalid firmware file format. {ex}");
            }
            catch (System.IO.IOException ex)
            {
                Log.Warn($"File {firmwareFilePath} could not be opened. {ex}");
                return new FileCouldNotBeReadResult();
            }
            return new InvalidFirmwareResult();
        }

        private class ValidFirmwareResult : IFirmwareValidationResult
        {
            public bool IsValid => true;
            /// <summary>
            /// There is no message for a valid file, so a caller should ask for one only when
            /// IsValid is false.
            /// </summary>
            public string GetMessage()
            {
                throw new System.NotSupportedException();
            }
        }

        private class InvalidFirmwareResult : IFirmwareValidationResult
        {
            public bool IsValid => false;

            public string GetMessage()
            {
                return Resources.FirmwareValidationInvalidFirmwareFile;
            }
        }
        
        private class FileCouldNotBeReadResult : IFirmwareValidationResult
        {
            public bool IsValid => false;

            public string GetMessage()
            {
                return Resources.FirmwareValidationCouldNotOpenFile;
            }
        }

        private class FirmwareNotSupportedResult : IFirmwareValidationResult
        {
            public bool IsValid => false;

            public string GetMessage()
            {
                return Resources.FirmwareValidationVersion12NotSupported;
            }
        }
    }
}
