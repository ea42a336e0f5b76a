using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Settings.Models
{
    /// <summary>
    /// Reads a stored HTTPS configuration back; an entry written without one counts as not configured.
    /// </summary>
    public static class HttpsConfigurationSerializableExtensions
    {
        public static HttpsConfiguration ToHttpsConfiguration(this HttpsConfigurationSerializable serializable)
        {
            return serializable == null ? HttpsConfiguration.NotConfigured : new HttpsConfiguration(serializable);
        }
    }
}
