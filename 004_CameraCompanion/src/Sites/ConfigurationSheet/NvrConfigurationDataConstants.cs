/*
 * Defines the constant Unknown as -1 for Nvr configuration data.
 */
namespace CameraCompanion.Sites.ConfigurationSheet
{
    public static class NvrConfigurationDataConstants
    {
        public const int Unknown = -1;
    }
}
