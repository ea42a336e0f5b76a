using System.Collections.Generic;
using System.Linq;
using Axis.Core.Logging;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    /// <summary>
    /// The page keeps its collection between visits: Refresh drops the camera items that the site
    /// has taken in since, and DisplayCamerasWithSerialNumber names devices whose cameras are
    /// offered again although the site holds them.
    /// </summary>
    internal partial class AddCameraCollection
    {
        private readonly HashSet<string> displayedSerialNumbers = new HashSet<string>();

        public void Refresh()
        {
            foreach (var cameraItem in this.GetCameraItems().Where(this.DoesSiteContainCamera).ToList())
            {
                Log.Info("Removing camera item already on the site: {0}", cameraItem.SerialNumber);
                this.Remove(cameraItem);
            }

            if (!this.IsMaximumCameraCountReached())
            {
                this.AllowSelectingMoreCameras();
            }
        }

        public void DisplayCamerasWithSerialNumber(IEnumerable<string> serialNumbers)
        {
            this.displayedSerialNumbers.Clear();
            this.displayedSerialNumbers.UnionWith(serialNumbers ?? Enumerable.Empty<string>());
        }
    }
}
