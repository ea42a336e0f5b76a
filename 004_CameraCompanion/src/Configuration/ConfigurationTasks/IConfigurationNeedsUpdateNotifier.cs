/*
 * Declares an internal contract exposing one parameterless Start method with no result.
 */
namespace CameraCompanion.Configuration.ConfigurationTasks
{
    internal interface IConfigurationNeedsUpdateNotifier
    {
        void Start();
    }
}
