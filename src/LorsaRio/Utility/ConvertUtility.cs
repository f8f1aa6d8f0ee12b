using System.Globalization;

namespace LorsaRio.Utility
{
    /// <summary>
    /// Parses the text values of the data tables and server records. Every parse uses the invariant
    /// culture, and a null or empty text gives 0 (false for booleans).
    /// </summary>
    public static class ConvertUtility
    {
        public static int ToInt(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static ulong ToUnsignedLong(string value)
        {
            return string.IsNullOrEmpty(value) ? 0UL : ulong.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static float ToFloat(string value)
        {
            return string.IsNullOrEmpty(value) ? 0f : float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(string value)
        {
            return string.IsNullOrEmpty(value) ? 0.0 : double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Accepts "true"/"false" in any case and "1"/"0".
        /// </summary>
        public static bool ToBoolean(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            value = value.Trim();
            if (value == "1")
            {
                return true;
            }
            if (value == "0")
            {
                return false;
            }
            return bool.Parse(value);
        }
    }
}
