/*
 * Validates text input, namely NMEA sentence checksums, e-mail addresses and MMSI numbers,
 * returning false rather than throwing on bad input.
 */
using System.Globalization;
using System.Net.Mail;

namespace WatchfulModels.Utilities;

public static class ValidationsHelper
{
    /// <summary>
    /// A sentence starts with '$' or '!' and ends with '*' and the two hexadecimal digits of its
    /// checksum.
    /// </summary>
    public static bool IsChecksumCorrect(string nmea)
    {
        if (string.IsNullOrEmpty(nmea) || (nmea[0] != '$' && nmea[0] != '!'))
            return false;

        var star = nmea.LastIndexOf('*');
        // A star below index 1 fails, and two characters must follow it. For example, "$A*41" has
        // its star at 2 and a length of 5, so it passes, and anything after the two digits is
        // ignored.
        if (star < 1 || nmea.Length < star + 3)
            return false;

        // Comparing as integers makes the letter case irrelevant, so "*4a" and "*4A" both match.
        return int.TryParse(nmea.AsSpan(star + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var expected)
               && Convert.ToInt32(NmeaFunctions.MakeChecksum(nmea.Substring(1, star - 1)), 16) == expected;
    }

    public static bool IsEmailValid(string email) =>
        !string.IsNullOrWhiteSpace(email) && MailAddress.TryCreate(email, out var address) && address.Address == email.Trim();

    /// <summary>
    /// NumberStyles.None rejects signs, spaces and separators, and zero fails the length check.
    /// </summary>
    public static bool TryParseMmsi(string text, out uint mmsi) =>
        uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out mmsi) && VesselHelper.IsMmsiLengthValid(mmsi);
}
