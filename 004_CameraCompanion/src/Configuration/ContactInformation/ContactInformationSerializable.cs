/*
 * XML-serializable record of company name, details text and picture path, written under a
 * ContactInformation root element.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Configuration.ContactInformation
{
    [Serializable]
    [XmlRoot("ContactInformation")]
    public class ContactInformationSerializable
    {
        [XmlElement("CompanyName")]
        public string CompanyName { get; set; }

        [XmlElement("ContactInformationDetails")]
        public string ContactInformationDetails { get; set; }

        [XmlElement("PictureFilePath")]
        public string PictureFilePath { get; set; }

        /// <summary>
        /// Not serialized; contact information counts as present only when the company name has
        /// non-whitespace text, whatever the details or picture hold.
        /// </summary>
        [XmlIgnore]
        public bool HasContactInformation
        {
            get { return !string.IsNullOrWhiteSpace(CompanyName); }
        }
    }
}
