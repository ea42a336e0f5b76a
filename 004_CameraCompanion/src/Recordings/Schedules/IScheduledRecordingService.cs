/*
 * Turns a device's action rules into scheduled record configurations and writes such
 * configurations back to devices. Parsing takes a serial number, a video source index and the
 * multi-port and multi-view flags. Setting comes in three forms, each fed a different parameter
 * bundle. UpdateRecordConfigurationAsync takes both the hosting device and the camera device.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.Schedules;

public interface IScheduledRecordingService
{
    /// <summary>
    /// The video source index is unsigned here but an int in UpdateRecordConfigurationAsync, so
    /// callers convert between the two.
    /// </summary>
    Task<IEnumerable<ScheduledRecordConfiguration>> ParseToRecordConfigurationsAsync(
        string deviceSerialNumber,
        IEnumerable<ActionRule> actionRules,
        uint videoSourceIndex,
        bool isMultiplePortDevice,
        bool isMultipleViewDevice);

    Task SetScheduledRecordConfigurationAsync(Device onDevice, VapixCamera camera, DeviceCapabilities deviceCapabilities,
        ScheduledRecordConfiguration scheduledRecordConfiguration,
        MotionDetectionWindow motionDetectionWindow, bool isStorageUpdated, CancellationToken ct);

    Task SetScheduleConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration,
                                              DeviceCapabilities deviceCapabilities,
                                              UpdateStreamProfileParameters streamProfileParameters,
                                              CancellationToken ct);

    Task SetScheduledRecordConfigurationAsync(ScheduledRecordParameters scheduleParameters,
                    DeviceCapabilities deviceCapabilities, CancellationToken ct);

    /// <summary>
    /// The motion detection window defaults to null and isStorageUpdated to false, so callers may
    /// leave them out; the cancellation token comes before these optional parameters.
    /// </summary>
    Task UpdateRecordConfigurationAsync(
        Device onDevice,
        Device cameraDevice,
        DeviceCapabilities deviceCapabilities,
        int videoSourceIndex,
        ScheduledRecordConfiguration scheduledRecordConfiguration,
        bool isMultiplePortDevice,
        bool isMultipleViewDevice,
        CancellationToken ct,
        MotionDetectionWindow motionDetectionWindow = null,
        bool isStorageUpdated = false);
}
