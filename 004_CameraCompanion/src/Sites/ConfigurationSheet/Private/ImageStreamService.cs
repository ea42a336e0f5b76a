/*
 * Opens an application resource by relative URI and returns its stream, throwing
 * FileNotFoundException with the URI in the message when the lookup returns null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ImageStreamService
    {
        public static Stream GetImageStream(string path)
        {
            var oUri = new Uri(path, UriKind.Relative);
            var resource = Application.GetResourceStream(oUri);
            if (resource == null)
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find image file: {0}", oUri));
            }

            return resource.Stream;
        }
    }
}
