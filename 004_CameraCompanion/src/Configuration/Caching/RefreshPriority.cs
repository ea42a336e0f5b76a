/*
 * Ranks cache refresh priority; Normal is the default zero value.
 */
namespace CameraCompanion.Configuration.Caching
{
    public enum RefreshPriority
    {
        Normal,
        High,
    }
}
