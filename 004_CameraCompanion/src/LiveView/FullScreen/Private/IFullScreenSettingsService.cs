using System.Collections.Generic;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal interface IFullScreenSettingsService
    {
        uint DefaultSplitRows { get; }

        uint DefaultSplitColumns { get; }

        IEnumerable<Cameras.Camera> GetCameras(uint rows, uint columns);

        void SaveSplitConfiguration(IEnumerable<Cameras.Camera> cameras, uint rows, uint columns);
    }
}
