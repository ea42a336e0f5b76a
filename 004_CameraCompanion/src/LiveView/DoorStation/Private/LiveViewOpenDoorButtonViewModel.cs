/*
 * Shows or hides an open-door button for the currently selected live camera and supplies the
 * unlock command bound to it. The button is visible only when the camera's cached device info
 * reports a door station product type and its connection status is Ok. Visibility is recomputed on
 * load, when the camera selection changes, and when a connection status notification arrives for
 * the selected camera's serial number. The command is recreated whenever the selection changes.
 * Every recomputation runs inside one async lock, so two checks never overlap.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.LiveView.Thumbnails;

namespace CameraCompanion.LiveView.DoorStation.Private
{
	[SingleInstance]
	internal class LiveViewOpenDoorButtonViewModel : ViewModelBase
	{
		private readonly ISelectedLiveCameraService selectedLiveCameraService;
		private readonly IDeviceInfoCache deviceInfoCache;
		private readonly IOpenDoorCommandFactory openDoorCommandFactory;
		private readonly IConnectionStatusService connectionStatusService;

		public IAsyncCommand UnlockDoorAsyncCommand
		{
			get { return Get<IAsyncCommand>(); }
			private set { Set(value); }
		}

		public Visibility ButtonVisibility
		{
			get { return Get<Visibility>(); }
			private set { Set(value); }
		}

		public LiveViewOpenDoorButtonViewModel(ISelectedLiveCameraService selectedLiveCameraService,
			IDeviceInfoCache deviceInfoCache, IOpenDoorCommandFactory openDoorCommandFactory,
			IConnectionStatusService connectionStatusService)
		{
			this.selectedLiveCameraService = selectedLiveCameraService;
			this.deviceInfoCache = deviceInfoCache;
			this.openDoorCommandFactory = openDoorCommandFactory;
			this.connectionStatusService = connectionStatusService;

			// Starts collapsed and stays that way until the first visibility check finishes.
			ButtonVisibility = Visibility.Collapsed;

			if (selectedLiveCameraService.SelectedCamera != null)
			{
				UnlockDoorAsyncCommand = openDoorCommandFactory.CreateCommand(selectedLiveCameraService.SelectedCamera.SerialNumber);
			}

			selectedLiveCameraService.CameraSelectionChanged += OnSelectedCameraChanged;
			// The filter reads SelectedCamera again for each notification, so it follows later
			// selection changes without resubscribing.
			connectionStatusService.ConnectionStatusChanged
				.Where(status => status.SerialNumber == selectedLiveCameraService.SelectedCamera?.SerialNumber)
				.Subscribe(OnConnectionStatusUpdated);
		}

		public override Task OnLoadedAsync()
		{
			return SetButtonVisibilityAsync();
		}

		private void OnSelectedCameraChanged(object sender, EventArgs e)
		{
			// With no camera selected the command becomes null, and the check that follows
			// collapses the button.
			UnlockDoorAsyncCommand = selectedLiveCameraService.SelectedCamera != null
				? openDoorCommandFactory.CreateCommand(selectedLiveCameraService.SelectedCamera.SerialNumber)
				: null;

			// An event handler cannot await, so the task is started without waiting for it.
			SetButtonVisibilityAsync().FailOnFaulted();
		}

		private void OnConnectionStatusUpdated(ConnectionStatusChangedNotification connectionStatusChangedNotification)
		{
			var selectedCamera = selectedLiveCameraService.SelectedCamera;
			// Uses the status carried by the notification rather than asking the service again.
			SetButtonVisibilityAsync(selectedCamera, connectionStatusChangedNotification.NewStatus).FailOnFaulted();
		}

		private async Task SetButtonVisibilityAsync()
		{
			var selectedCamera = selectedLiveCameraService.SelectedCamera;
			if (selectedCamera == null)
			{
				Log.Info("No camera selected.");
				ButtonVisibility = Visibility.Collapsed;
				return;
			}

			var connectionStatus = connectionStatusService.GetStatus(selectedCamera.SerialNumber);
			await SetButtonVisibilityAsync(selectedCamera, connectionStatus);
		}

		private async Task SetButtonVisibilityAsync(Camera selectedCamera, ConnectionStatus connectionStatus)
		{
			// Holding the lock across the awaited cache lookup stops two checks from interleaving
			// their reads and writes of ButtonVisibility.
			using (await asyncLock.LockAsync(CancellationToken.None))
			{
				var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(selectedCamera.SerialNumber);
				// For example, a door station with status Ok gives Visible, while a door station
				// with any other status, or any other product type, gives Collapsed.
				ButtonVisibility = deviceInfo.ProductType == Devices.ProductInfo.ProductType.DoorStation && connectionStatus == ConnectionStatus.Ok
					? Visibility.Visible
					: Visibility.Collapsed;
			}
		}

		private readonly AsyncLock asyncLock = new AsyncLock();
	}
}
