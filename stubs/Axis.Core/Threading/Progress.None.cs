// Stand-in for the maker's Axis.Core threading library: a progress nobody listens to.
namespace Axis.Core.Threading
{
    public partial class Progress<T>
    {
        /// <summary>A progress whose reports go nowhere, for callers that pass none.</summary>
        public static Progress<T> None => new Progress<T>();
    }
}
