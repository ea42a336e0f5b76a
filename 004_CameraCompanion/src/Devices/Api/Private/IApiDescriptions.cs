/*
 * Reports whether an API key is present at a minimum version.
 */
namespace CameraCompanion.Devices.Api.Private
{
    internal interface IApiDescriptions
    {
        bool HasApi(string apiKey, System.Version minVersion);
    }
}
