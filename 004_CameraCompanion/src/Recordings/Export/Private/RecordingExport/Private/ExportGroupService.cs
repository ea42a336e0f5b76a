/*
 * Splits a set of cameras into export groups by the storage selected for each camera. GroupAsync
 * first looks up every camera's storage and pairs the two in CameraStorage, then builds the
 * groups. Cameras whose storage is a StreamStorage are grouped by that storage's NvrSerial, and
 * every other camera forms a group of its own. All stream groups come before the single-camera
 * groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using Common.Extensions;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal class ExportGroupService : IExportGroupService
    {
        #region Fields
        private readonly ISelectedStorageService selectedStorageService;
        #endregion

        #region Constructors

        public ExportGroupService(ISelectedStorageService selectedStorageService)
        {
            this.selectedStorageService = selectedStorageService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: A and B stored on NVR X, C on NVR Y and D elsewhere give [A, B], [C], [D]; an
        /// empty input gives no groups.
        /// </summary>
        public async Task<IEnumerable<IReadOnlyList<Camera>>> GroupAsync(IEnumerable<Camera> cameras)
        {
            IEnumerable<CameraStorage> cameraStorages = await GetCameraStoragesAsync(cameras);

            return GroupCamerasForExport(cameraStorages);
        }

        /// <summary>
        /// Both parts read the same materialized list, and the stream part is a lazy iterator, so
        /// enumerating the result again reruns the grouping.
        /// </summary>
        private static IEnumerable<IReadOnlyList<Camera>> GroupCamerasForExport(IEnumerable<CameraStorage> cameraStorages)
        {
            IEnumerable<IReadOnlyList<Camera>> streamGroups = GroupStreamStorages(cameraStorages);
            IEnumerable<IReadOnlyList<Camera>> nonStreamGroups = GroupNonStreamStorages(cameraStorages);

            return streamGroups.Concat(nonStreamGroups);
        }

        /// <summary>
        /// Storages are fetched one camera at a time, each await finishing before the next starts,
        /// and the list keeps input order, which sets the order of groups and of the cameras inside
        /// them.
        /// </summary>
        private async Task<IEnumerable<CameraStorage>> GetCameraStoragesAsync(IEnumerable<Camera> cameras)
        {
            var cameraStorages = new List<CameraStorage>(cameras.Count());
            foreach (var camera in cameras)
            {
                cameraStorages.Add(new CameraStorage(camera, await selectedStorageService.GetSelectedStorageAsync(camera.Id)));
            }

            return cameraStorages;
        }

        /// <summary>
        /// GroupBy keeps the order in which each NvrSerial first appears, and keeps input order
        /// within each group.
        /// </summary>
        private static IEnumerable<IReadOnlyList<Camera>> GroupStreamStorages(IEnumerable<CameraStorage> cameraStorages)
        {
            var grouping = cameraStorages
                .Where(cameraStorage => cameraStorage.Storage is StreamStorage)
                .GroupBy(cameraStorage => ((StreamStorage)cameraStorage.Storage).NvrSerial);

            foreach (var group in grouping)
            {
                yield return group.Select(cameraStorage => cameraStorage.Camera).ToReadOnlyList();
            }
        }

        /// <summary>
        /// Any storage that is not a StreamStorage, including null, makes the camera a group of
        /// one.
        /// </summary>
        private static IEnumerable<IReadOnlyList<Camera>> GroupNonStreamStorages(IEnumerable<CameraStorage> cameraStorages)
        {
            return cameraStorages
                .Where(cameraStorage => !(cameraStorage.Storage is StreamStorage))
                .Select(cameraStorage => new List<Camera> { cameraStorage.Camera });
        }
        #endregion

        #region Classes

        private class CameraStorage
        {
            #region Constructors

            public CameraStorage(Camera camera, IStorage storage)
            {
                Camera = camera;
                Storage = storage;
            }

            #endregion

            #region Properties

            public Camera Camera { get; }

            public IStorage Storage { get; }

            #endregion
        }

        #endregion
    }
}
