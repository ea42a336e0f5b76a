/*
 * Application-level setting holding the list of settings groups, starting as an empty
 * SerializableList.
 */
using CameraCompanion.Sites.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
	internal class SiteList : ApplicationSetting<SerializableList<SettingsGroupSerializable>>, ISettingsGroupListSetting
	{
		public SiteList() : base(new SerializableList<SettingsGroupSerializable>())
		{
		}
	}
}
