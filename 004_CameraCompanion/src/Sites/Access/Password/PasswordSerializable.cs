/*
 * XML form of the stored password setting. The password text starts empty, so a new instance means
 * nothing is saved.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Sites.Access.Password
{
    [Serializable]
    [XmlRoot("PasswordProperties")]
    public class PasswordSerializable
    {
        public PasswordSerializable()
        {
            this.Password = string.Empty;
        }

        [XmlElement("SavePassword")]
        public bool SavePassword { get; set; }

        [XmlElement("Password")]
        public string Password { get; set; }
    }
}
