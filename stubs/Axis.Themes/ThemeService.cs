// Stand-in for the maker's Axis.Themes library: keeps the known themes and the current one, and
// tells the image cache and listeners when it changes.
namespace Axis.Themes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Axis.Core.DependencyInjection;
    using Axis.Themes.ThemeImage;

    [SingleInstance]
    public class ThemeService : IThemeService
    {
        private readonly IThemeImageCache themeImageCache;
        private List<string> themes = new List<string>();
        private string currentTheme;

        public ThemeService(IThemeImageCache themeImageCache)
        {
            this.themeImageCache = themeImageCache;
        }

        public event EventHandler ThemeChanged;

        public string CurrentTheme
        {
            get => currentTheme;
            set
            {
                if (!themes.Contains(value))
                {
                    throw new ArgumentException("Unknown theme " + value, nameof(value));
                }

                if (value == currentTheme)
                {
                    return;
                }

                currentTheme = value;
                themeImageCache.Theme = value;
                ThemeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Init(IEnumerable<string> themes)
        {
            this.themes = themes.ToList();
        }
    }
}
