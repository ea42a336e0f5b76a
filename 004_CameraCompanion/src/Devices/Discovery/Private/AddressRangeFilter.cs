/*
 * Decides whether a discovered address may be kept by testing it against an optional regular
 * expression from the discovery settings. With no pattern configured, every address passes, and
 * any pattern is compiled once here.
 */
namespace CameraCompanion.Devices.Discovery.Private
{
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using System.Text.RegularExpressions;

    [SingleInstance]
    internal class AddressRangeFilter : IAddressRangeFilter
    {
        private readonly Regex regexp;

        public AddressRangeFilter(IDiscoveryOptionsSettings options)
        {
            Parameter.RequiresNotNull(options, nameof(options));

            if (!string.IsNullOrEmpty(options.Value.Filter))
            {
                // Multiline lets ^ and $ also match at line breaks inside the input.
                regexp = new Regex(options.Value.Filter, RegexOptions.Multiline);
                return;
            }

            regexp = null;
        }

        public bool IsAllowed(string address)
            => regexp == null || regexp.IsMatch(address);
    }
}
