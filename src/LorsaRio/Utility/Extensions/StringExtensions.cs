using System.Globalization;

namespace LorsaRio.Utility.Extensions
{
    /// <summary>
    /// Extension forms of the ConvertUtility parsers, used on table cells: "300000001".ToUnsignedLong().
    /// A null or empty text gives 0 (false for booleans).
    /// </summary>
    public static class StringExtensions
    {
        public static int ToInt(this string value)
        {
            return ConvertUtility.ToInt(value);
        }

        public static ulong ToUnsignedLong(this string value)
        {
            return ConvertUtility.ToUnsignedLong(value);
        }

        public static float ToFloat(this string value)
        {
            return string.IsNullOrEmpty(value) ? 0f : float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this string value)
        {
            return ConvertUtility.ToDouble(value);
        }

        /// <summary>
        /// Accepts "true"/"false" in any case and "1"/"0".
        /// </summary>
        public static bool ToBoolean(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            value = value.Trim();
            if (value == "1" || value == "0")
            {
                return value == "1";
            }
            return bool.Parse(value);
        }
    }
}
