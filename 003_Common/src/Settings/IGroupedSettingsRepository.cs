namespace Common.Settings
{
    using System;

    /// <summary>
    /// An repository for grouped settings. Groups relate to sites.
    /// </summary>
    public interface IGroupedSettingsRepository : ISettingsRepository
    {
        /// <summary>
        /// Sets a current settings group to use.
        /// </summary>
        /// <param name="id">The id of the group.</param>
        /// <param name="name">The name of the group.</param>
        void SetSettingsGroup(Guid id, string name);

        /// <summary>
        /// Renames a settings group.
        /// </summary>
        /// <param name="id">The id of the settings group to rename.</param>
        /// <param name="newGroupName">The new name for the settings group.</param>
        void RenameSettingsGroup(Guid id, string newGroupName);

        /// <summary>
        /// Removes a group of settings.
        /// </summary>
        /// <param name="id">The id of the group of settings to remove.</param>
        void RemoveSettingsGroup(string id);
    }
}
