namespace WatchfulModels.Utilities;

/// <summary>
/// Reads the fields of a decoded AIS payload, given as a string of '0' and '1'.
/// </summary>
public static class NmeaParsingHelper
{
    /// <summary>
    /// A two's complement field: "1111" is -1 and "0111" is 7.
    /// </summary>
    public static double BinaryToSignedDouble(string bits)
    {
        var value = Convert.ToInt64(bits, 2);
        if (bits.Length > 0 && bits[0] == '1')
            value -= 1L << bits.Length;
        return value;
    }

    /// <summary>
    /// Six-bit AIS text: 0 to 31 are '@' to '_', 32 to 63 are ' ' to '?'. The '@' padding at the
    /// end is dropped.
    /// </summary>
    public static string BinaryToString(string bits)
    {
        var chars = new char[bits.Length / 6];
        for (var i = 0; i < chars.Length; i++)
        {
            var value = Convert.ToInt32(bits.Substring(i * 6, 6), 2);
            chars[i] = (char)(value < 32 ? value + 64 : value);
        }
        return new string(chars).TrimEnd('@');
    }

    /// <summary>
    /// AIS sends only the second of the UTC minute; 60 and above mean not available, which gives
    /// now. A second still to come in this minute belongs to the minute before.
    /// </summary>
    public static DateTime FullDateFromSecondsUTC(int seconds)
    {
        var now = DateTime.UtcNow;
        if (seconds < 0 || seconds > 59)
            return now;

        var date = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, seconds, DateTimeKind.Utc);
        return date > now ? date.AddMinutes(-1) : date;
    }
}
