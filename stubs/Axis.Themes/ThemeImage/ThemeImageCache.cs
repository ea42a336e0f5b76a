// Stand-in for the maker's Axis.Themes library: loads theme images from
// pack://application:,,,/<assembly>;component/Themes/<theme>/Resources/<file> once per theme and keeps them.
namespace Axis.Themes.ThemeImage
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Axis.Core.DependencyInjection;

    [SingleInstance]
    public class ThemeImageCache : IThemeImageCache
    {
        private const string ImageUriFormat = "pack://application:,,,/{0};component/Themes/{1}/Resources/{2}";

        private static ThemeImageCache current;

        private readonly Dictionary<string, ImageSource> images = new Dictionary<string, ImageSource>();
        private readonly string assemblyName;
        private string theme = "Light";

        public ThemeImageCache(string assemblyName)
        {
            this.assemblyName = assemblyName;
            current = this;
        }

        public string Theme
        {
            get => theme;
            set
            {
                if (value != theme)
                {
                    theme = value;
                    images.Clear();
                }
            }
        }

        /// <summary>
        /// An image of the assembly the last created cache serves, in its current theme.
        /// </summary>
        public static ImageSource GetImage(string imageFileName)
        {
            if (current == null)
            {
                throw new InvalidOperationException("No theme image cache has been created.");
            }

            return current.GetImage(imageFileName, current.assemblyName);
        }

        public ImageSource GetImage(string imageFileName, string assemblyName)
        {
            var uri = string.Format(ImageUriFormat, assemblyName, theme, imageFileName);
            if (!images.TryGetValue(uri, out var image))
            {
                var bitmap = new BitmapImage(new Uri(uri));
                bitmap.Freeze();
                image = bitmap;
                images[uri] = image;
            }

            return image;
        }
    }
}
