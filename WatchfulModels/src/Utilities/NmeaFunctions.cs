using System.Text;

namespace WatchfulModels.Utilities;

/// <summary>
/// Builds NMEA sentences and AIS payloads, for the simulators.
/// </summary>
public static class NmeaFunctions
{
    /// <summary>
    /// Plain binary with no padding; callers pad to the field width.
    /// </summary>
    public static string DecimalToBinary(int value) => Convert.ToString(value, 2);

    /// <summary>
    /// Two hexadecimal digits: the exclusive or of every character of the sentence body, without
    /// the leading '$' or '!' and the '*'.
    /// </summary>
    public static string MakeChecksum(string body)
    {
        var checksum = 0;
        foreach (var c in body)
            checksum ^= c;
        return checksum.ToString("X2");
    }

    /// <summary>
    /// Text as six-bit AIS characters, cut or padded with '@' to length characters.
    /// </summary>
    public static string char2bin(string text, int length)
    {
        var bits = new StringBuilder();
        foreach (var c in (text ?? "").ToUpperInvariant().PadRight(length, '@').Substring(0, length))
        {
            var value = c >= 64 ? c - 64 : c;
            bits.Append(Convert.ToString(value & 0x3F, 2).PadLeft(6, '0'));
        }
        return bits.ToString();
    }

    /// <summary>
    /// Longitude in 1/10000 minutes as a 28-bit two's complement field.
    /// </summary>
    public static int mk_ais_lon(double longitude) => (int)Math.Round(longitude * 600000) & 0x0FFFFFFF;

    /// <summary>
    /// Latitude in 1/10000 minutes as a 27-bit two's complement field.
    /// </summary>
    public static int mk_ais_lat(double latitude) => (int)Math.Round(latitude * 600000) & 0x07FFFFFF;

    /// <summary>
    /// The armoured payload of a bit string: six bits a character, padded with zero bits. The
    /// fragment, sequence and channel arguments belong to the sentence around it, which the caller
    /// writes.
    /// </summary>
    public static string mk_ais(string bits, int fragments, int fragment, string sequence, string channel)
    {
        var payload = new StringBuilder();
        var padded = bits.PadRight((bits.Length + 5) / 6 * 6, '0');
        for (var i = 0; i < padded.Length; i += 6)
        {
            var value = Convert.ToInt32(padded.Substring(i, 6), 2);
            payload.Append((char)(value < 40 ? value + 48 : value + 56));
        }
        return payload.ToString();
    }
}
