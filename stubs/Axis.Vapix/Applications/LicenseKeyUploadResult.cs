// Stand-in for the maker's Axis.Vapix device API: the answer to a licence key upload.
namespace Axis.Vapix.Applications
{
    public enum LicenseKeyUploadResult
    {
        Ok,
        Failure,
    }
}
