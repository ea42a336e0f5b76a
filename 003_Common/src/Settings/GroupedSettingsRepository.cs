namespace Common.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    /// <summary>
    /// Repository with settings in settings groups.
    /// </summary>
    public partial class GroupedSettingsRepository : SettingsRepository, IGroupedSettingsRepository
    {
        // Define all xml attribute names as constants
        private const string Group = "group";
        private const string Id = "id";
        private const string Name = "name";
        /// <summary>
        /// The id is kept as Guid.ToString() ("D" format, lowercase). Group lookups compare these
        /// strings exactly and are case-sensitive.
        /// </summary>
        private string currentGroupId;
        private string currentGroupName;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupedSettingsRepository"/> class. 
        /// </summary>
        /// <param name="settingsFileHandler">
        /// Provides settings file operations.
        /// </param>
        /// <param name="settingsSerializer">
        /// Serialization of settings.
        /// </param>
        /// <param name="settingsUpgradeService">
        /// The settings Upgrade Service.
        /// </param>
        /// <param name="settingsVersion">
        /// The settings Version.
        /// </param>
        /// <param name="currentSettingsGroupName">
        /// Name on current group where to read and store settings.
        /// </param>
        /// <param name="currentSettingsGroupId">
        /// Id on current group where to read and store settings.
        /// </param>
        public GroupedSettingsRepository(ISettingsFileHandler settingsFileHandler, ISettingsSerializer settingsSerializer, ISettingsUpgradeService settingsUpgradeService, ISettingsVersion settingsVersion, string currentSettingsGroupName, Guid currentSettingsGroupId)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion)
        {
            // Guid.Empty gives a non-empty id string, so CreateSettingsRootElement still creates a
            // group for it.
            this.currentGroupId = currentSettingsGroupId.ToString();
            this.currentGroupName = currentSettingsGroupName;
        }

        /// <summary>
        /// Sets the settings group used for operations.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param> 
        public void SetSettingsGroup(Guid id, string name)
        {
            lock (this.SyncRoot)
            {
                // Only the selection changes here; no group element is created. The group appears
                // on the first WriteSetting for it.
                this.currentGroupId = id.ToString();
                this.currentGroupName = name;
            }
        }

        /// <summary>
        /// Rename a specific settings group.
        /// </summary>
        /// <param name="id">The id of the group to rename.</param>
        /// <param name="newGroupName">The new name of the group.</param>
        public void RenameSettingsGroup(Guid id, string newGroupName)
        {
            lock (this.SyncRoot)
            {
                // The SettingsDoc getter already loads when needed, so this check never sees null.
                if (this.SettingsDoc == null)
                {
                    this.Load();
                }

                var group = this.GetGroupElementById(id.ToString());
                if (group != null)
                {
                    // This assumes the group has a name attribute. Groups created by this class
                    // always have one.
                    group.Attribute(Name).Value = newGroupName;
                }

                // The file is saved even when no group matched.
                this.Save();
            }
        }

        /// <summary>
        /// Remove all settings from a specific group.
        /// </summary>
        /// <param name="id">The id of the group to remove.</param>
        public void RemoveSettingsGroup(string id)
        {
            lock (this.SyncRoot)
            {
                if (this.SettingsDoc == null)
                {
                    this.Load();
                }

                // The id is compared as given, so it must use the same format as Guid.ToString()
                // to match.
                var group = this.GetGroupElementById(id);
                if (group != null)
                {
                    group.Remove();
                }

                this.Save();
            }
        }

        /// <summary>
        /// Searches the settings document for the settings group defined by the current set group.
        /// </summary>
        /// <returns>
        /// The value that exists in the matching group.
        /// </returns>
        protected override XElement GetSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                // If no group matches, then null is returned
                return this.GetGroupElementById(this.currentGroupId);
            }
        }

        /// <summary>
        /// Creates a settings group element with the given user group as group attribute.
        /// </summary>
        protected override void CreateSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                // This does nothing if the current group is an empty string
                if (!string.IsNullOrEmpty(this.currentGroupId))
                {
                    this.CreateSettingsRootElement(this.currentGroupId, this.currentGroupName);
                }
            }
        }

        /// <summary>
        /// Creates a settings group from specified group and adds it to the settings document and returns it.
        /// </summary>
        /// <param name="id">The new group id to add.</param>
        /// <param name="name">The name of the new group.</param>
        protected XElement CreateSettingsRootElement(string id, string name)
        {
            lock (this.SyncRoot)
            {
                var groupId = new XAttribute(Id, id);
                var groupName = new XAttribute(Name, name);
                var groupeElement = new XElement(Group, groupId, groupName);

                // No duplicate check is made. Callers look the group up by id first, and only the
                // first group with an id is ever found.
                this.SettingsDoc.Root.Add(groupeElement);

                return groupeElement;
            }
        }

        /// <summary>
        /// Gets the group with the given id stored in the settings.
        /// </summary>
        /// <returns>The matching group element, or null if none matches.</returns>
        protected XElement GetGroupElementById(string id)
        {
            // Every group element must carry an id attribute, or Value throws
            // NullReferenceException.
            return this.SettingsDoc.Root.Elements(Group).FirstOrDefault(group => id.Equals(group.Attribute(Id).Value));
        }

        /// <summary>
        /// Gets all groups stored in the settings.
        /// </summary>
        /// <returns>Enumeration of all settings root group elements.</returns>
        protected IEnumerable<XElement> GetAllGroupElements()
        {
            return this.SettingsDoc.Root.Elements(Group);
        }

        /// <summary>
        /// Serializes the provided value and store it to file. 
        /// </summary>
        /// <param name="rootElement">The element to store the setting in.</param>
        /// <param name="settingName">
        /// The setting name.
        /// </param>
        /// <param name="settingsValue">
        /// The settings value.
        /// </param>
        /// <typeparam name="T">
        /// Type of settings value.
        /// </typeparam>
        protected void WriteSetting<T>(XContainer rootElement, string settingName, T settingsValue)
        {
            // Unlike the public WriteSetting, this does not save and does not skip null values.
            // The caller must call Save afterwards.
            Parameter.RequiresNotNull(rootElement);

            lock (this.SyncRoot)
            {
                XElement deleteElement = rootElement.Elements(settingName).FirstOrDefault();
                if (deleteElement != null)
                {
                    Log.Debug("Remove existing setting");
                    deleteElement.Remove();
                }

                try
                {
                    // Serialize calls value.GetType(), so a null value throws
                    // NullReferenceException, which is not caught here.
                    string s = this.SettingsSerializer.Serialize(settingName, settingsValue);
                    deleteElement = new XElement(settingName, XElement.Parse(s));

                    rootElement.Add(deleteElement);
                }
                catch (SerializationException ec)
                {
                    Log.Error("Unable to serialize setting {0}", ec);
                    return;
                }
            }
        }
    }
}
