namespace CameraCompanion.Cameras.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using global::Axis.Core.Contracts;
    using global::Axis.Core.Logging;

    using global::Common.Settings;

    using CameraCompanion.Settings.Models;
    using CameraCompanion.Sites;
    using CameraCompanion.Sites.InternetSites.Models;

    /// <summary>
    /// The camera list setting service.
    /// </summary>
    internal class CameraListSettingService : ICameraListSettingService
    {
        #region Fields

        /// <summary>
        /// Holds the camera list setting.
        /// </summary>
        private readonly ICameraListSetting cameraListSetting;

        /// <summary>
        /// Service tracking whether the current limit of cameras has been reached.
        /// </summary>
        private readonly ICamerasPerSiteLimitService camerasPerSiteLimitService;

        /// <summary>
        /// A lock for internals
        /// </summary>
        private readonly object syncRoot = new object();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraListSettingService"/> class. 
        /// </summary>
        /// <param name="cameraListSetting">
        /// The camera list setting object.
        /// </param>
        /// <param name="camerasPerSiteLimitService">
        /// Service tracking whether the current limit of cameras has been reached.
        /// </param>
        public CameraListSettingService(ICameraListSetting cameraListSetting, ICamerasPerSiteLimitService camerasPerSiteLimitService)
        {
            this.cameraListSetting = cameraListSetting;
            this.camerasPerSiteLimitService = camerasPerSiteLimitService;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the current cameras.
        /// </summary>
        public ReadOnlyCollection<StoredCamera> Cameras
        {
            get
            {
                lock (this.syncRoot)
                {
                    // A new list of StoredCamera wrappers is built on each read, so callers cannot
                    // modify the stored list through the result.
                    return new ReadOnlyCollection<StoredCamera>(
                           this.cameraListSetting.Value.List.Select(CreateStoredCamera).ToList());
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Add a range of cameras to the setting.
        /// </summary>
        /// <param name="cameras">
        /// The cameras.
        /// </param>
        /// <returns>
        /// A read only list with all cameras saved to setting.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when a camera id already exists.
        /// </exception>
        public ReadOnlyCollection<StoredCamera> AddRange(IList<StoredCamera> cameras)
        {
            // Checked before taking the lock, so a null list fails without touching the setting.
            Parameter.RequiresNotNull(cameras);

            IList<StoredCamera> uniqueCameras;
            lock (this.syncRoot)
            {
                // The limit is checked with the raw incoming count, before duplicates are dropped.
                // For example, 8 stored plus 3 incoming gives 11 even if 2 are skipped. Exceeding
                // it only logs a warning; the add still proceeds.
                int cameraCountAfterAdd = this.cameraListSetting.Value.List.Count + cameras.Count();
                if (this.camerasPerSiteLimitService.CameraLimitExceeded(cameraCountAfterAdd))
                {
                    Log.Warn(
                        "Number of cameras ({0}) exceeds the application camera limit ({1}).",
                        cameraCountAfterAdd,
                        this.camerasPerSiteLimitService.DefaultCameraLimit);
                }

                // Duplicates are judged by serial number plus video source index against what is
                // already stored. Cameras that match are skipped silently rather than rejected.
                // Duplicates inside the incoming list itself are not filtered here.
                uniqueCameras = GetUniqueCameras(cameras);

                foreach (var camera in uniqueCameras)
                {
                    Log.Info("Adding camera: {0}", camera);
                    // An id clash is checked separately from the serial/index check. It throws
                    // before anything is written, so a partial add never reaches the setting.
                    ThrowIfCameraExists(camera);
                }

                // Every mutation copies the stored list into a new SerializableList and assigns it
                // back as a whole, so the setting's Value setter runs once per change. The
                // existing item objects are reused, not cloned.
                var serializableList = this.GetCameraListForSafeAdd();
                serializableList.List.AddRange(uniqueCameras.Select(CreateCameraSerializable));
                this.cameraListSetting.Value = serializableList;
            }

            // Only the cameras that were actually added are returned, not the full stored list.
            return new ReadOnlyCollection<StoredCamera>(uniqueCameras.ToList());
        }

        /// <summary>
        /// Remove a camera from setting.
        /// </summary>
        /// <param name="id">
        /// The id for the camera.
        /// </param>
        /// <returns>
        /// True if removal was successful.
        /// </returns>
        public bool RemoveCamera(CameraId id)
        {
            return this.RemoveRange(new[] { id }).Any();
        }

        /// <summary>
        /// Remove range of camera from setting.
        /// </summary>
        /// <param name="ids">
        /// The ids for cameras.
        /// </param>
        /// <returns>
        /// A read-only list of all removed cameras.
        /// </returns>
        public ReadOnlyCollection<StoredCamera> RemoveRange(IEnumerable<CameraId> ids)
        {
            Parameter.RequiresNotNull(ids);

            IList<StoredCamera> removedCameras;
            lock (this.syncRoot)
            {
                var serializableList = this.GetCameraListForSafeAdd();
                removedCameras = serializableList
                    .List
                    .Select(CreateStoredCamera)
                    .ToList()
                    .FindAll(camera => ids.Contains(camera.Id));

                // The count comparison uses the caller's ids as given. Repeated ids in the input
                // make the counts differ even when every camera was found.
                if (ids.Count() != removedCameras.Count())
                {
                    Log.Warn("Not all specified ids could be removed.");
                }

                foreach (var camera in removedCameras.Select(CreateCameraSerializable))
                {
                    Log.Info("Removing camera: {0}", camera);

                    // Removal is by id on the copied list. First throws if no item has that id,
                    // but the ids here come from that same list.
                    var removed = serializableList.List.Remove(serializableList.List.First(c => c.Id == camera.Id));
                    if (!removed)
                    {
                        Log.Warn("Camera could not be removed. Id: {0}", camera.Id);
                        // A camera that failed to be removed is dropped from the result, so the
                        // returned collection lists only cameras really gone.
                        removedCameras.Remove(removedCameras.First(c => c.Id == camera.Id));
                    }
                }

                this.cameraListSetting.Value = serializableList;
            }

            return new ReadOnlyCollection<StoredCamera>(removedCameras);
        }

        /// <summary>
        /// Rename a camera.
        /// </summary>
        /// <param name="camera">
        /// The camera object.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// The camera object with new name.
        /// </returns>
        public StoredCamera RenameCamera(StoredCamera camera, string name)
        {
            Parameter.RequiresNotNull(camera);
            // A whitespace-only name is rejected before any logging or locking.
            Parameter.RequiresNotNullOrWhiteSpace(name);

            Log.Info("Changing name for camera {0} from {1} to {2}.", camera.Id, camera.Name, name);

            lock (this.syncRoot)
            {
                var serializableList = this.GetCameraListForSafeAdd();

                var cameraIndex = serializableList.List.FindIndex(c => c.Id == camera.Id);
                if (cameraIndex < 0)
                {
                    Log.Warn("Could not find camera to rename.");
                    // Null signals an unknown id to the caller. No exception is thrown and nothing
                    // is written.
                    return null;
                }

                var currentCamera = serializableList.List[cameraIndex];
                currentCamera.Name = name;
                // Writing the item back into the slot keeps the list order. The edited object is
                // the same one held by the stored list.
                serializableList.List[cameraIndex] = currentCamera;

                this.cameraListSetting.Value = serializableList;

                // The result is rebuilt from the freshly assigned setting at the same index, so it
                // reflects what was stored.
                return CreateStoredCamera(this.cameraListSetting.Value.List[cameraIndex]);
            }
        }

        /// <summary>
        /// Update the address for all cameras with the provided device id.
        /// </summary>
        /// <param name="serialNumber">
        /// The device id.
        /// </param>
        /// <param name="address">
        /// The address.
        /// </param>
        public void UpdateCameraAddress(string serialNumber, string address)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(address);

            lock (this.syncRoot)
            {
                var serializableList = this.GetCameraListForSafeAdd();

                // Every entry sharing the serial number is updated. One device can appear several
                // times with different video source indexes.
                var devices = serializableList.List.Where(c => c.SerialNumber == serialNumber).ToList();

                foreach (var device in devices)
                {
                    device.Address = address;
                }

                this.cameraListSetting.Value = serializableList;
            }
        }

        /// <summary>
        /// Update the camera links for a camera object.
        /// </summary>
        /// <param name="camera">
        /// The camera object.
        /// </param>
        /// <param name="newLinks">
        /// The camera links.
        /// </param>
        /// <returns>
        /// The updated camera object.
        /// </returns>
        public StoredCamera UpdateCameraLinks(StoredCamera camera, IReadOnlyList<CameraLink> newLinks)
        {
            Log.Info($"Updating camera links for {camera}");

            lock (this.syncRoot)
            {
                var serializableList = this.GetCameraListForSafeAdd();

                var cameraIndex = serializableList.List.FindIndex(c => c.Id == camera.Id);
                if (cameraIndex < 0)
                {
                    Log.Warn("Could not find camera to update links.");
                    // Null here means the camera id is not stored; the links are left untouched.
                    return null;
                }

                var currentCamera = serializableList.List[cameraIndex];
                // Links are replaced wholesale. An empty newLinks leaves the camera with no links.
                currentCamera.CameraLinks.Clear();
                foreach (var newLink in newLinks)
                {
                    currentCamera.CameraLinks.Add(newLink.ToSerializable());
                }

                serializableList.List[cameraIndex] = currentCamera;

                this.cameraListSetting.Value = serializableList;

                return CreateStoredCamera(this.cameraListSetting.Value.List[cameraIndex]);
            }
        }

        /// <summary>
        /// Removes all camera links for a camera.
        /// </summary>
        /// <param name="camera">
        /// The camera object.
        /// </param>
        public void RemoveCameraLinks(StoredCamera camera)
        {
            Log.Info($"Removing camera links for {camera}");
            
            lock (this.syncRoot)
            {
                var serializableList = this.GetCameraListForSafeAdd();

                var cameraIndex = serializableList.List.FindIndex(c => c.Id == camera.Id);
                if (cameraIndex < 0)
                {
                    Log.Warn("Could not find camera to update links.");
                    return;
                }

                var currentCamera = serializableList.List[cameraIndex];
                currentCamera.CameraLinks.Clear();

                serializableList.List[cameraIndex] = currentCamera;

                this.cameraListSetting.Value = serializableList;
            }
        }

        /// <summary>
        /// Update the https configuration for a camera object.
        /// </summary>
        /// <param name="camera">
        /// The camera object.
        /// </param>
        /// <param name="httpsConfiguration">
        /// The https configuration.
        /// </param>
        public void UpdateHttpsConfiguration(StoredCamera camera, HttpsConfiguration httpsConfiguration)
        {
            Log.Info($"Updating camera links for {camera}");

            lock (this.syncRoot)
            {
                var serializableList = this.GetCameraListForSafeAdd();

                var cameraIndex = serializableList.List.FindIndex(c => c.Id == camera.Id);
                if (cameraIndex < 0)
                {
                    Log.Warn("Could not find camera to update https configuration.");
                    return;
                }

                var currentCamera = serializableList.List[cameraIndex];
                // Only the matched camera's HTTPS settings change. Other entries with the same
                // serial number keep theirs.
                currentCamera.HttpsConfigurationSerializable = httpsConfiguration.ToSerializable();
                serializableList.List[cameraIndex] = currentCamera;
                this.cameraListSetting.Value = serializableList;
            }
        }

        /// <summary>
        /// Update the https configuration for all cameras with the provided device id.
        /// </summary>
        /// <param name="serialNumber">
        /// The device id.
        /// </param>
        /// <param name="httpsConfiguration">
        /// Https configuration containing port and an enabled flag.
        /// </param>
        public void UpdateHttpsConfiguration(string serialNumber, HttpsConfiguration httpsConfiguration)
        {
            lock (this.syncRoot)
            {
                var serializableList = this.GetCameraListForSafeAdd();

                var devices = serializableList.List.Where(c => c.SerialNumber == serialNumber).ToList();

                foreach (var device in devices)
                {
                    // Each entry gets its own converted HTTPS configuration object.
                    device.HttpsConfigurationSerializable = httpsConfiguration.ToSerializable();
                }

                this.cameraListSetting.Value = serializableList;
            }
        }

        /// <summary>
        /// Update the list of stored cameras order
        /// </summary>
        /// <param name="cameras">
        /// List of all the stored cameras in their created order
        /// </param>
        public void ReorderCameras(IList<StoredCamera> cameras)
        {
            Parameter.RequiresNotNull(cameras);

            Log.Info("Reorder cameras.");

            lock (this.syncRoot)
            {
                var currentList = this.cameraListSetting.Value.List;

                // The new order follows the caller's list. Stored cameras missing from it are
                // dropped, and unknown ids are ignored. SingleOrDefault throws if two stored
                // entries share an id.
                var newList = cameras.Select(camera => currentList.SingleOrDefault(c => c.Id == camera.Id)).Where(serializableCamera => serializableCamera != null).ToList();

                // Unlike the other mutations this builds the list directly from the stored items,
                // without GetCameraListForSafeAdd.
                this.cameraListSetting.Value = new SerializableList<CameraSerializable>(newList);
            }
        }

        /// <summary>
        /// Tries to get the stored camera related to the given serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="camera">The requested camera.</param>
        /// <returns>True if the camera is found; else false.</returns>
        public bool TryGetCamera(string serialNumber, out StoredCamera camera)
        {
            Parameter.RequiresNotNull(serialNumber);

            // This reads through the Cameras property, which takes the lock, so it sees one
            // consistent snapshot. It returns the first match when several video sources share the
            // serial number.
            camera = this.Cameras.FirstOrDefault(c => c.SerialNumber == serialNumber);

            return camera != null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the unique stored network device collection considering serial number and stream profile.
        /// </summary>
        /// <param name="cameras">All stored camera devices.</param>
        /// <returns>List of unique cameras.</returns>
        private IList<StoredCamera> GetUniqueCameras(IEnumerable<StoredCamera> cameras)
        {
            var uniqueCameras = cameras.Where(
                newCamera =>
                    !this.cameraListSetting.Value.List.Any(
                        existingCamera =>
                            existingCamera.SerialNumber == newCamera.SerialNumber && existingCamera.VideoSourceIndex == newCamera.VideoSourceIndex)).ToList();

            // The log pass runs only when something was skipped, and it repeats the same match
            // against the stored list.
            if (uniqueCameras.Count < cameras.Count())
            {
                this.LogCamerasAlreadyAdded(cameras);
            }

            return uniqueCameras;
        }

        /// <summary>
        /// Gets all cameras in the setting to safely add new stuff.
        /// Called while holding the lock.
        /// </summary>
        /// <returns>
        /// A list with cameras.
        /// </returns>
        private SerializableList<CameraSerializable> GetCameraListForSafeAdd()
        {
            // This produces a fresh outer list that can be edited and assigned without touching
            // the current Value's list instance.
            var cameras = new SerializableList<CameraSerializable>
            {
                List = new List<CameraSerializable>()
            };

            foreach (var serializedCamera in this.cameraListSetting.Value.List)
            {
                cameras.List.Add(serializedCamera);
            }

            return cameras;
        }

        /// <summary>
        /// Throws if camera already exists.
        /// </summary>
        /// <param name="camera">
        /// The camera object.
        /// </param>
        private void ThrowIfCameraExists(StoredCamera camera)
        {
            // This compares against the stored list only, not against earlier cameras in the same
            // batch.
            if (this.cameraListSetting.Value.List.Any(cam => cam.Id == camera.Id))
            {
                throw new InvalidOperationException("Camera id already exists.");
            }
        }

        /// <summary>
        /// Creates a stored camera object.
        /// </summary>
        /// <param name="camera">
        /// The camera.
        /// </param>
        /// <returns>
        /// A new stored camera object.
        /// </returns>
        private static StoredCamera CreateStoredCamera(CameraSerializable camera)
        {
            return new StoredCamera(camera);
        }

        /// <summary>
        /// Creates a serializable camera object.
        /// </summary>
        /// <param name="camera">
        /// The camera.
        /// </param>
        /// <returns>
        /// A new serializable camera object.
        /// </returns>
        private static CameraSerializable CreateCameraSerializable(StoredCamera camera)
        {
            // HttpsConfiguration is converted without a null check, so a StoredCamera must carry
            // one.
            var newCamera = new CameraSerializable
            {
                Address = camera.Address, 
                Id = camera.Id, 
                Name = camera.Name, 
                Port = camera.Port, 
                HttpsConfigurationSerializable = camera.HttpsConfiguration.ToSerializable(), 
                SerialNumber = camera.SerialNumber, 
                VideoSourceIndex = camera.VideoSourceIndex
            };

            foreach (var cameraLink in camera.CameraLinks)
            {
                newCamera.CameraLinks.Add(cameraLink.ToSerializable());
            }

            return newCamera;
        }

        /// <summary>
        /// Logs a warning that there already exists a camera.
        /// </summary>
        /// <param name="cameras">
        /// The cameras.
        /// </param>
        private void LogCamerasAlreadyAdded(IEnumerable<StoredCamera> cameras)
        {
            var competingCameras = cameras.Where(
                newCamera =>
                this.cameraListSetting.Value.List.Any(
                    existingCamera =>
                    existingCamera.SerialNumber == newCamera.SerialNumber
                    && existingCamera.VideoSourceIndex == newCamera.VideoSourceIndex));

            foreach (var competingCamera in competingCameras)
            {
                // Logged at info level, since skipping a duplicate is expected behaviour rather
                // than an error.
                Log.Info("Trying to add same camera with. Serial: {0}, Index: {1}, Id: {2}", competingCamera.SerialNumber, competingCamera.VideoSourceIndex, competingCamera.Id);
            }
        }

        #endregion
    }
}
