namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using CameraCompanion.Cameras;

    /// <summary>
    /// DTO covering the necessary information for removing a camera.
    /// </summary>
    internal class RemovableCamera
    {
        /// <summary>
        /// This is an immutable snapshot of the removal state, taken at construction.
        /// networkSharePath may be null or empty when the camera has no share.
        /// </summary>
        public RemovableCamera(
            Camera camera,
            string networkSharePath,
            bool hasActiveRecordings,
            bool isStoringToAutoConfigurableNas, 
            bool hasExternalRecordedVideoProvider)
        {
            this.Camera = camera;
            this.NetworkSharePath = networkSharePath;
            this.HasActiveRecordings = hasActiveRecordings;
            this.IsStoringToAutoConfigurableNas = isStoringToAutoConfigurableNas;
            this.HasExternalRecordedVideoProvider = hasExternalRecordedVideoProvider;
        }

        /// <summary>
        /// Gets the camera.
        /// </summary>
        public Camera Camera { get; }

        /// <summary>
        /// Gets the path of the network share, if one exists.
        /// </summary>
        public string NetworkSharePath { get; }

        /// <summary>
        /// Gets a value indicating whether the camera has active recordings.
        /// </summary>
        public bool HasActiveRecordings { get; }

        /// <summary>
        /// Gets a value indicating whether the camera is storing its recordings to an auto configurable network share.
        /// </summary>
        public bool IsStoringToAutoConfigurableNas { get; }

        /// <summary>
        /// Gets a value indicating whether the camera is storing its recordings to an external recorded video provider.
        /// </summary>
        public bool HasExternalRecordedVideoProvider { get; }
    }
}
