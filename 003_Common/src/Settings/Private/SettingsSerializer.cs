namespace Common.Settings.Private
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// Contains methods for serialization and deserialization of settings data.
    /// </summary>
    internal class SettingsSerializer : ISettingsSerializer
    {
        private readonly XmlSerializerNamespaces nameSpace;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsSerializer"/> class. 
        /// </summary>
        public SettingsSerializer()
        {
            // Clear the serialization namespace for minimized settings files.
            this.nameSpace = new XmlSerializerNamespaces();
            // An empty prefix and namespace stop XmlSerializer from writing the xsi and xsd
            // declarations. This keeps each stored value small.
            this.nameSpace.Add(string.Empty, string.Empty);
        }

        /// <summary>
        /// Deserialize an object from its string representation.
        /// </summary>
        /// <param name="xmlValue">
        /// The xml value to deserialize.
        /// </param>
        /// <typeparam name="T">
        /// The generic type of the object to deserialize.
        /// </typeparam>
        /// <returns>
        /// The deserialized object.
        /// </returns>
        public T Deserialize<T>(string xmlValue)
        {
            // deserialize
            if (xmlValue == null)
            {
                // A null string gives default(T). The repository only calls this with non-null
                // values.
                return default(T);
            }

            try
            {
                using (var tr = new StringReader(xmlValue))
                {
                    // A new XmlSerializer is built on every call, which costs time for types that
                    // have not been seen before.
                    var serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(tr);
                }
                
            }
            catch (InvalidOperationException ec)
            {
                // Wrapping the exception as SerializationException is what lets ReadSetting fall
                // back to its default. Only the inner exception is kept as the cause.
                throw new SerializationException("Failed to xml deserialize to the type: " + typeof(T) + ", xml: " + xmlValue, ec.InnerException);
            }
        }

        /// <summary>
        /// Serializes an object with the default serializer.
        /// </summary>
        /// <param name="settingsName">
        /// The settings Name.
        /// </param>
        /// <param name="value">
        /// The value to serialize.
        /// </param>
        /// <typeparam name="T">
        /// The generic type of the object to serialize.
        /// </typeparam>
        /// <returns>
        /// The serialized object.
        /// </returns>
        public string Serialize<T>(string settingsName, T value)
        {
            try
            {
                var sb = new StringBuilder();
                using (var sw = new StringWriter(sb, CultureInfo.InvariantCulture))
                {
                    // The runtime type is used, so a derived value serializes with its own root
                    // element. Deserialize uses typeof(T), so the stored value may not read back
                    // as T.
                    var serializer = new XmlSerializer(value.GetType());
                    serializer.Serialize(sw, value, this.nameSpace);
                }

                return sb.ToString();
            }
            catch (InvalidOperationException ec)
            {
                // The message names typeof(T), not the runtime type that actually failed.
                throw new SerializationException("Failed to xml serialize to type for setting: " + settingsName + ", type: " + typeof(T), ec.InnerException);
            }
        }
    }
}
