// Stand-in for the maker's Axis.Vapix device API: an add-on installed on a recorder.
namespace Axis.Vapix.Addon
{
    public class Addon
    {
        public Addon(string id, string versionName, string state)
        {
            Id = id;
            VersionName = versionName;
            State = state;
        }

        public string Id { get; }

        public string VersionName { get; }

        /// <summary>active, inactive, activating, deactivating, reloading, failed or error.</summary>
        public string State { get; }
    }
}
