namespace Common.Settings
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    public partial class GroupedSettingsRepository
    {
        /// <summary>
        /// Reads a setting from the group with the given id; the default when the group or setting is missing or corrupt.
        /// </summary>
        public T ReadSetting<T>(Guid groupId, string settingName, T defaultValue)
        {
            lock (this.SyncRoot)
            {
                var element = this.GetGroupElementById(groupId.ToString())?.Elements(settingName).FirstOrDefault();
                if (element == null)
                {
                    return defaultValue;
                }

                try
                {
                    return this.SettingsSerializer.Deserialize<T>(InnerXml(element));
                }
                catch (SerializationException)
                {
                    return defaultValue;
                }
            }
        }
    }
}
