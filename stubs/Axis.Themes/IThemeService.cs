// Stand-in for the maker's Axis.Themes library: the current theme of the application.
namespace Axis.Themes
{
    using System;
    using System.Collections.Generic;

    public interface IThemeService
    {
        event EventHandler ThemeChanged;

        string CurrentTheme { get; set; }

        void Init(IEnumerable<string> themes);
    }
}
