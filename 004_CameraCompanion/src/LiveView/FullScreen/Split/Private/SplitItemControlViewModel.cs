/*
 * Drives one cell of the full-screen split view: it lists every camera known to the camera service
 * plus one empty placeholder, expects exactly one of them to be selected, and rebuilds the video,
 * open-door and custom-action view models whenever the selection changes. The constructor builds
 * the selectable list from the cell's initial camera and wires the selection handler, but the
 * video view model is only created once the view loads. Audio and joystick control go to the cell
 * only when the split has a single row. Door station call events, subscribed on load and removed
 * on unload, mute the cell while a call is active.
 */
namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Audio;
    using Axis.Core.Contracts;
    using Axis.UI.Mvvm;
    using Cameras;
    using DoorStation;
    using CustomActions;
    using FullScreen.Private;
    using Joystick;
    using Light;
    using LiveView.Private;
    using Media.Video;
    using MechanicalPtz;
    using Properties;
    using global::Common.Settings;
    using Media.ViewModes;

    internal class SplitItemControlViewModel : ViewModelBase, ISplitItemControlViewModel
    {
        /// <summary>
        /// Highest ActualRows value at which the high-quality option is shown; with 3 rows
        /// HighQualityOptionVisibility returns Hidden.
        /// </summary>
        private const int MaximumRowsAtHighQuality = 2;
        private readonly SplitItemParameters parameters;
        private readonly ICameraService cameraService;
        private readonly IMouseCursorHandler mouseCursorHandler;
        /// <summary>
        /// Read from the parameters once and passed to every video view model this cell creates.
        /// </summary>
        private readonly CameraCompanion.Media.StreamProfiles.StreamProfileQuality quality;
        /// <summary>
        /// Holds every camera known at construction plus one trailing EmptyCamera entry;
        /// SelectedCamera looks up the single item flagged IsSelected.
        /// </summary>
        private readonly SelectableCollection<ISelectableCameraViewModel> selectableCameras;
        private readonly Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider;
        private readonly Func<Camera, ICustomActionMenuItemViewModel> customActionMenuItemViewModelProvider;
        private readonly ICameraJoystickService cameraJoystickService;
        private readonly ILiveViewVolumeSetting liveViewVolumeSetting;
        private readonly ILiveViewMuteSetting liveViewMuteSetting;
        private readonly IDoorStationCallNotifier doorStationCallNotifier;
        private readonly IVideoStretchSetting videoStretchSetting;
        private readonly IResolutionFormatLookup resolutionFormat;
        private readonly Func<CameraId, IOpenDoorButtonViewModel> openDoorButtonViewModelProvider;
        private readonly IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder;
        /// <summary>
        /// Last pointer position relative to the view, used to ignore mouse-move events in which
        /// the pointer does not actually move.
        /// </summary>
        private Point lastMousePosition;
        /// <summary>
        /// Set by the door station call events; while it is true, UpdateVolume forces the volume to
        /// 0.
        /// </summary>
        private bool isDoorStationCallActive;

        public SplitItemControlViewModel(
            SplitItemParameters parameters,
            ICameraService cameraService,
            IMouseCursorHandler mouseCursorHandler,
            Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider,
            Func<Camera, ISelectableCameraViewModel> selectableCameraProvider,
            IPtzPresetsMenuItemViewModel ptzPresetsMenuItemViewModel,
            Func<Camera, ICustomActionMenuItemViewModel> customActionMenuItemViewModelProvider,
            ILightControlViewModel lightControlViewModel,
            ICameraJoystickService cameraJoystickService,
            ILiveViewVolumeSetting liveViewVolumeSetting,
            IVideoStretchSetting videoStretchSetting,
            IResolutionFormatLookup resolutionFormat,
            IOverlayViewModel overlayViewModel,
            Func<CameraId, IOpenDoorButtonViewModel> openDoorButtonViewModelProvider,
            IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder,
            ILiveViewMuteSetting liveViewMuteSetting,
            IDoorStationCallNotifier doorStationCallNotifier,
            ToggleOverlayCommand toggleOverlayCommand)
        {
            // Checked first because the constructor reads Quality, Commands and InitialCamera from
            // it below.
            Parameter.RequiresNotNull(parameters);

            this.parameters = parameters;
            this.cameraService = cameraService;
            this.mouseCursorHandler = mouseCursorHandler;
            this.videoControlProvider = videoControlProvider;
            this.customActionMenuItemViewModelProvider = customActionMenuItemViewModelProvider;
            this.PtzPresetsMenuItemViewModel = ptzPresetsMenuItemViewModel;
            this.OverlayViewModel = overlayViewModel;
            this.LightControlViewModel = lightControlViewModel;
            this.cameraJoystickService = cameraJoystickService;
            this.liveViewVolumeSetting = liveViewVolumeSetting;
            this.liveViewMuteSetting = liveViewMuteSetting;
            this.doorStationCallNotifier = doorStationCallNotifier;
            this.ToggleOverlayCommand = toggleOverlayCommand;
            this.videoStretchSetting = videoStretchSetting;
            this.resolutionFormat = resolutionFormat;
            this.openDoorButtonViewModelProvider = openDoorButtonViewModelProvider;
            this.viewModeAreaIdentityBuilder = viewModeAreaIdentityBuilder;

            this.quality = parameters.Quality;
            this.FullScreenWindowCommands = parameters.Commands;
            // Arguments that are not MouseEventArgs become null, and ShowMouseCursor ignores them.
            this.MouseMoveCommand = new RelayCommand(p => this.ShowMouseCursor(p as MouseEventArgs));

            var cameraOnInitialization = parameters.InitialCamera;
            // The list must exist before the handler is attached and before SelectedCamera is
            // read, since SelectedCamera calls Single over it.
            this.selectableCameras = this.ComposeSelectableCameras(cameraOnInitialization, selectableCameraProvider);
            this.selectableCameras.SelectionChanged += this.HandleCameraSelected;

            // Only the door and custom-action view models are created here; the video view model
            // waits for OnLoadedAsync.
            this.CreateOpenDoorButtonViewModel(this.SelectedCamera.Camera);
            this.CreateCustomActionViewModel(this.SelectedCamera.Camera);
        }

        public IOverlayViewModel OverlayViewModel
        {
            get { return this.Get<IOverlayViewModel>(); }
            private set { this.Set(value); }
        }

        public Camera Camera => this.SelectedCamera.Camera;

        /// <summary>
        /// The placeholder camera is shown as an empty name rather than by its Name.
        /// </summary>
        public string SelectedCameraName => this.Camera is EmptyCamera ? string.Empty : this.Camera.Name;

        public ICommand MouseMoveCommand { get; }

        /// <summary>
        /// Shows or hides the camera names over the cells (the stored overlay setting).
        /// </summary>
        public ICommand ToggleOverlayCommand { get; }

        public IMainVideoControlViewModel VideoControlViewModel
        {
            get { return this.Get<IMainVideoControlViewModel>(); }
            private set { this.Set(value); }
        }

        public IEnumerable<ISelectableCameraViewModel> SelectableCameras => this.selectableCameras;

        public bool IsFullScreenContextMenuOpen
        {
            get { return this.Get<bool>(); }
            set
            {
                // An open menu keeps the cursor shown; closing it starts the hide countdown again.
                this.UpdateMouseCursorState(value);
                // Only opening the menu, not closing it, refreshes the light control for the
                // current camera.
                if (value)
                {
                    this.LightControlViewModel.UpdateCameraAsync(this.Camera).FailOnFaulted();
                }
            }
        }

        /// <summary>
        /// Enumerable.Single throws if no item or more than one item is selected, so every
        /// selection change must leave exactly one item flagged.
        /// </summary>
        public ISelectableCameraViewModel SelectedCamera
            => this.selectableCameras.Single(camera => camera.IsSelected);

        public FullScreenWindowCommands FullScreenWindowCommands { get; }

        public bool IsStretchingVideo
        {
            get { return this.Get<bool>(); }
            set
            {
                // Before OnLoadedAsync there is no video view model, so only the stored value is
                // set; OnLoadedAsync applies the setting again later.
                if (this.VideoControlViewModel != null)
                {
                    // Corridor or panorama resolutions are never stretched, whatever the requested
                    // value; other resolutions follow the value.
                    this.VideoControlViewModel.IsStretchingVideo =
                        !this.resolutionFormat.IsCorridorOrPanorama(this.VideoControlViewModel.Resolution) && value;
                }

                this.Set(value);
            }
        }

        /// <summary>
        /// With ActualRows of 1 or 2 the option is Visible; from 3 rows it is Hidden, which still
        /// keeps its layout space.
        /// </summary>
        public Visibility HighQualityOptionVisibility =>
            this.parameters.ActualRows <= MaximumRowsAtHighQuality
                    ? Visibility.Visible
                    : Visibility.Hidden;

        public IPtzPresetsMenuItemViewModel PtzPresetsMenuItemViewModel { get; }

        public ICustomActionMenuItemViewModel CustomActionMenuItemViewModel
        {
            get { return this.Get<ICustomActionMenuItemViewModel>(); }
            private set { this.Set(value); }
        }

        public ILightControlViewModel LightControlViewModel { get; }

        public IOpenDoorButtonViewModel OpenDoorButtonViewModel
        {
            get { return this.Get<IOpenDoorButtonViewModel>(); }
            private set { this.Set(value); }
        }

        /// <summary>
        /// Read from the camera service on each access, not from SelectableCameras, which also
        /// holds the placeholder.
        /// </summary>
        public int CameraCount => this.cameraService.Cameras.Count;

        public string QualityToggleText => Resources.ContextMenu_QualityToggle;

        public override async Task OnLoadedAsync()
        {
            // Subscribed here and removed in OnUnloaded, so call events only change the volume
            // while the view is loaded.
            this.doorStationCallNotifier.FirstCall += this.OnFirstCall;
            this.doorStationCallNotifier.NoMoreCalls += this.OnNoMoreCalls;

            if (this.SelectedCamera != null)
            {
                // Builds the video for the camera selected at construction, which may be the
                // placeholder.
                await this.CreateVideoControlViewModelAsync(this.SelectedCamera.Camera);
            }

            // Applied after the video view model exists, so the setter can pass it on subject to
            // the corridor/panorama check.
            this.IsStretchingVideo = this.videoStretchSetting.Value;
        }

        public override void OnUnloaded()
        {
            // Disposes the custom-action view model currently held; the property keeps referring
            // to the disposed instance.
            this.CustomActionMenuItemViewModel?.Dispose();
            this.doorStationCallNotifier.FirstCall -= this.OnFirstCall;
            this.doorStationCallNotifier.NoMoreCalls -= this.OnNoMoreCalls;
        }

        public void StartStreaming()
        {
            // Does nothing when no video view model exists, for example before loading or while
            // the placeholder is selected.
            if (this.VideoControlViewModel != null)
            {
                this.VideoControlViewModel.IsStreamingEnabled = true;
            }
        }

        private SelectableCollection<ISelectableCameraViewModel> ComposeSelectableCameras(
            Camera initialCamera,
            Func<Camera, ISelectableCameraViewModel> selectableCameraProvider)
        {
            var cameraList = this.cameraService.Cameras
                .Select(camera =>
                {
                    var selectableCamera = selectableCameraProvider(camera);
                    // A camera is flagged only when it equals the initial camera; if none matches,
                    // nothing in this list is selected.
                    selectableCamera.IsSelected = camera.Equals(initialCamera);

                    return selectableCamera;
                })
                .ToList();

            var emptyCamera = selectableCameraProvider(new EmptyCamera());

            // The placeholder is selected only when no real camera matched the initial camera, so
            // at least one entry starts selected.
            emptyCamera.IsSelected = !cameraList.Any(camera => camera.IsSelected);
            // Appended last, so the placeholder follows the real cameras in the list.
            cameraList.Add(emptyCamera);

            return new SelectableCollection<ISelectableCameraViewModel>(cameraList);
        }

        private void ShowMouseCursor(MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs == null)
            {
                return;
            }

            // The position is taken relative to the view element, so View must be set by the time
            // mouse events arrive.
            var mousePosition = mouseEventArgs.GetPosition(this.View.Element);

            // To avoid hiding mouse showing due to "false" mouse movement
            if (this.lastMousePosition != mousePosition)
            {
                this.mouseCursorHandler.ShowMouseCursor();
            }

            // Stored even when unchanged, so the next event is compared against the latest
            // position.
            this.lastMousePosition = mousePosition;
        }

        private void UpdateMouseCursorState(bool contextMenuIsOpen)
        {
            if (contextMenuIsOpen)
            {
                // Stops the hide countdown, so the cursor stays visible while the menu is open.
                this.mouseCursorHandler.StopHideCursorTimer();
            }
            else
            {
                this.mouseCursorHandler.StartHideCursorTimer();
            }
        }

        private void HandleCameraSelected(object sender, SelectionStateChangedEventArgs e)
        {
            // Clears every other item first, so the Single call in SelectedCamera finds exactly
            // one selected entry.
            this.UpdateCameraSelection(e.SelectableItem);

            // A null or unexpected item falls back to a new placeholder, which clears the video,
            // door and custom-action view models.
            var newSelectedCamera = (e.SelectableItem as ISelectableCameraViewModel)?.Camera ?? new EmptyCamera();

            // Not awaited: the video view model is replaced in the background while the door and
            // custom-action models are rebuilt.
            this.CreateVideoControlViewModelAsync(newSelectedCamera).FailOnFaulted();
            this.CreateOpenDoorButtonViewModel(newSelectedCamera);
            this.CreateCustomActionViewModel(newSelectedCamera);

            // Raises change notifications for all properties, so bindings pick up the new camera,
            // name and menus.
            this.NotifyAllPropertiesChanged();
        }

        private void CreateOpenDoorButtonViewModel(Camera camera)
        {
            // The placeholder has no door to open, so the button view model is cleared.
            this.OpenDoorButtonViewModel = camera is EmptyCamera
                ? null
                : this.openDoorButtonViewModelProvider(camera.Id);
        }

        private void CreateCustomActionViewModel(Camera camera)
        {
            // The old instance is disposed before it is replaced, including when switching to the
            // placeholder.
            this.CustomActionMenuItemViewModel?.Dispose();
            this.CustomActionMenuItemViewModel = camera is EmptyCamera
                ? null
                : this.customActionMenuItemViewModelProvider(camera);
        }

        private async Task CreateVideoControlViewModelAsync(Camera camera)
        {
            // Cleared first, so the view drops the old video even when the new camera is the
            // placeholder.
            this.VideoControlViewModel = null;

            if (camera is EmptyCamera)
            {
                // Passing null clears the PTZ capabilities while the placeholder is selected.
                this.PtzPresetsMenuItemViewModel.UpdatePtzCapabilities(camera: null);
                return;
            }

            this.PtzPresetsMenuItemViewModel.UpdatePtzCapabilities(camera);

            // Only a one-row split plays audio; in a 2x2 split ActualRows is 2, so the video
            // starts muted and the joystick keeps its current camera.
            var audioIsMute = this.parameters.ActualRows != 1;
            if (this.parameters.ActualRows == 1)
            {
                this.cameraJoystickService.SetCamera(camera);
            }

            // Each cell gets an area identity built from the split's rows, its columns and the
            // cell's Index.
            this.VideoControlViewModel = this.videoControlProvider(new VideoControlViewModelParameters(
                camera,
                this.quality,
                this.viewModeAreaIdentityBuilder.ToSplitAndSequenceIdentifier(this.parameters.ActualRows, this.parameters.ActualColumns, this.parameters.Index),
                false,
                this.PtzPresetsMenuItemViewModel.HasPtzSupport,
                audioIsMute,
                true,
                false));

            // Set directly here, bypassing the corridor/panorama check that the IsStretchingVideo
            // setter applies.
            this.VideoControlViewModel.IsStretchingVideo = this.videoStretchSetting.Value;
            // Runs after creation, so a door station call that is already active also mutes the
            // new video.
            this.UpdateVolume();

            // Awaited after the video is in place; HandleCameraSelected does not await this
            // method, so there the light update can finish later.
            await this.LightControlViewModel.UpdateCameraAsync(this.Camera);
        }

        /// <summary>
        /// Only a single cell plays audio, at the live view volume, unless the live view is muted
        /// or a door station call is active.
        /// </summary>
        private void UpdateVolume()
        {
            if (this.VideoControlViewModel != null)
            {
                // With one row, no mute setting and no active call, the live view volume is used;
                // any one of these three conditions gives 0.
                var isMuted = this.parameters.ActualRows != 1 || this.liveViewMuteSetting.Value || this.isDoorStationCallActive;
                this.VideoControlViewModel.Volume = isMuted ? 0 : this.liveViewVolumeSetting.Value;
            }
        }

        private void OnFirstCall(object sender, EventArgs e)
        {
            // Set on the first door station call; the cell stays muted until NoMoreCalls is
            // raised.
            this.isDoorStationCallActive = true;
            this.UpdateVolume();
        }

        private void OnNoMoreCalls(object sender, EventArgs e)
        {
            // Restores the volume from the settings once the notifier reports no further calls.
            this.isDoorStationCallActive = false;
            this.UpdateVolume();
        }

        private void UpdateCameraSelection(ISelectable selectedCamera)
        {
            // Compares by reference against the item that raised the event; that item's own
            // selection state is left unchanged.
            foreach (var camera in this.selectableCameras.Where(camera => camera != selectedCamera))
            {
                camera.IsSelected = false;
            }
        }
    }
}
