namespace Common.Settings
{
    /// <summary>
    /// Interface that serializes/deserializes objects to/from strings.
    /// </summary>
    public interface ISettingsSerializer
    {
        /// <summary>
        /// Serializes an object into string.
        /// </summary>
        /// <typeparam name="T">Type of the value to serialize.</typeparam>
        /// <param name="settingsName">Name of the setting that is being serialized.</param>
        /// <param name="value">Value to serialize.</param>
        /// <returns>String containing the serialized object.</returns>
        string Serialize<T>(string settingsName, T value);

        /// <summary>
        /// Deserializes an object from a given string.
        /// </summary>
        /// <typeparam name="T">Type of object to deserialize from the string.</typeparam>
        /// <param name="xmlValue">Xml string to deserialize.</param>
        /// <returns>Deserialized object.</returns>
        T Deserialize<T>(string xmlValue);
    }
}
