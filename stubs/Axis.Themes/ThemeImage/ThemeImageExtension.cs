// Stand-in for the maker's Axis.Themes library: XAML markup extension giving a theme image.
namespace Axis.Themes.ThemeImage
{
    using System;
    using System.Windows.Markup;

    public abstract class ThemeImageExtension : MarkupExtension
    {
        private readonly IThemeService themeService;
        private readonly IThemeImageCache themeImageCache;
        private readonly string imageFileName;
        private readonly string assemblyName;

        protected ThemeImageExtension(IThemeService themeService, IThemeImageCache themeImageCache, string imageFileName, string assemblyName)
        {
            this.themeService = themeService;
            this.themeImageCache = themeImageCache;
            this.imageFileName = imageFileName;
            this.assemblyName = assemblyName;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            themeImageCache.Theme = themeService.CurrentTheme ?? themeImageCache.Theme;
            return themeImageCache.GetImage(imageFileName, assemblyName);
        }
    }
}
