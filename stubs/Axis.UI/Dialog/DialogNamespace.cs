// Stand-in for the maker's Axis.UI.Dialog namespace. Its importer (004 NvrWizardDialogService.cs) uses none of its members,
// so it only has to exist.
namespace Axis.UI.Dialog
{
    internal static class DialogNamespace
    {
    }
}
