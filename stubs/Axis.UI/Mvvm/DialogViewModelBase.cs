// Stand-in for the maker's Axis.UI MVVM library: base of dialog view models.
namespace Axis.UI.Mvvm
{
    public abstract partial class DialogViewModelBase : WindowViewModelBase
    {
    }
}
