using System.Globalization;

namespace LorsaRio.Utility
{
    /// <summary>
    /// Parses the text values of the data tables and server records. Every parse uses the invariant
    /// culture, and a null or empty text gives 0.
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

        public static double ToDouble(string value)
        {
            return string.IsNullOrEmpty(value) ? 0.0 : double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
