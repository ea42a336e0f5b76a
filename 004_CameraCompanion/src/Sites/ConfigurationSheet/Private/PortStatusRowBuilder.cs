/*
 * Formats an NVR's PoE port list as text, one line per port, using the invariant culture. Each
 * line holds the port label and number, then the serial number of the device connected to that
 * port or N/A. It ends with the description and extra text, and a power class label with the raw
 * wattage.
 */
using System;
using System.Linq;
using System.Text;

using Axis.Vapix.Nvr.Poe;

using CameraCompanion.Properties;

using static System.FormattableString;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class PortStatusRowBuilder
    {
        private const string NaString = "N/A";
        private const int Class1PowerLimit = 4;
        private const int Class2PowerLimit = 7;
        private const int Class3PowerLimit = 15;
        private const int Class4PowerLimit = 30;
        private const int HighPoe = 60;

        public static string BuildRows(NvrConfigurationData configurationData)
        {
            var stringBuilder = new StringBuilder();
            foreach (var ps in configurationData.PortStatusList)
            {
                // A null DirectlyConnectedDevices list, or no device on this port, leaves device
                // null so N/A is printed; if several devices share a port, the first one wins.
                var device = configurationData.DirectlyConnectedDevices?.FirstOrDefault(d => d.Port == ps.PortNumber);
                var portStatus = "{0}:{1}, {2}, {3}, {4}".FormatInvariant(Resources.ConfigSheet_Port, ps.PortNumber.ToInvariantString(), device == null ? NaString : device.Device.SerialNumber.FormatInvariant(), DescriptionAndExtraString(ps.Description, ps.Extra), PowerClassString(ps.ClassPowerLimit));

                stringBuilder.AppendLine(portStatus);
            }

            return stringBuilder.ToString().FormatInvariant();
        }

        private static string DescriptionAndExtraString(string description, string extra)
        {
            description = description.FormatInvariant();
            extra = extra.FormatInvariant();

            return Invariant($"{description}. {extra}");
        }

        private static string PowerClassString(double classPowerLimit)
        {
            string classString;
            var pwrString = classPowerLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Matches the floored wattage against exact class limits. For example, 15.4 floors to
            // 15 and gives "Class3 (15.4W)", while 12 or 25 give "Unknown".
            switch (Math.Floor(classPowerLimit))
            {
                case Class1PowerLimit:
                    classString = "Class1";
                    break;
                case Class2PowerLimit:
                    classString = "Class2";
                    break;
                case Class3PowerLimit:
                    classString = "Class3";
                    break;
                case Class4PowerLimit:
                    classString = "Class4";
                    break;
                case HighPoe:
                    classString = "HighPoE";
                    break;
                default:
                    classString = "Unknown";
                    break;
            }

            return Invariant($"{classString} ({pwrString}W)");
        }
    }
}
