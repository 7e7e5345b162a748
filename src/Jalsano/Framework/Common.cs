/*
 * Turns loosely typed values, such as database cells, into int, double, string, DateTime or bool,
 * falling back to 0, empty, DefaultDate or false when parsing fails; the two extension methods
 * forward to the same code.
 */
using System;
using System.Globalization;

namespace Jalsano.Framework
{
    /// <summary>
    /// Conversions that give a default value instead of failing.
    /// </summary>
    public static class Common
    {
        public static readonly DateTime DefaultDate = new DateTime(1900, 1, 1);

        public static int ConvertToInt(object value)
        {
            // Text is read in the current culture, so null or DBNull becomes empty and fails to
            // parse; "12.5" also fails and gives 0.
            int result;
            return int.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Integer, CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        public static double ConvertToDouble(object value)
        {
            // Thousands separators are allowed: under an en-US culture "1,234.5" gives 1234.5.
            double result;
            return double.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result) ? result : 0d;
        }

        public static string ConvertToString(object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public static DateTime ConvertToDateTime(object value)
        {
            // A DateTime passes through unchanged, without a round trip through culture-formatted
            // text.
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            DateTime result;
            return DateTime.TryParse(ConvertToString(value), CultureInfo.CurrentCulture, DateTimeStyles.None, out result) ? result : DefaultDate;
        }

        public static bool ConvertToBoolean(object value)
        {
            bool result;
            // Only "true" in any letter case gives true; "1" or "yes" fail to parse and give
            // false.
            return bool.TryParse(ConvertToString(value), out result) && result;
        }
    }

    public static class ConversionExtensions
    {
        public static int ConvertToInt(this string value)
        {
            return Common.ConvertToInt(value);
        }

        public static string ConvertToString(this int value)
        {
            return Common.ConvertToString(value);
        }
    }
}
