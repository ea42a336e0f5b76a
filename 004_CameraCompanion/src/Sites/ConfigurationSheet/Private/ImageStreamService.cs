using System;
using System.Globalization;
using System.IO;
using System.Resources;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ImageStreamService
    {
        private const string Component = ";Component/";

        /// <summary>
        /// The path is a pack name of this assembly's resources ("/Assembly;Component/Folder/File.png"), read
        /// from its .g.resources as WPF's Application.GetResourceStream does, without needing WPF. A missing
        /// resource throws FileNotFoundException instead of returning null.
        /// </summary>
        public static Stream GetImageStream(string path)
        {
            var assembly = typeof(ImageStreamService).Assembly;
            var start = path.IndexOf(Component, StringComparison.OrdinalIgnoreCase);
            var name = Uri.UnescapeDataString(path.Substring(start < 0 ? 0 : start + Component.Length)).TrimStart('/').ToLowerInvariant();
            using (var resources = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            using (var set = resources == null ? null : new ResourceSet(resources))
            {
                if (set?.GetObject(name) is Stream resource)
                {
                    var image = new MemoryStream();
                    resource.CopyTo(image);
                    image.Position = 0;
                    return image;
                }
            }

            throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find image file: {0}", path));
        }
    }
}
