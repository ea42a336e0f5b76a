/*
 * Builds an automation id from the value's text. It removes underscores, replaces each run of
 * whitespace with one underscore and lowercases the result, so "My_Device  Name" becomes
 * "mydevice_name" and null becomes "".
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CameraCompanion.Common.UI.Converters
{
    internal class AutomationIdNameConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return WhiteSpaceRegex
                .Replace(value?.ToString().Replace("_", "") ?? "", "_")
                .ToLowerInvariant();
        }

        static readonly Regex WhiteSpaceRegex = new Regex(@"\s+");
    }
}
