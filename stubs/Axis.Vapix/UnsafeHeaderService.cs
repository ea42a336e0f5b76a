// Stand-in for the maker's Axis.Vapix library: turns on .NET Framework's useUnsafeHeaderParsing
// (the httpWebRequest setting of system.net) for the whole process.
namespace Axis.Vapix
{
    using System.Net.Configuration;
    using System.Reflection;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    [SingleInstance]
    public class UnsafeHeaderService : IUnsafeHeaderService
    {
        public void Start()
        {
            var section = typeof(SettingsSection).Assembly.GetType("System.Net.Configuration.SettingsSectionInternal")
                ?.GetProperty("Section", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            var field = section?.GetType().GetField("useUnsafeHeaderParsing", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                Log.Warn("Unsafe header parsing cannot be turned on in this runtime.");
                return;
            }

            field.SetValue(section, true);
        }
    }
}
