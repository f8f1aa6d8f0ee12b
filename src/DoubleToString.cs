using System;
using System.Globalization;

/// <summary>
/// Short display of large numbers: 1234567 with 2 decimals gives "1.23M".
/// </summary>
public static class DoubleToString
{
    static readonly string[] Suffixes = { "", "K", "M", "B", "T" };

    /// <summary>
    /// Values below 1000 show as whole numbers. Larger values are divided by 1000 per step and
    /// truncated (not rounded) to the given decimals, trailing zeros dropped. Past "T" the suffixes
    /// run "aa", "ab", ... "az", "ba"...
    /// </summary>
    public static string ToSuffixString(this double value, int decimals = 0)
    {
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        string sign = value < 0 ? "-" : string.Empty;
        double abs = Math.Abs(value);

        if (abs < 1000)
        {
            return sign + Math.Floor(abs).ToString("0", CultureInfo.InvariantCulture);
        }

        int step = 0;
        while (abs >= 1000)
        {
            abs /= 1000;
            ++step;
        }

        double scale = Math.Pow(10, Math.Max(decimals, 0));
        abs = Math.Floor(abs * scale) / scale;
        string format = decimals > 0 ? "0." + new string('#', decimals) : "0";

        return sign + abs.ToString(format, CultureInfo.InvariantCulture) + GetSuffix(step);
    }

    static string GetSuffix(int step)
    {
        if (step < Suffixes.Length)
        {
            return Suffixes[step];
        }

        int index = step - Suffixes.Length;
        return new string(new[] { (char)('a' + index / 26 % 26), (char)('a' + index % 26) });
    }
}
