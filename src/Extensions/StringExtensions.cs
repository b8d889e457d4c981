/*
 * Parses a float using a writable copy of the current culture, with the currency decimal separator
 * set to a dot.
 */
using System.Globalization;

namespace Extensions
{
    public static class StringExtensions
    {
        public static float ParseFloatCultureIndependent(this string input)
        {
            var culture = (CultureInfo) CultureInfo.CurrentCulture.Clone();

            culture.NumberFormat.CurrencyDecimalSeparator = ".";

            return float.Parse(input, NumberStyles.Any, culture);
        }
    }
}
