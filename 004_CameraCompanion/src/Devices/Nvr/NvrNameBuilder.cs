/*
 * Builds a recorder name as a localized prefix, " - " and the upper-cased serial number, for
 * example "abc1" gives "<prefix> - ABC1".
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Nvr
{
    internal static class NvrNameBuilder
    {
        public static string Build(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            return $"{Properties.Resources.Storage_ObbeVia_Recorder} - {serialNumber.ToUpperInvariant()}";
        }
    }
}
