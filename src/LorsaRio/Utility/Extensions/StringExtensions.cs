namespace LorsaRio.Utility.Extensions
{
    /// <summary>
    /// Extension forms of the ConvertUtility parsers, used on table cells: "300000001".ToUnsignedLong().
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
            return ConvertUtility.ToFloat(value);
        }

        public static double ToDouble(this string value)
        {
            return ConvertUtility.ToDouble(value);
        }

        public static bool ToBoolean(this string value)
        {
            return ConvertUtility.ToBoolean(value);
        }
    }
}
