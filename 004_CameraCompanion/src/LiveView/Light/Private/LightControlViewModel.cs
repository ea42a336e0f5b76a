/*
 * Backs a menu item that toggles a camera's light. UpdateCameraAsync stores the new camera, then
 * asks the light service whether the camera has a light and the door station service whether it is
 * a door station. The item is shown only when there is a light and the camera is not a door
 * station, and the current light state is then read. ToggleLedLampCommand calls TurnLightOffAsync
 * or TurnLightOnAsync depending on IsLightOn.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.DoorStation;
using Common.Settings;
using JetBrains.Annotations;

namespace CameraCompanion.LiveView.Light.Private
{
    internal class LightControlViewModel : ViewModelBase, ILightControlViewModel
    {
        [NotNull]
        private readonly ILightControlService lightControlService;
        [NotNull]
        private readonly IDoorStationService doorStationService;
        /// <summary>
        /// lightLevelSetting.Value is read once in the constructor, and every TurnLightOnAsync call
        /// from this instance uses this copy.
        /// </summary>
        private readonly int lightLevel;
        [CanBeNull]
        private Camera camera;
        private bool hasLight;

        public LightControlViewModel(
            [NotNull] ILightControlService lightControlService,
            [NotNull] ILightLevelSetting lightLevelSetting,
            [NotNull] IDoorStationService doorStationService)
        {
            this.lightControlService = lightControlService;
            this.doorStationService = doorStationService;
            lightLevel = lightLevelSetting.Value;
            ToggleLedLampCommand = new RelayCommandAsync(ToggleLedLampAsync);
        }

        [NotNull]
        public Visibility LedLampMenuItemVisibility
        {
            get
            {
                // Collapsed when there is no camera. hasLight is not reset when the camera
                // changes, so the previous camera's value stays until the new checks finish, or
                // stays for good if they throw.
                if (camera != null && hasLight)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public bool IsLightOn
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        [NotNull]
        public RelayCommandAsync ToggleLedLampCommand { get; }

        public async Task UpdateCameraAsync([CanBeNull] Camera updatedCamera)
        {
            camera = updatedCamera;

            try
            {
                // Snapshot of the field, because each await below lets another UpdateCameraAsync
                // call replace the camera.
                Camera localCamera = camera;
                if (localCamera == null)
                { return; }

                bool localHasLight = await lightControlService.GetLightExistsAsync(localCamera) &&
                           !(await doorStationService.IsDoorStationAsync(updatedCamera.Device));
                // A newer call replaced the camera while the checks ran, so this result is dropped
                // and the light of the previous camera is not shown.
                if (!ReferenceEquals(camera, localCamera))
                { return; }

                hasLight = localHasLight;
                // Raised for all properties, because LedLampMenuItemVisibility is computed and has
                // no setter to raise its own change.
                NotifyAllPropertiesChanged();
                if (hasLight)
                {
                    bool isLightOn = await lightControlService.IsLightOnAsync(localCamera, System.Threading.CancellationToken.None);
                    if (ReferenceEquals(camera, localCamera))
                    {
                        IsLightOn = isLightOn;
                    }
                }
            }
            catch (VapixException vapixException)
            {
                Log.Info("Unable to get whether light exists: {0}", vapixException.GetType());
            } 
            catch (Cameras.CameraRemovedException)
            {
                Log.Info("Camera {0} removed", camera);
            }
        }

        private async Task ToggleLedLampAsync()
        {
            Log.Info("ControlEvent - Toggle Led Lamp");
            Camera localCamera = camera;
            if (localCamera == null)
            { return; }

            try
            {
                if (IsLightOn)
                {
                    await lightControlService.TurnLightOffAsync(localCamera, System.Threading.CancellationToken.None);
                }
                else
                {
                    await lightControlService.TurnLightOnAsync(localCamera, lightLevel, System.Threading.CancellationToken.None);
                }

                // The state is flipped locally, not read back from the camera. On a VapixException
                // it is left as it was.
                IsLightOn = !IsLightOn;
                Log.Info("Light has been set to {0}", IsLightOn);
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Unable to toggle light: {0}", vapixException);
            }
        }
    }
}
