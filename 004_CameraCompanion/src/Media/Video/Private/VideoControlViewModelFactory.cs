/*
 * Creates video control view models through an injected provide delegate that turns
 * VideoControlViewModelParameters into a StandardVideoControlViewModel. The parameters overload
 * passes its input straight through. The CameraId overloads build the parameters themselves: they
 * look up the camera, falling back to EmptyCamera, derive a global view-mode identifier from the
 * camera's Id, link view modes and disable PTZ. The two CameraId overloads differ only in stream
 * quality.
 */
namespace CameraCompanion.Media.Video.Private
{
	using System;

	using CameraCompanion.LiveView.FullScreen.Private;
	using CameraCompanion.Media.ViewModes;

	using CameraCompanion.Media.StreamingSessions;
	using CameraCompanion.Devices.Ptz;
	using CameraCompanion.Cameras;
	using CameraCompanion.Devices.Cache;
	using CameraCompanion.Devices.TiltOrientations;
	using CameraCompanion.Media.StreamProfiles;
	using CameraCompanion.Devices.DeviceConnection;
	using CameraCompanion.Devices.LensParam;
	using CameraCompanion.Media.Status;

	/// <summary>
	/// Factory class creating the view models to be used by the video control.
	/// </summary>
	internal class VideoControlViewModelFactory : IVideoControlViewModelFactory
	{
		/// <summary>
		/// Passed as isViewModesLinked by both CameraId overloads, so every control they create has
		/// linked view modes.
		/// </summary>
		private const bool LinkedViewMode = true;

		/// <summary>
		/// Whatever this delegate returns is returned directly to callers; the factory adds no
		/// state or caching of its own.
		/// </summary>
		private readonly Func<VideoControlViewModelParameters, StandardVideoControlViewModel> provide;
		private readonly ICameraService cameraService;
		private readonly IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder;

		public VideoControlViewModelFactory(
			Func<VideoControlViewModelParameters, StandardVideoControlViewModel> provide,
			ICameraService cameraService,
			IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder)
		{
			this.provide = provide;
			this.cameraService = cameraService;
			this.viewModeAreaIdentityBuilder = viewModeAreaIdentityBuilder;
		}

		/// <inheritdoc />
		public IVideoControlViewModel Create(VideoControlViewModelParameters parameters)
		{
			// The caller decides every setting here, including quality, linking and PTZ support.
			return this.provide(parameters);
		}

		/// <summary>
		/// Builds a display-only control: high quality, linked view modes, and PTZ disabled.
		/// </summary>
		public IVideoControlViewModel Create(CameraId cameraId)
		{
			// TryGetCamera yields null for an unknown id. The EmptyCamera fallback means creation
			// never fails, but the view-mode identifier is then built from EmptyCamera's Id rather
			// than from cameraId.
			var camera = this.cameraService.TryGetCamera(cameraId) ?? new EmptyCamera();
			// The identifier comes from camera.Id, not the cameraId argument, so it matches the
			// requested id only when the lookup succeeds.
			var identifier = this.viewModeAreaIdentityBuilder.ToGlobalIdentifier(camera.Id);
			var toCreate = new VideoControlViewModelParameters(
				camera: camera,
				quality: StreamProfileQuality.High,
				viewModeIdentifier: identifier,
				isViewModesLinked: LinkedViewMode,
				hasPtzSupport: false);

			return this.provide(toCreate);
		}

		/// <summary>
		/// Same as Create(CameraId) except for the low-quality stream profile; keep the two in step
		/// when changing the flags.
		/// </summary>
		public IVideoControlViewModel CreateWithLowQuality(CameraId cameraId)
		{
			// The same lookup and EmptyCamera fallback as Create(CameraId) apply here.
			var camera = this.cameraService.TryGetCamera(cameraId) ?? new EmptyCamera();
			var identifier = this.viewModeAreaIdentityBuilder.ToGlobalIdentifier(camera.Id);
			var toCreate = new VideoControlViewModelParameters(
				camera: camera,
				quality: StreamProfileQuality.Low,
				viewModeIdentifier: identifier,
				isViewModesLinked: LinkedViewMode,
				hasPtzSupport: false);

			return this.provide(toCreate);
		}

		/// <summary>
		/// A standard video control view model.
		/// </summary>
		internal class StandardVideoControlViewModel : VideoControlViewModelBase
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="StandardVideoControlViewModel" /> class.
			/// </summary>
			public StandardVideoControlViewModel(
				VideoControlViewModelParameters parameters,
				IStreamingSessionService streamingSessionService,
				IPtzCapabilitiesCache ptzCapabilitiesCache,
				IDeviceInfoCache deviceInfoCache,
				ITiltOrientationCache tiltOrientationCache,
				ICameraStatusControlViewModel cameraStatusControlViewModel,
				IUrlBuilder urlBuilder,
				IDefaultStreamProfileService defaultStreamProfileService,
				IReconnectionTimer reconnectionTimer,
				IConnectionStatusService connectionStatusService,
				INativeImageHeightCache nativeImageHeightCache,
				ILensProfileCache lensProfileCache,
				IStreamProfilesCache streamProfilesCache,
				IToVapixDeviceConverter toVapixDeviceConverter)
				: base(
					parameters,
					streamingSessionService,
					ptzCapabilitiesCache,
					deviceInfoCache,
					tiltOrientationCache,
					cameraStatusControlViewModel,
					urlBuilder,
					defaultStreamProfileService,
					reconnectionTimer,
					connectionStatusService,
					nativeImageHeightCache,
					lensProfileCache,
					streamProfilesCache,
					toVapixDeviceConverter)
			{
			}

			/// <summary>
			/// Returns true unconditionally, so this subclass adds no condition of its own before
			/// starting.
			/// </summary>
			protected override bool IsAllowedToStart => true;
		}
	}
}
