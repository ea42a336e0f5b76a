/*
 * Extension methods that add named fields to a TrackData; each returns a TrackData so calls can be
 * chained, as the trackers do. Each method pairs one fixed key string with a value. Several
 * methods add the text "Unavailable" when the source object or one of its fields is missing,
 * instead of leaving the key out. Values of other types are sent either as they are, through Add,
 * or as the text produced by string interpolation.
 */
using System;
using AxisVideoElementLib;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.LogIn;
using CameraCompanion.Sites.Access.User;
using Common.Telemetry;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Telemetry
{
    /// <summary>
    /// The key strings below are the field names as they appear in telemetry; changing one renames
    /// that field in every event that uses it.
    /// </summary>
    static class TrackDataExtensions
    {
        const string AccLanguage = "AccLanguage";
        const string SiteId = "SiteId";
        const string DeviceType = "Device type";
        const string FirmwareVersion = "Firmware version";
        const string CameraModelName = "Camera model name";
        const string CameraId = "CameraId";
        const string StorageUsedMB = "Storage used (MB)";
        const string StorageTotalMB = "Storage total (MB)";
        const string StorageFull = "Storage full";
        const string RecordingsKeepForDays = "Storage keeps recordings for (d)";
        const string StorageStatus = "Storage status";
        const string DeviceName = "Device name";
        const string DevicesConnected = "Devices connected";
        const string DeviceId = "DeviceId";
        const string NumberOfCameras = "Number of cameras";
        const string NumberOfNonCameraDevices = "Number of non camera devices";

        /// <summary>
        /// Keys for the seven storage flags added by the IStorage overload of AddStorageStatus.
        /// </summary>
        const string StorageOk = "Storage ok";
        const string StorageIsMounted = "Storage is mounted";
        const string StorageIsConnected = "Storage is connected";
        const string StorageDatabaseIsOk = "Storage database is ok";
        const string StorageIsFailed = "Storage is failed";
        const string StorageIsLocked = "Storage is locked";
        const string StorageIsReadOnly = "Storage is read only";
        const string ErrorMessage = "Error message";
        const string ExceptionMessage = "Exception message";
        const string VideoErrorCategory = "Video error category";
        const string TimeSpent = "Time spent (s)";

        const string AccessLevel = "Access level";
        /// <summary>
        /// Shared by AddSiteLoginResult and AddDeviceLoginResult, so both kinds of login result
        /// land in the same field.
        /// </summary>
        const string Result = "Result";
        const string RemoteLogin = "Remote login";

        const string AmountOfDevicesAdded = "Amount of devices added";
        const string AmountOfDevicesFailed = "Amount of devices failed";

        const string CpuUsage = "Cpu usage (%)";
        const string TotalVirtualMemoryUsage = "Total virtual memory usage (MB)";
        const string WorkingSetMemoryUsed = "Working set memory used (MB)";
        const string PrivateMemoryUsed = "Private memory used (MB)";
        const string Uptime = "Uptime (min)";

        const string ConfigurationStatus = "Configuration status";

        /// <summary>
        /// Key under which CustomizedSettingsTracker reports the start-in-full-screen setting.
        /// </summary>
        const string AutostartInSplitView = "Autostart in split view";
        const string SequenceItemDuration = "Sequence item duration";
        const string HardwareRenderingEnabled = "Hardware rendering enabled";
        const string HardwareDecodingEnabled = "Hardware decoding enabled";
        const string OpenSnapshotDirectoryEnabled = "Open snapshot directory enabled";
        const string OpenRecordingsDirectoryEnabled = "Open recordings directory enabled";
        const string ExportFormat = "Export format";

        const string PreviousWorkspace = "Previous workspace";
        const string View = "View";

        /// <summary>
        /// The constant's name differs from its key text; the field is sent as "Storage is ACR".
        /// </summary>
        const string IsCompanionRecorder = "Storage is ACR";

        public static TrackData AddSiteId(this TrackData trackData, AnonymousId siteId)
        {
            // Sends the id's Value rather than the id object.
            return trackData.Add(SiteId, siteId.Value);
        }

        public static TrackData AddProductType(this TrackData trackData, DeviceModelInfo deviceModelInfo)
        {
            // A null model info still adds the key, with "Unavailable", so events keep the same
            // set of fields.
            if (deviceModelInfo == null)
            {
                return trackData.Add(DeviceType, "Unavailable");
            }
            return trackData.Add(DeviceType, deviceModelInfo.ProductType.ToInvariantString());
        }

        /// <summary>
        /// Same rule as the DeviceModelInfo overload, applied to brand info.
        /// </summary>
        public static TrackData AddProductType(this TrackData trackData, DeviceBrandInfo deviceBrandInfo)
        {
            if (deviceBrandInfo == null)
            {
                return trackData.Add(DeviceType, "Unavailable");
            }
            return trackData.Add(DeviceType, deviceBrandInfo.ProductType.ToInvariantString());
        }

        public static TrackData AddFirmwareVersion(this TrackData trackData, DeviceModelInfo deviceModelInfo)
        {
            // A firmware version that is not valid is treated like a missing one and reported as
            // "Unavailable".
            if (deviceModelInfo == null || !deviceModelInfo.FirmwareVersion.IsValidVersion)
            {
                return trackData.Add(FirmwareVersion, "Unavailable");
            }
            return trackData.Add(FirmwareVersion, deviceModelInfo.FirmwareVersion.ToString().FormatInvariant());
        }
        public static TrackData AddFirmwareVersion(this TrackData trackData, FirmwareVersion firmwareVersion)
        {
            if (firmwareVersion == null)
            {
                return trackData.Add(FirmwareVersion, "Unavailable");
            }
            return trackData.Add(FirmwareVersion, firmwareVersion.ToString().FormatInvariant());
        }
        /// <summary>
        /// Only null becomes "Unavailable"; an empty string is sent as it is.
        /// </summary>
        public static TrackData AddFirmwareVersion(this TrackData trackData, string firmwareVersion)
        {
            if (firmwareVersion == null)
            {
                return trackData.Add(FirmwareVersion, "Unavailable");
            }
            return trackData.Add(FirmwareVersion, firmwareVersion);
        }

        public static TrackData AddCameraModelName(this TrackData trackData, DeviceModelInfo deviceModelInfo)
        {
            // Both a null info object and a null or empty model name give "Unavailable".
            if (deviceModelInfo == null || string.IsNullOrEmpty(deviceModelInfo.ModelName))
            {
                return trackData.Add(CameraModelName, "Unavailable");
            }
            return trackData.Add(CameraModelName, deviceModelInfo.ModelName);
        }

        /// <summary>
        /// Adds the name as given, with no "Unavailable" substitution.
        /// </summary>
        public static TrackData AddCameraModelName(this TrackData trackData, string cameraModelName)
        {
            return trackData.Add(CameraModelName, cameraModelName);
        }

        public static TrackData AddCameraId(this TrackData trackData, AnonymousId cameraId)
        {
            return trackData.Add(CameraId, cameraId.Value);
        }

        /// <summary>
        /// Takes int? so that callers can pass an unknown size straight on to Add.
        /// </summary>
        public static TrackData AddStorageUsed(this TrackData trackData, int? storageUsed)
        {
            return trackData.Add(StorageUsedMB, storageUsed);
        }

        public static TrackData AddStorageTotal(this TrackData trackData, int? storageTotal)
        {
            return trackData.Add(StorageTotalMB, storageTotal);
        }

        public static TrackData AddStorageFull(this TrackData trackData, string storageFull)
        {
            return trackData.Add(StorageFull, storageFull);
        }

        /// <summary>
        /// The key text states the unit as days.
        /// </summary>
        public static TrackData AddRecordingsKeepFor(this TrackData trackData, int? recordingsKeepFor)
        {
            return trackData.Add(RecordingsKeepForDays, recordingsKeepFor);
        }

        /// <summary>
        /// Sends one summary string under the "Storage status" key; the IStorage overload below
        /// sends seven separate flags instead.
        /// </summary>
        public static TrackData AddStorageStatus(this TrackData trackData, string storageStatus)
        {
            return trackData.Add(StorageStatus, storageStatus);
        }

        public static TrackData AddDeviceName(this TrackData trackData, DeviceBrandInfo deviceBrandInfo)
        {
            if (deviceBrandInfo == null)
            {
                return trackData.Add(DeviceName, "Unavailable");
            }
            return trackData.Add(DeviceName, deviceBrandInfo.ProductFullName);
        }

        public static TrackData AddDeviceId(this TrackData trackData, AnonymousId deviceId)
        {
            return trackData.Add(DeviceId, deviceId.Value);
        }

        /// <summary>
        /// Counts are unsigned, so negative values cannot be passed.
        /// </summary>
        public static TrackData AddDevicesConnected(this TrackData trackData, uint devicesConnected)
        {
            return trackData.Add(DevicesConnected, devicesConnected);
        }

        public static TrackData AddNumberOfCameras(this TrackData trackData, uint numberOfCameras)
        {
            return trackData.Add(NumberOfCameras, numberOfCameras);
        }

        public static TrackData AddNumberOfNonCameraDevices(this TrackData trackData, uint numberOfNonCameraDevices)
        {
            return trackData.Add(NumberOfNonCameraDevices, numberOfNonCameraDevices);
        }

        public static TrackData AddTimeSpent(this TrackData trackData, TimeSpan timeSpent)
        {
            // Sent as text in seconds, with fractions kept; for example, a span of 90.5 seconds is
            // sent as 90.5.
            return trackData.Add(TimeSpent, timeSpent.TotalSeconds.ToInvariantString());
        }

        public static TrackData AddAccLanguage(this TrackData trackData, string accLanguage)
        {
            return trackData.Add(AccLanguage, accLanguage);
        }

        public static TrackData AddStorageStatus(this TrackData trackData, IStorage storage)
        {
            // Adds the seven storage flags in a fixed order, each under its own key, then returns
            // the same trackData instance.
            trackData.Add(StorageOk, storage.IsOk)
                .Add(StorageIsMounted, storage.IsMounted)
                .Add(StorageIsConnected, storage.IsConnected)
                .Add(StorageDatabaseIsOk, storage.IsDatabaseOk)
                .Add(StorageIsFailed, storage.IsFailed)
                .Add(StorageIsLocked, storage.IsStorageLocked)
                .Add(StorageIsReadOnly, storage.IsStorageReadOnly);
            return trackData;
        }
        
        public static TrackData AddErrorMessage(this TrackData trackData, string errorMessage)
        {
            return trackData.Add(ErrorMessage, errorMessage);
        }

        public static TrackData AddExceptionMessage(this TrackData trackData, string exceptionMessage)
        {
            return trackData.Add(ExceptionMessage, exceptionMessage);
        }

        public static TrackData AddConfigurationStatus(this TrackData trackData, ConfigurationStatus configurationStatus)
        {
            // Interpolation sends the value's ToString text.
            return trackData.Add(ConfigurationStatus, $"{configurationStatus}");
        }

        public static TrackData AddVideoError(this TrackData trackData, AxisVideoException exception)
        {
            // Only the exception's Category is sent, not its message.
            return trackData.Add(VideoErrorCategory, $"{exception.Category}");
        }

        public static TrackData AddSiteLoginResult(this TrackData trackData, LogInResult result)
        {
            // Uses the shared "Result" key, with the result's ToString text.
            return trackData.Add(Result, $"{result}");
        }

        public static TrackData AddAccessLevel(this TrackData trackData, UserAccessLevel accessLevel)
        {
            return trackData.Add(AccessLevel, $"{accessLevel}");
        }

        /// <summary>
        /// Takes a result that is already text and sends it under the same "Result" key used for
        /// site logins.
        /// </summary>
        public static TrackData AddDeviceLoginResult(this TrackData trackData, string result)
        {
            return trackData.Add(Result, result);
        }

        public static TrackData AddRemoteLogin(this TrackData trackData, bool remoteLogin)
        {
            return trackData.Add(RemoteLogin, remoteLogin);
        }

        public static TrackData AddNumberOfDevicesInCreatedSite(this TrackData trackData, uint numberOfDevicesInCreatedSite)
        {
            // Reported under the key "Amount of devices added".
            return trackData.Add(AmountOfDevicesAdded, numberOfDevicesInCreatedSite);
        }

        public static TrackData AddNumberOfDevicesFailedOnSiteCreation(this TrackData trackData, uint numberOfFailedDevicesOnSiteCreation)
        {
            return trackData.Add(AmountOfDevicesFailed, numberOfFailedDevicesOnSiteCreation);
        }

        /// <summary>
        /// The configuration-setting methods take values that are already formatted;
        /// CustomizedSettingsTracker converts each one with the invariant culture before calling
        /// them.
        /// </summary>
        public static TrackData AddAutostartConfigurationSetting(this TrackData trackData, string value)
        {
            return trackData.Add(AutostartInSplitView, value);
        }

        public static TrackData AddHardwareRenderingConfigurationSetting(this TrackData trackData, string value)
        {
            return trackData.Add(HardwareRenderingEnabled, value);
        }

        public static TrackData AddSequenceDurationConfigurationSetting(this TrackData trackData, string value)
        {
            return trackData.Add(SequenceItemDuration, value);
        }

        public static TrackData AddOpenSnapshotFolderConfigurationSetting(this TrackData trackData, string value)
        {
            return trackData.Add(OpenSnapshotDirectoryEnabled, value);
        }

        public static TrackData AddHardwareDecodingConfigurationSetting(this TrackData trackData, string value)
        {
            return trackData.Add(HardwareDecodingEnabled, value);
        }

        public static TrackData AddOpenRecordingsFolderConfigurationSetting(this TrackData trackData, string value)
        {
            return trackData.Add(OpenRecordingsDirectoryEnabled, value);
        }

        public static TrackData AddExportFormatConfigurationSetting(this TrackData trackData, string format)
        {
            return trackData.Add(ExportFormat, format);
        }

        public static TrackData AddCpuUsage(this TrackData trackData, double cpuUsage)
        {
            // Added as a raw double; PeriodicTracker passes the average of samples already divided
            // by the processor count.
            return trackData.Add(CpuUsage, cpuUsage);
        }

        public static TrackData AddTotalVirtualMemoryUsage(this TrackData trackData, double memoryUsed)
        {
            // PeriodicTracker passes the average, in megabytes, of one sampling window.
            return trackData.Add(TotalVirtualMemoryUsage, memoryUsed);
        }

        public static TrackData AddPrivateMemoryUsage(this TrackData trackData, double memoryUsed)
        {
            return trackData.Add(PrivateMemoryUsed, memoryUsed);
        }

        public static TrackData AddWorkingSetMemoryUsage(this TrackData trackData, double memoryUsed)
        {
            return trackData.Add(WorkingSetMemoryUsed, memoryUsed);
        }

        public static TrackData AddUptime(this TrackData trackData, double minutes)
        {
            // Math.Round's default rounds half to even, so 95.6 minutes gives 96 and 12.5 gives
            // 12.
            return trackData.Add(Uptime, Math.Round(minutes));
        }

        public static TrackData AddPreviousWorkspace(this TrackData trackData, string previousWorkspace)
        {
            // TimeTracker passes the TrackName of the workspace that was left.
            return trackData.Add(PreviousWorkspace, previousWorkspace);
        }

        public static TrackData AddView(this TrackData trackData, string view)
        {
            // TimeTracker passes the view that was left or toggled away from.
            return trackData.Add(View, view);
        }

        public static TrackData AddIsCompanionRecorder(this TrackData trackData, bool isCompanionRecorder)
        {
            // Added as a bool under the "Storage is ACR" key.
            return trackData.Add(IsCompanionRecorder, isCompanionRecorder);
        }
    }
}
