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

        int step = (int)Math.Floor(Math.Log10(abs) / 3);
        double scaled = abs / Math.Pow(1000, step);
        if (scaled >= 1000)
        {
            scaled /= 1000;
            ++step;
        }

        // The small epsilon keeps values such as 2.3 (2.2999999...) from truncating to 2.29.
        double scale = Math.Pow(10, Math.Max(decimals, 0));
        abs = Math.Floor(scaled * scale + 1e-6) / scale;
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
