/*
 * Parses culture-formatted text as a decimal, giving 0 when parsing fails: "12,5" in ru-RU is
 * 12.5.
 */
using System.Globalization;

namespace Plugin.App.Extensions
{
    public static class StringExtensions
    {
        public static decimal ConvertToDecimal(this string value, CultureInfo cultureInfo)
        {
            return decimal.TryParse(value, NumberStyles.Number, cultureInfo, out var result) ? result : 0;
        }
    }
}
