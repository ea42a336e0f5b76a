// Stand-in for the maker's Axis.UI MVVM library: an item that offers the values a text filter is matched against.
namespace Axis.UI.Mvvm
{
    public interface IFilterable
    {
        object[] GetFilterableObjects();
    }
}
