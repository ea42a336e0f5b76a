// Stand-in for the maker's Axis.UI MVVM library: the extended dialog base offers its interface.
namespace Axis.UI.Mvvm
{
    public abstract partial class ExtendedDialogViewModelBase : IExtendedDialogViewModelBase
    {
    }
}
