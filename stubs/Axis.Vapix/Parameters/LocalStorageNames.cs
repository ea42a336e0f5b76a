// Stand-in for the Axis.Vapix parameter name: LocalStorage.LocalStorage, inherited because a class cannot declare a member named like itself.
namespace Axis.Vapix.Parameters.Properties
{
    public class LocalStorageNames
    {
        public const string LocalStorage = "Properties.LocalStorage.LocalStorage";
    }
}
