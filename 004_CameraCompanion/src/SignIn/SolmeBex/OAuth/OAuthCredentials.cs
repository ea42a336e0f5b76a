/*
 * Holds an OAuth token and its secret in a form XmlSerializer can write and read under fixed
 * element names.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.SignIn.SolmeBex.OAuth
{
	[Serializable]
	[XmlRoot("OAuthCredentials")]
	public class OAuthCredentials
	{
		/// <summary>
		/// XmlSerializer needs this constructor, and RemoveCredentials stores an instance made with
		/// it.
		/// </summary>
		public OAuthCredentials()
		{
		}

		public OAuthCredentials(String token, String tokenSecret)
		{
			Token = token;
			TokenSecret = tokenSecret;
		}

		[XmlElement("Token")]
		public String Token { get; set; }

		[XmlElement("TokenSecret")]
		public String TokenSecret { get; set; }
	}
}
