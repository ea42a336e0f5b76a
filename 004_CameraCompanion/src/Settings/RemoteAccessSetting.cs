/*
 * Application-site setting that stores RemoteAccessSettingsSerializable and passes default to its
 * base constructor.
 */
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.Settings
{
	internal class RemoteAccessSetting : ApplicationSiteSetting<RemoteAccessSettingsSerializable>, IRemoteAccessSetting
	{
		public RemoteAccessSetting() : base(default)
		{
		}
	}
}
