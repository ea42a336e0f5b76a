using System;
using System.Xml.Serialization;

using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    /// <summary>
    /// Class represents an export format that can be serialized in settings and parsed back again.
    /// </summary>
    [Serializable]
    [XmlRootAttribute("ExportFormat")]
    public class ExportFormatSerializable
    {
        /// <summary>
        /// These strings are what settings persist, so renaming them breaks reading settings
        /// already saved.
        /// </summary>
        private const string Asf = "Asf";
        private const string Mp4 = "Mp4";

        private ExportFormat exportFormat;

        /// <summary>
        /// A friendly name of the export format protocol.
        /// </summary>
        [XmlElement("ExportFormatString")]
        public string ExportFormatString
        {
            // Serialization goes through the string form, so an unmapped enum value fails while
            // saving rather than writing an unreadable value.
            get => ToString(exportFormat);
            set => exportFormat = ToExportFormat(value);
        }

        /// <summary>
        /// Gets or sets the export format directly.
        /// </summary>
        [XmlIgnore]
        internal ExportFormat ExportFormat
        {
            get => exportFormat;
            set => exportFormat = value;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; "asf" or an empty or null string fails through the
        /// default branch.
        /// </summary>
        private static ExportFormat ToExportFormat(string format)
        {
            switch (format)
            {
                case Asf:
                    return ExportFormat.Asf;
                case Mp4:
                    return ExportFormat.Mp4;
                default:
                    // A stored value that is not recognised fails here instead of silently falling
                    // back to a default format.
                    throw Asserter.FailException("Failed to convert string to export format: " + format);
            }
        }

        private static string ToString(ExportFormat format)
        {
            switch (format)
            {
                case ExportFormat.Asf:
                    return Asf;
                case ExportFormat.Mp4:
                    return Mp4;
                default:
                    throw Asserter.FailException("Failed to convert export format to string: " + format.ToString());
            }
        }
    }
}
