/*
 * Drives the preset list for a camera with mechanical pan-tilt-zoom. UpdatePtzCapabilities reads
 * cached parameters, and when the camera supports PTZ it asks the PTZ service for preset names,
 * which then fill Presets on the UI thread. Each async step checks that the reply still belongs to
 * currentCamera, so late replies for an earlier camera are dropped. Choosing a preset through the
 * command, a preset item or SelectedPreset calls GotoPreset. GotoPreset acts only once a
 * successful preset-name load has set ptzDevice.
 */
using Axis.Core;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.LiveView.MechanicalPtz.Private
{
	internal class PtzPresetsControlViewModel : ViewModelBase, IPtzPresetsControlViewModel, IPtzPresetsMenuItemViewModel
	{
		private readonly IPtzService ptzService;
		private readonly IDeviceParametersCache parametersCache;
		private readonly IDispatcherService dispatcher;

		private PtzDevice ptzDevice;
		private Camera currentCamera;

		public PtzPresetsControlViewModel(IDeviceParametersCache parametersCache, IPtzService ptzService, IDispatcherService dispatcher)
		{
			this.parametersCache = parametersCache;
			this.ptzService = ptzService;
			this.dispatcher = dispatcher;

			Presets = new ObservableCollection<PtzPresetViewModel>();
			// The command parameter is expected to be a preset name; anything else becomes null,
			// and GotoPreset ignores it.
			SelectPresetCommand = new RelayCommand(preset => GotoPreset(preset as string));
		}

		public ICommand SelectPresetCommand { get; }

		public Visibility PresetListVisibility => Presets.Any() ? Visibility.Visible : Visibility.Collapsed;

		public bool HasPtzSupport
		{
			get => Get<bool>();
			private set => Set(value);
		}

		public ObservableCollection<PtzPresetViewModel> Presets { get; }

		IEnumerable<PtzPresetViewModel> IPtzPresetsMenuItemViewModel.Presets => Presets;

		public PtzPresetViewModel SelectedPreset
		{
			get => Get<PtzPresetViewModel>();
            set
            {
                Set(value);
                // Setting null, as done after a move or a reload, only clears the selection and
                // does not move the camera.
                if (value != null)
                {
                    GotoPreset(value.PresetName);
                }
            }
        }

        public void UpdatePtzCapabilities(Camera camera)
        {
            if (camera == null)
            {
                return;
            }

            currentCamera = camera;

			// Vapix failures and camera removal are only logged, and HasPtzSupport and Presets
			// keep their previous values.
			parametersCache.GetParametersAsync(camera.Id)
				.Then(result => HandleParametersResponse(result, camera))
				.Catch().Exception<VapixException>(e => Log.Warn("Failed to get parameters for camera {0}, Error: {1}", camera.Name, e))
				.Catch().Exception<CameraRemovedException>(_ => Log.Info($"Camera removed {camera}"))
				.FailOnFaulted();
		}

		public override void OnLoaded()
        {
            base.OnLoaded();
            // Clearing ptzDevice blocks preset moves until the reload for currentCamera completes;
            // a null currentCamera makes the reload do nothing.
            ptzDevice = null;
            UpdatePtzCapabilities(currentCamera);
        }

		private void HandleParametersResponse(CachedParameters cachedParameters, Camera camera)
		{
			// This is a reference comparison: a reply for any camera other than the latest one
			// passed in is discarded.
			if (camera != currentCamera)
			{
				return;
			}
			HasPtzSupport = cachedParameters.HasPtzSupport;
			if (!HasPtzSupport)
			{
				// Presets is bound to the view, so it is changed on the UI thread; the empty list
				// then collapses PresetListVisibility.
				dispatcher.DispatchOnUIThread(() =>
				{
				  Presets.Clear();
				  NotifyAllPropertiesChanged();
				});
				return;
			}
			var device = new PtzDevice(camera.Id, camera.SerialNumber, camera.Credentials, camera.VideoSourceIndex);
			ptzService.GetPresetNamesAsync(device)
				.Then(result => SetPresetNames(result, device))
				.Catch().Exception<VapixException>(e => Log.Warn("Could not get preset names for camera {0}. Error: {1}", currentCamera.Id, e))
				.FailOnFaulted();
		}

		private void SetPresetNames(IEnumerable<string> result, PtzDevice device)
		{
			if (device.Id != currentCamera.Id)
			{
				return; // The camera has changed, discard response
			}
			// ptzDevice is set only here, together with the list, so a move targets the device
			// whose presets are on screen.
			dispatcher.DispatchOnUIThread(() =>
			{
				ptzDevice = device;
				Presets.Clear();
				foreach (var preset in result)
				{
					Presets.Add(new PtzPresetViewModel(preset, GotoPreset));
				}
				// Resetting the selection leaves no preset highlighted; because the value is null,
				// no move is triggered.
				SelectedPreset = null;
				NotifyAllPropertiesChanged();
			});
		}
		
		private void GotoPreset(string preset)
		{
			// Blank names and a missing ptzDevice are ignored silently.
			if (string.IsNullOrWhiteSpace(preset) || ptzDevice == null)
			{
				return;
			}

			// Once the call completes, the selection is cleared, so the same preset can be picked
			// again.
			ptzService.GotoPresetAsync(ptzDevice, preset)
					  .Catch().Exception<VapixException>(e => Log.Warn("Could not go to preset for camera {0}. Result: {1}", currentCamera.Id, e))
					  .Then(() => SelectedPreset = null)
					  .FailOnFaulted();
		}
	}
}
