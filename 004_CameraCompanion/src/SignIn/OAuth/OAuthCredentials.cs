/*
 * Holds an OAuth token and token secret pair that XmlSerializer can write and read under fixed
 * element names.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.SignIn.OAuth
{
    [Serializable]
    [XmlRoot("OAuthCredentials")]
    public class OAuthCredentials
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to rebuild the object before
        /// it fills the properties.
        /// </summary>
        public OAuthCredentials()
        {
        }

        public OAuthCredentials(string token, string tokenSecret)
        {
            Token = token;
            TokenSecret = tokenSecret;
        }

        [XmlElement("Token")]
        public string Token { get; set; }
        [XmlElement("TokenSecret")]
        public string TokenSecret { get; set; }
    }
}
