/*
 * Builds a RemovableCamera from a camera's configuration view model and splits a network share
 * path into its host and share parts. Both split methods first strip every leading backslash from
 * the path.
 */
#region

using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;

#endregion

namespace CameraCompanion.Configuration.Private.Cameras.Private {
    internal static class Convert {
        /// <summary>
        /// The values are read when this is called, so HasActiveRecordings reflects the recording
        /// state at that moment.
        /// </summary>
        public static RemovableCamera To(ICameraConfigurationViewModel cameraConfigurationViewModel) => new RemovableCamera(cameraConfigurationViewModel.Camera,
                                                                                                                             cameraConfigurationViewModel.StorageSettingsViewModel.NetworkSharePath,
                                                                                                                             cameraConfigurationViewModel.HasActiveRecordings(),
                                                                                                                             cameraConfigurationViewModel.StorageSettingsViewModel.IsNetworkStorageAutoConfigurable,
                                                                                                                             cameraConfigurationViewModel.HasExternalRecordedVideoProvider);

        /// <summary>
        /// Example: "\\\\server\\share" becomes "server\\share" after stripping, the first
        /// backslash is at index 6, and the result is "server". A path with no backslash after the
        /// host is returned whole, and an empty path returns empty.
        /// </summary>
        public static string ToHost(string networkSharePath) {
            var result = networkSharePath;

            while (result.Length > 0 && result[0] == '\\') result = result.Remove(0, 1);

            int slashIndex = result.IndexOf('\\');
            if (slashIndex > 0) result = result.Substring(0, slashIndex);

            return result;
        }

        /// <summary>
        /// Example: "\\\\server\\share\\sub" becomes "server\\share\\sub", then everything up to
        /// and including index 6 is removed, giving "share\\sub". With no backslash, IndexOf gives
        /// -1, so Remove(0, 0) leaves the host unchanged.
        /// </summary>
        public static string ToShareName(string networkSharePath) {
            var result = networkSharePath;

            while (result.Length > 0 && result[0] == '\\') result = result.Remove(0, 1);

            int slashIndex = result.IndexOf('\\');
            if (slashIndex < result.Length - 1) result = result.Remove(0, slashIndex + 1);

            return result;
        }
    }
}
