/*
 * Works out how many rows and columns the full-screen split view opens with and which cameras fill
 * its cells, and stores the user's choice. The default size comes from the saved split size. If
 * that value is zero, or larger than the camera count needs, a square grid sized to the cameras is
 * used instead. GetCameras prefers a saved camera list for the exact grid and otherwise takes
 * cameras in the service's order. Saving writes both that list and the grid size, so the next
 * defaults follow the last saved split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.LiveView.FullScreen.Split;
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class FullScreenSettingsService : IFullScreenSettingsService
    {
        /// <summary>
        /// This cap applies only to the computed grid, so DynamicSize never exceeds 5x5 (25 cells).
        /// </summary>
        private const int MaxSplitSize = 5;
        private readonly Cameras.ICameraService cameraService;
        private readonly IFullScreenSplitSetting fullScreenSplitSetting;
        private readonly IDefaultFullScreenSplitSizeSetting splitSizeSetting;

        public FullScreenSettingsService(Cameras.ICameraService cameraService, IFullScreenSplitSetting fullScreenSplitSetting, IDefaultFullScreenSplitSizeSetting splitSizeSetting)
        {
            Parameter.RequiresNotNull(cameraService, "cameraService");
            Parameter.RequiresNotNull(fullScreenSplitSetting, "fullScreenSplitSetting");
            Parameter.RequiresNotNull(splitSizeSetting, "splitSizeSetting");
            this.cameraService = cameraService;
            this.fullScreenSplitSetting = fullScreenSplitSetting;
            this.splitSizeSetting = splitSizeSetting;
        }

        public uint DefaultSplitRows
        {
            // Index 0 of the saved size holds rows and index 1 holds columns, matching the array
            // saved below. With 4 cameras, a saved 3 is too big because 4 <= (3-1)^2 = 4, so
            // DynamicSize gives 2. The zero test comes first, so IsTooBig never sees 0.
            get { return splitSizeSetting.Value[0] == 0 || IsTooBig(splitSizeSetting.Value[0]) ? DynamicSize : splitSizeSetting.Value[0]; }
        }

        public uint DefaultSplitColumns
        {
            get { return splitSizeSetting.Value[1] == 0 || IsTooBig(splitSizeSetting.Value[1]) ? DynamicSize : splitSizeSetting.Value[1]; }
        }

        private uint DynamicSize
        {
            get
            {
                // This is the smallest square that fits every camera. For example, 7 cameras give
                // ceil(2.65) = 3, and 30 give 6, which is cut to 5. No cameras give 1.
                int numberOfCameras = cameraService.Cameras.Count;
                if (numberOfCameras == 0)
                    return 1;
                return Math.Min((uint) Math.Ceiling(Math.Sqrt(numberOfCameras)), MaxSplitSize);
            }
        }

        /// <summary>
        /// A non-empty saved list for this exact grid wins even if its length differs from
        /// rows*columns. Otherwise a 2x3 grid with 10 cameras takes the first 6, and with 4 cameras
        /// it returns the service's collection itself.
        /// </summary>
        public IEnumerable<Cameras.Camera> GetCameras(uint rows, uint columns)
        {
            var cameraList = GetStoredCameras(rows, columns);
            if (cameraList.Any())
            {
                return cameraList;
            }

            var allCameras = (int) (rows*columns);
            if (cameraService.Cameras.Count >= allCameras)
            {
                return cameraService.Cameras.Take(allCameras).ToList();
            }
            return cameraService.Cameras;
        }

        public void SaveSplitConfiguration(IEnumerable<Cameras.Camera> cameras, uint rows, uint columns)
        {
            Parameter.RequiresNotNull(cameras, "cameras");
            Parameter.Requires(cameras.Any(), "cameras");
            // Changes go to a copy that holds the same SplitConfiguration objects. The setting
            // sees them only when the copy is assigned back.
            var currentSplitConfigurations = GetSplitConfigurationForSafeModify();

            var existingConfigIndex = currentSplitConfigurations.List.IndexOf(config => config.Rows == rows && config.Columns == columns);
            if (existingConfigIndex >= 0)
            {
                currentSplitConfigurations.List.RemoveAt(existingConfigIndex);
            }

            currentSplitConfigurations.List.Add(new SplitConfiguration(cameras.Select(camera => camera.Id), rows, columns));
            fullScreenSplitSetting.Value = currentSplitConfigurations;

            // The saved grid becomes the size that DefaultSplitRows and DefaultSplitColumns read
            // next.
            splitSizeSetting.Value = new[] {rows, columns};
        }

        private bool IsTooBig(uint size)
        {
            // A size is too big when one fewer on both sides would still fit every camera. With 5
            // cameras, 3 is kept (5 <= 4 is false) and 4 is rejected (5 <= 9).
            return cameraService.Cameras.Count <= Math.Pow(size - 1, 2);
        }

        private IEnumerable<Cameras.Camera> GetStoredCameras(uint rows, uint columns)
        {
            var storedSplitConfiguration =
                fullScreenSplitSetting.Value.List.FirstOrDefault(config => config.Rows == rows && config.Columns == columns);

            if (storedSplitConfiguration != null)
            {
                IList<Cameras.Camera> cameraList = new List<Cameras.Camera>();

                foreach (var id in storedSplitConfiguration.CameraIds.List)
                {
                    // An id with no matching camera becomes an EmptyCamera, so each stored slot
                    // keeps its grid position.
                    var existingCamera =
                        cameraService.Cameras.FirstOrDefault(cam => cam.Id == new Cameras.CameraId(id)) ??
                        new EmptyCamera();

                    cameraList.Add(existingCamera);
                }

                return cameraList;
            }

            return new List<Cameras.Camera>();
        }

        private SerializableList<SplitConfiguration> GetSplitConfigurationForSafeModify()
        {
            var copy = new SerializableList<SplitConfiguration> {List = new List<SplitConfiguration>()};
            foreach (var splitConfiguration in fullScreenSplitSetting.Value.List)
            {
                copy.List.Add(splitConfiguration);
            }
            return copy;
        }
    }
}
