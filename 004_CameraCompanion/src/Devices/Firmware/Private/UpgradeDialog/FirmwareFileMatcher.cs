/*
 * Reads a firmware file's description and finds every connected camera and every known NVR whose
 * hardware id shares a primary id with one listed in the file. Each match is paired with the
 * file's version and path. If reading fails with an unrecognized format or an IO error, the error
 * is logged and the shared FileError result is returned instead of throwing.
 * DevicesMatchingFirmwareFileInfo carries the outcome and compares by file hardware ids and
 * devices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class FirmwareFileMatcher : IFirmwareFileMatcher
    {
        private readonly IFirmwareFileInfoReader firmwareFileInfoReader;
        private readonly ICameraService cameraService;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IDeviceModelService deviceModelService;
        private readonly INvrModelInfoService nvrModelInfoService;

        public FirmwareFileMatcher(
            IFirmwareFileInfoReader firmwareFileInfoReader,
            ICameraService cameraService,
            IDeviceInfoCache deviceInfoCache,
            IDeviceModelService deviceModelService,
            INvrModelInfoService nvrModelInfoService)
        {
            this.firmwareFileInfoReader = firmwareFileInfoReader;
            this.cameraService = cameraService;
            this.deviceInfoCache = deviceInfoCache;
            this.deviceModelService = deviceModelService;
            this.nvrModelInfoService = nvrModelInfoService;
        }

        /// <summary>
        /// Matched cameras come first in the result, then matched NVRs. The try also covers both
        /// lookups, so an IOException raised while matching is logged as a file that could not be
        /// opened. Any other exception type propagates to the caller.
        /// </summary>
        public async Task<DevicesMatchingFirmwareFileInfo> GetMatchingDevicesAsync(string firmwareFilePath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(firmwareFilePath, nameof(firmwareFilePath));

            try
            {
                FirmwareFileInfo firmwareFileInfo = await this.firmwareFileInfoReader.GetFirmwareFileInfoAsync(firmwareFilePath, System.Threading.CancellationToken.None).ConfigureAwait(false);
                List<FirmwareUpgradeDevice> matchingDevices = new List<FirmwareUpgradeDevice>();
                matchingDevices.AddRange(await GetMatchingCamerasAsync(firmwareFilePath, firmwareFileInfo));
                matchingDevices.AddRange(await GetMatchingNvrsAsync(firmwareFilePath, firmwareFileInfo));

                return new DevicesMatchingFirmwareFileInfo(firmwareFileInfo, matchingDevices.AsReadOnly());
            }
            catch (UnrecognizedFormatException ufe)
            {
                Log.Warn($"Invalid firmware file format. {ufe}");
            }
            catch (IOException ie)
            {
                Log.Warn($"File {firmwareFilePath} could not be opened. {ie}");
            }

            // Reached only after one of the two caught exceptions.
            return DevicesMatchingFirmwareFileInfo.FileError;
        }

        private async Task<IReadOnlyCollection<FirmwareUpgradeDevice>> GetMatchingNvrsAsync(string firmwareFilePath, FirmwareFileInfo firmwareFileInfo)
        {
            // NVRs are matched from model info records, which already carry a HardwareId. Cameras
            // instead need a device info lookup each.
            IReadOnlyCollection<NvrDeviceModelInfo> nvrModelInfos = await this.nvrModelInfoService.GetNvrModelInfoAsync();

            return nvrModelInfos.Where(nvrInfo => IsSupportedByFirmware(nvrInfo.HardwareId, firmwareFileInfo))
                .Select(nvrInfo => new FirmwareUpgradeDevice(nvrInfo, new FirmwareInfo(firmwareFileInfo.FirmwareVersion, firmwareFilePath)))
                .ToList()
                .AsReadOnly();
        }

        /// <summary>
        /// Devices are processed one after another. Each one awaits a cached device info lookup,
        /// and a model info lookup runs only for devices that match, so the time taken grows with
        /// the number of devices.
        /// </summary>
        private async Task<IReadOnlyCollection<FirmwareUpgradeDevice>> GetMatchingCamerasAsync(string firmwareFilePath, FirmwareFileInfo firmwareFileInfo)
        {
            List<FirmwareUpgradeDevice> matchingDevices = new List<FirmwareUpgradeDevice>();

            foreach (Device device in this.cameraService.Devices)
            {
                DeviceInfo deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(device).ConfigureAwait(false);

                // The device info holds the hardware id in raw form, which is wrapped so it can be
                // compared with the file's ids.
                if (!IsSupportedByFirmware(new HardwareId(deviceInfo.HardwareId), firmwareFileInfo))
                {
                    continue;
                }

                DeviceModelInfo productInfo = await this.deviceModelService.GetModelInfoAsync(device.SerialNumber).ConfigureAwait(false);
                matchingDevices.Add(new FirmwareUpgradeDevice(productInfo, new FirmwareInfo(firmwareFileInfo.FirmwareVersion, firmwareFilePath)));
            }

            return matchingDevices.AsReadOnly();
        }

        private static bool IsSupportedByFirmware(HardwareId hardwareId, FirmwareFileInfo firmwareFileInfo)
        {
            // Only primary ids are compared. A file that lists no hardware ids matches no device.
            return firmwareFileInfo.HardwareIds.Any(hid => hid.IsPrimaryIdEqual(hardwareId));
        }
    }

    /// <summary>
    /// The result of a match. FirmwareFileInfo is null only in the FileError instance, because the
    /// public constructor rejects null.
    /// </summary>
    internal class DevicesMatchingFirmwareFileInfo : IEquatable<DevicesMatchingFirmwareFileInfo>
    {
        /// <summary>
        /// Built through the private constructor, with no file info and an empty device list.
        /// Because Equals treats two null file infos as equal, any result can be checked against
        /// FileError with ==.
        /// </summary>
        public static DevicesMatchingFirmwareFileInfo FileError = new DevicesMatchingFirmwareFileInfo();

        public DevicesMatchingFirmwareFileInfo(FirmwareFileInfo firmwareFileInfo, ReadOnlyCollection<FirmwareUpgradeDevice> matchingDevices)
        {
            Parameter.RequiresNotNull(firmwareFileInfo, nameof(firmwareFileInfo));
            Parameter.RequiresNotNull(matchingDevices, nameof(matchingDevices));

            this.FirmwareFileInfo = firmwareFileInfo;
            this.MatchingDevices = matchingDevices;
        }

        private DevicesMatchingFirmwareFileInfo()
        {
            this.MatchingDevices = new List<FirmwareUpgradeDevice>().AsReadOnly();
        }

        public FirmwareFileInfo FirmwareFileInfo { get; }

        public ReadOnlyCollection<FirmwareUpgradeDevice> MatchingDevices { get; }

        public static bool operator ==(DevicesMatchingFirmwareFileInfo left, DevicesMatchingFirmwareFileInfo right)
        {
            // The static object.Equals returns true for two nulls and false for one null, and
            // otherwise calls the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(DevicesMatchingFirmwareFileInfo left, DevicesMatchingFirmwareFileInfo right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Two results are equal when both lack file info. Otherwise they are equal when their
        /// device counts match, no device of this one is missing from the other, and no hardware id
        /// of this file is missing from the other's. Other parts of FirmwareFileInfo, such as the
        /// version, are not compared.
        /// </summary>
        public bool Equals(DevicesMatchingFirmwareFileInfo? other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (FirmwareFileInfo == null && other.FirmwareFileInfo == null)
            {
                return true;
            }
            else if (FirmwareFileInfo == null || other.FirmwareFileInfo == null)
            {
                return false;
            }

            if (this.MatchingDevices.Count != other.MatchingDevices.Count)
            {
                return false;
            }

            if (this.MatchingDevices.Select(matchingDevice => matchingDevice.Device).Except(other.MatchingDevices.Select(matchingDevice => matchingDevice.Device)).Any())
            {
                return false;
            }

            return !FirmwareFileInfo.HardwareIds.Except(other.FirmwareFileInfo.HardwareIds).Any();
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as DevicesMatchingFirmwareFileInfo);
        }

        public override int GetHashCode()
        {
            // The file info hash is multiplied by 397 before the XOR, because * binds tighter than
            // ^. A null part contributes 0.
            return (FirmwareFileInfo?.GetHashCode() ?? 0) * 397 ^ (MatchingDevices?.GetHashCode() ?? 0);
        }
    }
}
