/*
 * Defines Unknown as -1 for Nvr configuration data values.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet {
    internal static class NvrConfigurationDataConstants {
        internal const int Unknown = -1;
    }
}
