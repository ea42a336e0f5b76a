/*
 * Rereads the string form of a bound value as UTF-8 and turns numeric character references such as
 * "&#233;" into the characters they name. Null returns Binding.DoNothing, leaving the target
 * unchanged.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace CameraCompanion.Common.UI.Converters
{
    public class PresetEncodingConverter : OneWayValueConverter
    {
        public override object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            return EncodeFromUnicodeToUtf8(value.ToString());
        }

        private static string EncodeFromUnicodeToUtf8(string value)
        {
            // Each char is cast to one byte, so text whose chars each hold one UTF-8 byte decodes
            // back to real characters. For example, chars 0xC3 and 0xA9 become "é".
            byte[] bytes = new byte[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                bytes[i] = (byte)value[i];
            }

            // Only references with three to seven digits match, so "&#65;" stays as literal text
            // while "&#233;" becomes "é".
            return Regex.Replace(Encoding.UTF8.GetString(bytes, 0, bytes.Length), @"&#\d{3,7};",
                m => ReplaceNumberWithUnicodeSymbol(m.Captures[0].Value));
        }

        private static string ReplaceNumberWithUnicodeSymbol(string s)
        {
            const string re = @"\d{3,7}";
            // Convert.ToChar throws for values above 65535, and a seven-digit entity can reach
            // that, so larger values are converted as code points and out-of-range ones are kept as text.
            int code = int.Parse(new Regex(re).Match(s).Value, CultureInfo.CurrentCulture);
            if (code > 0xFFFF)
            {
                return code <= 0x10FFFF ? char.ConvertFromUtf32(code) : s;
            }

            // Codes up to 0xFFFF fit a single char and are returned as a one-character string.
            char unicodeSymbol = System.Convert.ToChar(code);
            return @"" + unicodeSymbol;
        }
    }
}
