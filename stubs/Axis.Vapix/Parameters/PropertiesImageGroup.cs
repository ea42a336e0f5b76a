// Stand-in for the maker's Axis.Vapix parameter names: one view's entries under Properties.Image.I<n>.
namespace Axis.Vapix.Parameters.Properties
{
    public class PropertiesImageGroup
    {
        private readonly string name;

        public PropertiesImageGroup(string name)
        {
            this.name = name;
        }

        public string Resolution => name + ".Resolution";
    }
}
