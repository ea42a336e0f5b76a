// Stand-in for the maker's Axis.Themes library: the theme in use ("Light", "Blue").
namespace Axis.Themes
{
    public interface IThemeService
    {
        string CurrentTheme { get; set; }
    }
}
