/*
 * Uses reflection to report whether any public property whose type implements ISupportable has
 * IsSupported set to true.
 */
using System.Linq;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal static class SupportHelper
    {
        public static bool IsSupported(object obj) =>
            obj.GetType()
                .GetProperties()
                .Where(property => typeof(ISupportable).IsAssignableFrom(property.PropertyType))
                .Select(property => property.GetValue(obj))
                .Cast<ISupportable>().Any(supportable => supportable.IsSupported);
    }
}
