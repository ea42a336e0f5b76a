// Stand-in for the maker's Axis.Core.Contracts.Private namespace. Its users (e.g. 004 InternetNvr.cs,
// SiteUserViewModel.cs, NvrNtpClient.cs) import it without calling any member of it, so it only has to exist.
namespace Axis.Core.Contracts.Private
{
    internal static class ContractsPrivateNamespace
    {
    }
}
