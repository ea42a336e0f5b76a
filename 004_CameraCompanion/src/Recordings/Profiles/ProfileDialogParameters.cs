using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.Profiles
{
    /// <summary>
    /// Holds parameters needed to create a motion or continuous recording profile.
    /// </summary>
    internal class ProfileDialogParameters
    {
        /// <summary>
        /// Creates a new <see cref="ProfileDialogParameters"/> instance.
        /// </summary>
        /// <param name="serialNumber">The device serial number.</param>
        /// <param name="camera">The camera.</param>
        /// <param name="hasPirSupport">If the device has pir support.</param>
        /// <param name="activeScheduleIds">The selected schedules.</param>
        /// <param name="schedules">All available schedules for the device.</param>
        /// <param name="recordingType">The initial setting for recording type.</param>
        /// <param name="selectedStreamProfile">The stream profile selected for the recording.</param>
        /// <param name="availableProfiles">The stream profiles which can be selected.</param>
        /// <param name="additionalActiveScheduleIds">Additional schedules which are active, but the user does have the right to remove.</param>
        /// <param name="isEnabled">If True, enable by default.</param>
        /// <param name="hasApplicationSupport">If the camera has App support.</param>
        /// <param name="hasVmd3Support">If the camera has VMD3 support.</param>
        /// <param name="hasVmd4Support">If the camera has VMD4 support.</param>
        /// <param name="hasVmdLiteSupport">If the camera has support for Vmd media stream metadata.</param>
        /// <param name="isMultipleViewDevice">If the device has multiple view support.</param>
        /// <param name="isMultiplePortDevice">If the device has multiple video encoders.</param>
        public ProfileDialogParameters(string serialNumber, Camera camera, bool hasPirSupport,
            IEnumerable<string> activeScheduleIds, IEnumerable<WeeklySchedule> schedules,
            RecordingType recordingType,
            StreamProfile selectedStreamProfile,
            IEnumerable<StreamProfile> availableProfiles,
            IEnumerable<string> additionalActiveScheduleIds,
            bool isEnabled,
            bool hasApplicationSupport,
            bool hasVmd3Support,
            bool hasVmd4Support,
            bool hasVmdLiteSupport,
            bool isMultipleViewDevice,
            bool isMultiplePortDevice)
        {
            // Camera, the extra schedule ids, the selected profile and the available profiles must
            // be non-null, and at least one profile must be available; other arguments are not
            // checked here.
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(additionalActiveScheduleIds);
            Parameter.RequiresNotNull(selectedStreamProfile);
            Parameter.RequiresNotNull(availableProfiles);
            // Any() enumerates the sequence once here, so a lazily built sequence is evaluated
            // again whenever AvailableProfiles is read later.
            Parameter.Requires(availableProfiles.Any());

            // The serial number is stored unchecked; the dialog view model passes it to the device
            // factory to create the device for the schedule control.
            SerialNumber = serialNumber;
            Camera = camera;
            HasPirSupport = hasPirSupport;
            RecordingType = recordingType;
            SelectedStreamProfile = selectedStreamProfile;
            // The sequences are kept as given, not copied, so callers should not change them while
            // the dialog is open.
            AvailableProfiles = availableProfiles;
            AdditionalActiveScheduleIds = additionalActiveScheduleIds;
            // Active schedule ids and schedules are not null-checked, so a null only shows up
            // where the schedule control uses them.
            ActiveScheduleIds = activeScheduleIds;
            Schedules = schedules;
            // IsEnabled is only the starting value; the dialog view model copies it into its own
            // settable property.
            IsEnabled = isEnabled;
            HasApplicationSupport = hasApplicationSupport;
            HasVmd3Support = hasVmd3Support;
            HasVmd4Support = hasVmd4Support;
            HasVmdLiteSupport = hasVmdLiteSupport;
            IsMultipleViewDevice = isMultipleViewDevice;
            IsMultiplePortDevice = isMultiplePortDevice;
        }

        /// <summary>
        /// Gets the device serial number.
        /// </summary>
        public string SerialNumber
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="Camera"/> instance representing the selected camera on a multi-sensor device.
        /// </summary>
        public Camera Camera
        {
            get;
        }

        /// <summary>
        /// Gets if the device has PIR support.
        /// </summary>
        public bool HasPirSupport
        {
            get;
        }

        /// <summary>
        /// Gets if the camera has App support.
        /// </summary>
        public bool HasApplicationSupport
        {
            get;
        }

        /// <summary>
        /// Gets if the cameras has VMD3 support.
        /// </summary>
        public bool HasVmd3Support
        {
            get;
        }

        /// <summary>
        /// Gets if the camera has VMD4 support.
        /// </summary>
        public bool HasVmd4Support
        {
            get;
        }

        /// <summary>
        /// Gets if the camera supports the Vmd media stream metadata.
        /// </summary>
        public bool HasVmdLiteSupport
        {
            get;
        }

        /// <summary>
        /// Gets if the device is a multiple view product.
        /// </summary>
        public bool IsMultipleViewDevice
        {
            get;
        }

        /// <summary>
        /// Gets if the device is a multiple port product.
        /// </summary>
        public bool IsMultiplePortDevice
        {
            get;
        }

        /// <summary>
        /// Gets whether the profile should be enabled by default.
        /// </summary>
        public bool IsEnabled { get; }

        /// <summary>
        /// Gets the initial setting for recording type: motion or continuous recording.
        /// </summary>
        public RecordingType RecordingType
        {
            // A motion or custom type here makes the dialog a motion profile dialog, which picks
            // its title, help topic, checkbox text and motion control visibility.
            get;
        }

        /// <summary>
        /// Gets the stream profile selected for this profile.
        /// </summary>
        public StreamProfile SelectedStreamProfile
        {
            // Stored as given; whether it is one of AvailableProfiles is not checked.
            get;
        }

        /// <summary>
        /// Gets the list of available stream profiles
        /// </summary>
        public IEnumerable<StreamProfile> AvailableProfiles
        {
            // Never empty, because the constructor requires at least one entry.
            get;
        }

        /// <summary>
        /// Gets the ids of the schedules which are active, but the user does have the right to remove.
        /// </summary>
        public IEnumerable<string> AdditionalActiveScheduleIds
        {
            get;
        }

        /// <summary>
        /// Gets the ids of the active schedules.
        /// </summary>
        public IEnumerable<string> ActiveScheduleIds
        {
            get;
        }

        /// <summary>
        /// Gets the schedules.
        /// </summary>
        public IEnumerable<WeeklySchedule> Schedules
        {
            get;
        }
    }
}
