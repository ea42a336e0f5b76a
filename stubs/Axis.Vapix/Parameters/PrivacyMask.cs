// Stand-in for the maker's Axis.Vapix parameter names: the privacy mask properties a device reports
// (the names sit in a base class so one of them may share the class's own name).
namespace Axis.Vapix.Parameters.Properties
{
    public class PrivacyMask : PrivacyMaskNames
    {
    }

    public class PrivacyMaskNames
    {
        public const string MaxNbrOfPrivacyMasks = "Properties.PrivacyMask.MaxNbrOfPrivacyMasks";

        public const string PrivacyMask = "Properties.PrivacyMask.PrivacyMask";
    }
}
