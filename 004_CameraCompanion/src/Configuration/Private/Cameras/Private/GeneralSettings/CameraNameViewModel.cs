using System;
using System.Reactive.Linq;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;

namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings
{
    /// <summary>
    /// The editable name of one camera: a new, non-empty name is passed to the camera renamer, and
    /// the shown name follows the renames of this camera.
    /// </summary>
    internal class CameraNameViewModel : ViewModelBase, ICameraNameViewModel, IDisposable
    {
        private readonly CameraId cameraId;
        private readonly ICameraRenamer cameraRenamer;
        private readonly ICameraService cameraService;
        private readonly IDisposable renamedSubscription;

        public CameraNameViewModel(Camera camera, ICameraRenamer cameraRenamer, ICameraService cameraService, IDisposer disposer)
        {
            cameraId = camera.Id;
            this.cameraRenamer = cameraRenamer;
            this.cameraService = cameraService;
            Set(camera.Name, nameof(Name));

            renamedSubscription = cameraRenamer.CameraRenamed
                .Where(id => id == cameraId)
                .Subscribe(_ => Set(cameraService.TryGetCamera(cameraId)?.Name ?? Name, nameof(Name)));
            disposer.DisposeWhenCameraIsRemoved(this, cameraId);
        }

        public string Name
        {
            get => Get<string>();
            set
            {
                var newName = value?.Trim();
                if (string.IsNullOrEmpty(newName) || newName == Name)
                {
                    // An empty name is not taken; the view shows the current name again.
                    OnPropertyChanged();
                    return;
                }

                Log.Info("ControlEvent - Rename camera {0}", cameraId);
                Set(newName);
                cameraRenamer.RenameCamera(cameraId, newName);
            }
        }

        public void Dispose()
        {
            renamedSubscription.Dispose();
        }
    }
}
