namespace Common.Settings
{
    using System;

    /// <summary>
    /// An entity for a named settings group.
    /// </summary>
    public interface ISettingsGroup
    {
        /// <summary>
        /// Gets the id of the settings group.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets the name of the settings group.
        /// </summary>
        string Name { get; }
    }
}
