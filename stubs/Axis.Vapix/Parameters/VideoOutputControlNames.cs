// Stand-in for the maker's Axis.Vapix parameter names: holds Properties.VideoOutputControl.VideoOutputControl.
// C# forbids a member named like its class, so the constant is declared here and reached through the
// derived class Properties.VideoOutputControl, as the callers write it.
namespace Axis.Vapix.Parameters.Properties
{
    public class VideoOutputControlNames
    {
        public const string VideoOutputControl = "Properties.VideoOutputControl.VideoOutputControl";
    }
}
