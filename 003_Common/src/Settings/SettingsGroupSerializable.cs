namespace Common.Settings
{
    using System;
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Serializable representation of a <see cref="ISettingsGroup"/>.
    /// </summary>
    [Serializable]
    [XmlRoot("SettingsGroup")]
    public class SettingsGroupSerializable : ISettingsGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsGroupSerializable"/> class.
        /// </summary>
        public SettingsGroupSerializable()
        {
            // Guid.Empty and an empty name are the values left in place when the XML has no Id or
            // Name element.
            this.Id = Guid.Empty;
            this.Name = string.Empty;
        }

        /// <summary>
        /// Gets or sets the unique id.
        /// </summary>
        [XmlElement("Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [XmlElement("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the internet id.
        /// </summary>
        [XmlElement("InternetId")]
        public string InternetId { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [XmlIgnore]
        public long? InternetVersion
        {
            get
            {
                long version;
                // A missing or non-numeric string yields null instead of throwing. TryParse uses
                // the current culture here, while the setter writes with the invariant culture.
                if (long.TryParse(this.InternetVersionString, out version))
                {
                    return version;
                }

                return null;
            }

            set
            {
                // A null version stores null, so XmlSerializer leaves out the InternetVersion
                // element.
                this.InternetVersionString = value?.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets or sets the version string for serialization.
        /// </summary>
        [XmlElement("InternetVersion")]
        public string InternetVersionString { get; set; }
    }
}
