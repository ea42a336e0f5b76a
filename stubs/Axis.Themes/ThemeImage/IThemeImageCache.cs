// Stand-in for the maker's Axis.Themes library: images of the current theme of one assembly.
namespace Axis.Themes.ThemeImage
{
    using System.Windows.Media;

    public interface IThemeImageCache
    {
        string Theme { get; set; }

        ImageSource GetImage(string imageFileName, string assemblyName);
    }
}
