/*
 * Declares the application's settings as small classes. Each one fixes its value type through the
 * generic base it extends and passes a starting value to that base. Four bases appear here:
 * ApplicationSetting, UserSiteSetting, ApplicationSiteSetting and ProductSetting. The classes add
 * nothing beyond a constructor, so all reading and storing of values lives in those bases.
 * ProductSetting values are computed when constructed, from the running assembly's file, special
 * folders or constants. VersionInfo feeds CompanyName and ProductName, which in turn build the two
 * data folder paths, so they must be constructed in that order because each constructor reads the
 * other's Value.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CameraCompanion.Configuration.Private.Cameras.Private.DoorStation;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Configuration.ContactInformation;
using CameraCompanion.LiveView.Light.Private;
using CameraCompanion.Media.Snapshot;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Audio.Private;
using CameraCompanion.Recordings.Export.DigitalSignature;
using CameraCompanion.Recordings.Export;
using CameraCompanion.Recordings.Export.Private.RecordingExport;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using Common;
using Common.Localization;
using CameraCompanion.Media.Audio.Transmit;
using CameraCompanion.Common.UI;
using CameraCompanion.LiveView;
using CameraCompanion.LiveView.FullScreen;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.FullScreen.Split;
using Common.Settings;
using Common.Telemetry;
using CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private;
using CameraCompanion.Configuration;
using CameraCompanion.LiveView.FullScreen.Sequence;
using CameraCompanion.Media.ViewModes.Private;
using CameraCompanion.Sites.Access.Password.Private;
using CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.Settings
{
	/// <summary>
	/// Starts as true, so telemetry sending is on until the value is changed.
	/// </summary>
	internal class SendTelemetry : ApplicationSetting<bool>, ISendTelemetrySetting
	{
		public SendTelemetry()
			: base(true)
		{
		}
	}

	internal class AutoSelectCameras : ApplicationSetting<bool>, IAutoSelectCameras
	{
	    public AutoSelectCameras() : base(true)
	    {
	    }
	}

	    /// <summary>
	    /// Snapshots and saving recordings both start enabled.
	    /// </summary>
	    internal class SnapshotEnabledSetting : ApplicationSetting<bool>, ISnapshotEnabledSetting
	    {
	        public SnapshotEnabledSetting() : base(true)
	        {
	        }
	    }

	    internal class SaveRecordingsEnabledSetting : ApplicationSetting<bool>, ISaveRecordingsEnabledSetting
	    {
	        public SaveRecordingsEnabledSetting() : base(true)
	        {
	        }
	    }

	/// <summary>
	/// Kept per user and per site; starts from a PasswordSerializable made with its parameterless
	/// constructor.
	/// </summary>
	internal class SitePassword : UserSiteSetting<PasswordSerializable>, IPasswordSetting
	{
		public SitePassword() : base(new PasswordSerializable())
		{
		}
	}

	/// <summary>
	/// Starts as an empty list of split configurations.
	/// </summary>
	internal class FullScreenSplitSetting : UserSiteSetting<SerializableList<SplitConfiguration>>, IFullScreenSplitSetting
	{
		public FullScreenSplitSetting()
			: base(new SerializableList<SplitConfiguration>())
		{
		}
	}

	/// <summary>
	/// Starts as a two-element array whose entries are both zero, the default for uint.
	/// </summary>
	internal class DefaultFullScreenSplitSizeSetting : UserSiteSetting<uint[]>, IDefaultFullScreenSplitSizeSetting
	{
		public DefaultFullScreenSplitSizeSetting() : base(new uint[2])
		{
		}
	}

	/// <summary>
	/// Implements an interface from the ApplicationStartup.AutoStart namespace; starts false, so
	/// the application does not open in full screen by default.
	/// </summary>
	internal class StartInFullScreenSetting : UserSiteSetting<bool>, ApplicationStartup.AutoStart.IStartInFullScreenSetting
	{
		public StartInFullScreenSetting() : base(false)
		{
		}
	}

	/// <summary>
	/// Sequence display starts off; SequenceItemDurationSetting below gives each item a starting
	/// duration of 5.
	/// </summary>
	internal class ShowFullScreenAsSequenceSetting : UserSiteSetting<bool>, IShowFullScreenAsSequenceSetting
	{
		public ShowFullScreenAsSequenceSetting() : base(false)
		{
		}
	}

	internal class SequenceItemDurationSetting : UserSiteSetting<int>, ISequenceItemDurationSetting
	{
		public SequenceItemDurationSetting() : base(5)
		{
		}
	}

	/// <summary>
	/// Starts with no view modes selected.
	/// </summary>
	internal class SelectedViewModes : UserSiteSetting<SerializableList<ViewModeSettingSerializable>>, ISelectedViewModesSetting
	{
		public SelectedViewModes() : base(new SerializableList<ViewModeSettingSerializable>())
		{
		}
	}

	/// <summary>
	/// Camera and non-camera devices are kept in separate site-level lists, both starting empty.
	/// </summary>
	internal class CameraList : ApplicationSiteSetting<SerializableList<Models.CameraSerializable>>, Cameras.ICameraListSetting
	{
		public CameraList()
			: base(new SerializableList<Models.CameraSerializable>())
		{
		}
	}

	internal class NonCameraDeviceList : ApplicationSiteSetting<SerializableList<Models.NonCameraDeviceSerializable>>, NonCameraDevices.Private.INonCameraDeviceListSetting
	{
		public NonCameraDeviceList() : base(new SerializableList<Models.NonCameraDeviceSerializable>())
		{
		}
	}

	/// <summary>
	/// Starts as an empty list of certificate info entries.
	/// </summary>
	internal class CertificateInfoList : ApplicationSiteSetting<SerializableList<Models.CertificateInfoSerializable>>, ICertificateListSetting
	{
		public CertificateInfoList () : base(new SerializableList<Models.CertificateInfoSerializable>())
		{
		}
	}

	/// <summary>
	/// Starts as null rather than an empty instance, so readers must handle a missing value.
	/// </summary>
	internal class InternetSiteSetting : ApplicationSiteSetting<Sites.InternetSites.InternetSiteSerializable>, Sites.InternetSites.IInternetSiteSetting
	{
		public InternetSiteSetting() : base(null)
		{
		}
	}

	/// <summary>
	/// GetEntryAssembly returns null when the process was not started from a managed executable, so
	/// the assembly holding this code is used instead; the value is the directory of that
	/// assembly's file.
	/// </summary>
	internal class EntryAssemblyPath : ProductSetting<string>, IEntryAssemblyPath
	{
		public EntryAssemblyPath()
			: base(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location))
		{
		}
	}

	/// <summary>
	/// Wraps the version resource of the same assembly file chosen by EntryAssemblyPath;
	/// CompanyName and ProductName read their values from it.
	/// </summary>
	internal class VersionInfo : ProductSetting<AssemblyInfo>, IVersionInfo
	{
		public VersionInfo() : base(new AssemblyInfo(FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location)))
		{
		}
	}

	/// <summary>
	/// Reads the version resource again on its own rather than through VersionInfo, and keeps only
	/// the ProductVersion string.
	/// </summary>
	internal class ProductVersion : ProductSetting<string>, IProductVersion
	{
		public ProductVersion()
			: base((FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location).ProductVersion))
		{
		}
	}

	/// <summary>
	/// Has no interface; the two data path settings below take it by its concrete type.
	/// </summary>
	internal class CompanyName : ProductSetting<string>
	{
		public CompanyName(VersionInfo versionInfo)
			: base(versionInfo.Value.CompanyName)
		{
		}
	}

	/// <summary>
	/// Needs a constructed VersionInfo, since the name is copied from its Value at construction.
	/// </summary>
	internal class ProductName : ProductSetting<string>, IProductNameSetting
	{
		public ProductName(VersionInfo versionInfo)
			: base(versionInfo.Value.ProductName)
		{
		}
	}

	/// <summary>
	/// Machine-wide folder shared by all users: the common application data folder, then the
	/// company name, then the product name, as in &lt;CommonApplicationData&gt;\C\P for company C
	/// and product P. Path.Combine throws ArgumentNullException if either name is null.
	/// </summary>
	internal class ApplicationDataPath : ProductSetting<string>, IApplicationDataPath
	{
		public ApplicationDataPath(CompanyName companyName, ProductName productName)
			: base(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyName.Value, productName.Value))
		{
		}
	}

	/// <summary>
	/// Same layout as ApplicationDataPath but under the current user's local, non-roaming
	/// application data folder.
	/// </summary>
	internal class CurrentUserApplicationDataPath : ProductSetting<string>, ICurrentUserApplicationDataPath
	{
		public CurrentUserApplicationDataPath(CompanyName companyName, ProductName productName)
			: base(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName.Value, productName.Value))
		{
		}
	}

	/// <summary>
	/// This and the next three settings each hold a bare file name with no directory part.
	/// </summary>
	internal class ApplicationSiteSettingsFileName : ProductSetting<string>, IApplicationSiteSettingsFileName
	{
		public ApplicationSiteSettingsFileName()
			: base("ApplicationSiteSettings.xml")
		{
		}
	}

	internal class UserSiteSettingsFileName : ProductSetting<string>, IUserSiteSettingsFileName
	{
		public UserSiteSettingsFileName()
			: base("UserSiteSettings.xml")
		{
		}
	}

	internal class UserSettingsFileName : ProductSetting<string>, IUserSettingsFileName
	{
		public UserSettingsFileName()
			: base("UserSettings.xml")
		{
		}
	}

	internal class ApplicationSettingsFileName : ProductSetting<string>, IApplicationSettingsFileName
	{
		public ApplicationSettingsFileName()
			: base("ApplicationSettings.xml")
		{
		}
	}

	internal class SettingsVersion : ProductSetting<int>, ISettingsVersion
	{
		// WARNING! NEVER CHANGE THIS VALUE. THE VERSION OF THE ALREADY
		// DEPLOYED SETTINGS FILES ARE VERSION 2 AND CHANGING THIS TO
		// ANYTHING ELSE WILL CORRUPT THE SETTINGS
		public SettingsVersion()
			: base(2)
		{
		}
	}

	/// <summary>
	/// Taken from the resources, so the name follows the culture in effect when this setting is
	/// constructed.
	/// </summary>
	internal class DefaultSiteName : ProductSetting<string>, Sites.Private.IDefaultSiteName
	{
		public DefaultSiteName() : base(Properties.Resources.Default_CameraCompanion_Site_Name)
		{
		}
	}

	/// <summary>
	/// Digital signature options start hidden.
	/// </summary>
	internal class ShowDigitalSignatureOptions : ApplicationSetting<bool>, IShowDigitalSignatureOptions
	{
		public ShowDigitalSignatureOptions()
			: base(false)
		{
		}
	}

	/// <summary>
	/// Starts true, so software rendering is forced unless changed.
	/// </summary>
	internal class ForceSoftwareRendering : ApplicationSetting<bool>, IForceSoftwareRenderingSetting
	{
		public ForceSoftwareRendering()
			: base(true)
		{
		}
	}

    /// <summary>
    /// The automatic crash listener starts off.
    /// </summary>
    internal class AutomaticCrashListener : ApplicationSetting<bool>, IAutomaticCrashListenerSetting
    {
        public AutomaticCrashListener()
            : base(false)
        {
        }
    }
    
    /// <summary>
    /// Starts from a HardwareDecodingSerializable made with its parameterless constructor.
    /// </summary>
    internal class HardwareDecodingSettings : ApplicationSetting<HardwareDecodingSerializable>, IHardwareDecodingSetting
	{
		public HardwareDecodingSettings()
			: base(new HardwareDecodingSerializable())
		{
		}
	}

	/// <summary>
	/// Starts true, so the first update check is treated as the initial one.
	/// </summary>
	internal class IsInitialUpdateCheck : ApplicationSetting<bool>, ApplicationWindow.Menu.ProductUpdates.IIsInitialUpdateCheckSettings
	{
		public IsInitialUpdateCheck()
			: base(true)
		{
		}
	}

	/// <summary>
	/// Starts at 90.
	/// </summary>
	internal class LightLevel : ApplicationSetting<int>, ILightLevelSetting
	{
		public LightLevel()
			: base(90)
		{
		}
	}

	/// <summary>
	/// Starts from an OAuthCredentials made with its parameterless constructor.
	/// </summary>
	internal class TokenCredentialsSetting : ApplicationSetting<OAuthCredentials>, ITokenCredentialsSetting
	{
		public TokenCredentialsSetting() : base(new OAuthCredentials())
		{
		}
	}

	/// <summary>
	/// Starts false.
	/// </summary>
	internal class UseHttpSetting : ApplicationSetting<bool>, IUseHttpSetting
	{
		public UseHttpSetting()
			: base(false)
		{
		}
	}

	internal class ShowSolmeBexInformationSetting : ApplicationSetting<bool>, SignIn.SolmeBex.Private.IShowSolmeBexInformationSetting
	{
		public ShowSolmeBexInformationSetting()
			: base(true)
		{
		}
	}

	internal class OpenSnapshotFolderSetting : ApplicationSetting<bool>, IOpenSnapshotFolderSetting
	{
		public OpenSnapshotFolderSetting()
			: base(true)
		{
		}
	}

	internal class OpenExportFolderSetting : ApplicationSetting<bool>, IOpenExportFolderSetting
	{
		public OpenExportFolderSetting()
			: base(true)
		{
		}
	}

	internal class HighQualityTimeoutSetting : ApplicationSetting<HighQualityTimeoutSerializable>, IHighQualityTimeoutSetting
	{
		public HighQualityTimeoutSetting()
			: base(new HighQualityTimeoutSerializable())
		{
		}
	}

	internal class ExportFormatSetting : ApplicationSetting<ExportFormatSerializable>, IExportFormatSetting
	{
		public ExportFormatSetting()
			: base(new ExportFormatSerializable())
		{
		}
	}
	
	/// <summary>
	/// Starts as null, meaning no language has been chosen yet.
	/// </summary>
	internal class PreferredLanguage : ApplicationSetting<string>, IPreferredLanguageSetting
	{
		public PreferredLanguage() : base (null)
		{
		}
	}
	
	internal class IsFullScreenOverlayVisible : ApplicationSetting<bool>, IFullScreenOverlaySetting
	{
		public IsFullScreenOverlayVisible()
			: base(true)
		{
		}
	}

	/// <summary>
	/// The remote digest timeout below starts higher, 700 against 300 here.
	/// </summary>
	internal class AudioTransmitDigestTimeout : ApplicationSetting<int>, IAudioTransmitDigestTimeout
	{
		public AudioTransmitDigestTimeout()
			: base(300)
		{
		}
	}

	internal class RemoteAudioTransmitDigestTimeout : ApplicationSetting<int>, IRemoteAudioTransmitDigestTimeout
	{
		public RemoteAudioTransmitDigestTimeout()
			: base(700)
		{
		}
	}

	/// <summary>
	/// Starts from a PulseTimeLimitSerializable made with its parameterless constructor.
	/// </summary>
	internal class DoorStationPulseTimeLimitSetting : ApplicationSetting<PulseTimeLimitSerializable>, IDoorStationPulseTimeLimitSetting
	{
		public DoorStationPulseTimeLimitSetting()
			: base(new PulseTimeLimitSerializable())
		{
		}
	}
}
