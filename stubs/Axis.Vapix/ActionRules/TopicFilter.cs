// Stand-in for the maker's Axis.Vapix.ActionRules API: builds topic filter strings such as
// "tns1:Storage/tnsaxis:Status/Available".
namespace Axis.Vapix.ActionRules
{
    using System.Linq;

    public static class TopicFilter
    {
        public static string Create(string name) => name;

        public static string CreateOnvif(string name) => "tns1:" + name;

        public static string CreateAxis(string name) => "tnsaxis:" + name;

        public static string Combine(params string[] parts) => string.Join("/", parts.Where(p => !string.IsNullOrEmpty(p)));
    }
}
