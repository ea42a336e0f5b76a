/*
 * Declares per-user settings, each a UserSetting subclass whose only member is a constructor that
 * hands its base a starting value. The folder settings start under the user's Personal (Documents)
 * folder. Recordings and snapshots add a folder name from the resources, so the name follows the
 * culture at construction. The window and dialog settings each start from a new
 * WindowPropertiesSerializable. The rest are plain numbers and flags for heights, volume, mute,
 * stretching, thumbnails and video quality.
 */
using System;
using System.IO;
using CameraCompanion.Cameras.ImageSettings.Private;
using CameraCompanion.Common.UI.ConsistentDialogs;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.LiveView;
using CameraCompanion.LiveView.DoorStation.Private;
using CameraCompanion.LiveView.FullScreen;
using CameraCompanion.LiveView.FullScreen.Sequence;
using CameraCompanion.LiveView.FullScreen.Split;
using CameraCompanion.LiveView.Light.Private;
using CameraCompanion.Media.Audio.Transmit;
using CameraCompanion.Media.Snapshot;
using CameraCompanion.Media.ViewModes.Private;
using CameraCompanion.Recordings.Audio.Private;
using CameraCompanion.Recordings.Export;
using CameraCompanion.Recordings.Export.Private;
using CameraCompanion.Recordings.Investigation.Private;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Profiles.Settings;
using Common;
using Common.Localization;
using Common.OS;
using Common.Settings;
using Common.Telemetry;

namespace CameraCompanion.Settings
{
	/// <summary>
	/// The folder name comes from an export view model resource string and is combined with the
	/// Personal folder once, when this setting is constructed.
	/// </summary>
	internal class RecordingsDirectorySetting : UserSetting<string>, IRecordingsDirectorySetting
	{
		public RecordingsDirectorySetting()
			: base(
				Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.Personal), Properties.Resources.ExportViewModel_DefaultExportFolderName))
		{
		}
	}

	/// <summary>
	/// Each window and dialog below has its own class and its own fresh
	/// WindowPropertiesSerializable, so their values are kept apart.
	/// </summary>
	internal class MainWindowProperties : UserSetting<WindowPropertiesSerializable>, ApplicationWindow.Private.IMainWindowPropertiesSetting
	{
		public MainWindowProperties()
			: base(new WindowPropertiesSerializable())
		{
		}
	}

	internal class FrameByFrameDialogSettings : UserSetting<WindowPropertiesSerializable>, IFrameByFrameDialogSettings
	{
		public FrameByFrameDialogSettings()
			: base(new WindowPropertiesSerializable())
		{
		}
	}

	internal class VideoSettingsDialogSettings : UserSetting<WindowPropertiesSerializable>, IVideoSettingsDialogSettings
	{
		public VideoSettingsDialogSettings()
			: base(new WindowPropertiesSerializable())
		{
		}
	}

	internal class ImageSettingsDialogSettings : UserSetting<WindowPropertiesSerializable>, IImageSettingsDialogSettings
	{
		public ImageSettingsDialogSettings()
			: base(new WindowPropertiesSerializable())
		{
		}
	}

	internal class DoorStationWindowLocationSettings : UserSetting<WindowPropertiesSerializable>, IDoorStationWindowLocationSettings
	{
		public DoorStationWindowLocationSettings()
			: base(new WindowPropertiesSerializable())
		{
		}
	}

    /// <summary>
    /// Built the same way as RecordingsDirectorySetting but with the snapshot folder name resource.
    /// </summary>
    internal class SnapshotDirectorySetting : UserSetting<string>, ISnapshotDirectorySetting
	{
		public SnapshotDirectorySetting()
			: base(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Properties.Resources.Snapshot_DefaultFolderName))
		{
		}
	}

	/// <summary>
	/// Uses the Personal folder itself, with no subfolder added.
	/// </summary>
	internal class SystemReportDirectorySetting : UserSetting<string>, ApplicationWindow.Menu.Private.SystemReport.ISystemReportDirectorySetting
	{
		public SystemReportDirectorySetting()
			: base(Environment.GetFolderPath(Environment.SpecialFolder.Personal))
		{
		}
	}
	
	/// <summary>
	/// Live view and recordings keep separate heights, both starting at 150.
	/// </summary>
	internal class CameraSelectionControlHeightLiveView : UserSetting<double>, LiveView.Private.ICameraSelectionControlHeightLiveViewSetting
	{
		public CameraSelectionControlHeightLiveView() : base(150)
		{
		}
	}

	internal class CameraSelectionControlHeightRecordings : UserSetting<double>, Recordings.Thumbnails.ICameraSelectionControlHeightRecordingsSetting
	{
		public CameraSelectionControlHeightRecordings() : base(150)
		{
		}
	}
	
	/// <summary>
	/// Starts true.
	/// </summary>
	internal class VideoStretchSetting : UserSetting<bool>, IVideoStretchSetting
	{
		public VideoStretchSetting() : base(true)
		{
		}
	}

	/// <summary>
	/// Live view, playback and door station each keep their own volume and mute pair, all starting
	/// at 75 and unmuted.
	/// </summary>
	internal class LiveViewVolume : UserSetting<int>, ILiveViewVolumeSetting
	{
		public LiveViewVolume()
			: base(75)
		{
		}
	}

	internal class LiveViewMute : UserSetting<bool>, ILiveViewMuteSetting
	{
		public LiveViewMute()
			: base(false)
		{
		}
	}

	internal class PlaybackVolume : UserSetting<int>, IPlaybackVolumeSetting
	{
		public PlaybackVolume()
			: base(75)
		{
		}
	}
	
	internal class PlaybackMute : UserSetting<bool>, IPlaybackMuteSetting
	{
		public PlaybackMute()
			: base(false)
		{
		}
	}

	internal class DoorStationVolume : UserSetting<int>, IDoorStationVolumeSetting
	{
		public DoorStationVolume()
			: base(75)
		{
		}
	}
	
	internal class DoorStationMute : UserSetting<bool>, IDoorStationMuteSetting

	{
		public DoorStationMute()
			: base(false)
		{
		}
	}
	
	/// <summary>
	/// Thumbnails start with video shown.
	/// </summary>
	internal class ShowVideoInThumbnails : UserSetting<bool>, IShowVideoInThumbnailsSetting
	{
		public ShowVideoInThumbnails() : base(true)
		{
		}
	}

	/// <summary>
	/// Starts true, so higher quality video is preferred by default.
	/// </summary>
	internal class PreferHigherQualityVideo : UserSetting<bool>, IPreferHigherQualityVideoSetting
	{
		public PreferHigherQualityVideo() : base(true)
		{
		}
	}
}
