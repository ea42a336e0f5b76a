// Stand-in for the maker's Axis.Vapix device API: the Appearance group of an image source (Image.I<n>.Appearance.*).
namespace Axis.Vapix.Parameters
{
    public partial class ImageGroup
    {
        public ImageAppearanceGroup Appearance => new ImageAppearanceGroup(name + ".Appearance");
    }

    public class ImageAppearanceGroup
    {
        private readonly string name;

        public ImageAppearanceGroup(string name)
        {
            this.name = name;
        }

        public string Resolution => name + ".Resolution";
    }
}
