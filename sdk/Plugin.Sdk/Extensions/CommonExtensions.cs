/*
 * Helpers for Newtonsoft.Json serialization, for a number built from the digits of a value's text,
 * and for a containment test that gives false on a null source.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Plugin.Sdk.Extensions
{
    public static class CommonExtensions
    {
        public static string ToJson(this object value, Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }

        // The number formed by the digits of the value's text: "$12.50" gives 1250.
        public static decimal ToDecimal(this object value, CultureInfo cultureInfo)
        {
            var digits = new string(Convert.ToString(value, cultureInfo).Where(char.IsDigit).ToArray());
            // Null converts to empty text, so null or text without digits gives 0 instead of a
            // parse failure.
            return digits.Length == 0 ? 0 : decimal.Parse(digits, CultureInfo.InvariantCulture);
        }

        public static bool ToContains(this string source, string value)
        {
            return source != null && source.Contains(value);
        }
    }
}
