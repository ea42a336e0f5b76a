// Stand-in for the maker's AXIS File Writer COM library: the named file attributes (camera id, times, size ...)
// stored with a recording file.
namespace AXISFILEWRITERLib
{
    using System.Collections.Generic;

    public interface IAxisAttributeStore
    {
        void Set(string name, object value);
    }

    public class AxisAttributeStore : IAxisAttributeStore
    {
        public IDictionary<string, object> Values { get; } = new SortedDictionary<string, object>();

        public void Set(string name, object value) => Values[name] = value;
    }
}
