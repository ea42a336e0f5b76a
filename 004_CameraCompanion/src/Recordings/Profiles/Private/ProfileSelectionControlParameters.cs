using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings.Profiles.Private
{
    /// <summary>
    /// Holds parameters needed when creating a profile selection control view model.
    /// </summary>
    internal class ProfileSelectionControlParameters
    {
        /// <summary>
        /// Creates a new <see cref="ProfileSelectionControlParameters"/> instance.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="selectedStreamProfile">The current profile.</param>
        /// <param name="availableProfiles">The list of available profiles.</param>
        /// <param name="isMultiplePortDevice">If the device is a multiple port product.</param>
        /// <param name="isMultipleViewDevice">If the device is a multiple view product.</param>
        public ProfileSelectionControlParameters(Camera camera, StreamProfile selectedStreamProfile, IEnumerable<StreamProfile> availableProfiles, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            // These checks repeat those in ProfileDialogParameters, so this class stays valid when
            // built on its own.
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(selectedStreamProfile);
            Parameter.RequiresNotNull(availableProfiles);
            // The available profiles are validated but not stored; the selection control loads
            // high and low profiles from the camera.
            Parameter.Requires(availableProfiles.Any());

            Camera = camera;
            SelectedStreamProfile = selectedStreamProfile;
            IsMultipleViewDevice = isMultipleViewDevice;
            IsMultiplePortDevice = isMultiplePortDevice;
        }

        /// <summary>
        /// Gets the camera for which the recording is made.
        /// </summary>
        public Camera Camera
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
        /// Gets the selected profile. 
        /// </summary>
        public StreamProfile SelectedStreamProfile
        {
            get;
        }
    }
}
