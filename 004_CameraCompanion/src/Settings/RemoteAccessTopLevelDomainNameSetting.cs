/*
 * Read-only application string setting whose base constructor receives "remote". It implements two
 * IRemoteAccessTopLevelDomainNameSetting interfaces from separate namespaces.
 */
using Common.Settings;

namespace CameraCompanion.Settings
{
	internal class RemoteAccessTopLevelDomainNameSetting : ApplicationReadOnlySetting<string>,
		CameraCompanion.ApplicationStartup.Services.IRemoteAccessTopLevelDomainNameSetting,
		CameraCompanion.RemoteAccess.IRemoteAccessTopLevelDomainNameSetting
	{
		public RemoteAccessTopLevelDomainNameSetting() : base("remote")
		{
		}
	}
}
