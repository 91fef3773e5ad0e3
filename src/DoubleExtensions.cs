using System;
using System.Globalization;

public static class DoubleExtensions
{
    private static readonly string[] suffixes = { "", "k", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

    /// <summary>
    /// Short form of a large number: 1234567 gives "1.23M". With wholeNumbers, values under a
    /// thousand show no decimals.
    /// </summary>
    public static string ToGoodString(this double value, bool wholeNumbers = false)
    {
        double abs = Math.Abs(value);
        if (abs < 1000)
            return value.ToString(wholeNumbers ? "0" : "0.##", CultureInfo.InvariantCulture);
        int group = Math.Min((int)(Math.Log10(abs) / 3), suffixes.Length - 1);
        double shown = value / Math.Pow(1000, group);
        // Rounding can carry into the next group, e.g. 999.999k.
        if (Math.Abs(Math.Round(shown, 2)) >= 1000 && group < suffixes.Length - 1)
        {
            group++;
            shown = value / Math.Pow(1000, group);
        }
        if (Math.Abs(shown) >= 1000)
            return value.ToString("0.##e0", CultureInfo.InvariantCulture);
        return shown.ToString("0.##", CultureInfo.InvariantCulture) + suffixes[group];
    }
}
