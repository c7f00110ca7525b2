namespace WatchfulCore.Reports.Sodena;

/// <summary>
/// Conversions between .NET values and the TurboWin (Sodena) file fields: Turbo Pascal 6-byte
/// reals, packed date and time words and length-prefixed strings.
/// </summary>
public static class TurboWinTools
{
    /// <summary>
    /// A Turbo Pascal 6-byte real: byte 0 is the exponent biased by 129 (0 means the value 0),
    /// bytes 1-5 the 39-bit fraction from least to most significant, with the sign in the top bit
    /// of byte 5. The value is (-1)^sign * (1 + fraction / 2^39) * 2^(exponent - 129).
    /// </summary>
    public readonly struct TurboFloat48
    {
        private readonly byte[] bytes;

        public TurboFloat48(double value)
        {
            bytes = new byte[6];
            if (value == 0 || double.IsNaN(value))
                return;
            long bits = BitConverter.DoubleToInt64Bits(value);
            int exponent = (int)((bits >> 52) & 0x7FF) - 1023 + 129;
            // The double's 52-bit fraction is rounded to 39 bits; a carry moves to the exponent.
            long fraction = ((bits & 0xFFFFFFFFFFFFFL) + (1L << 12)) >> 13;
            if (fraction >> 39 != 0)
            {
                fraction = 0;
                exponent++;
            }
            if (exponent <= 0)
                return;
            if (exponent > 255)
                throw new OverflowException($"{value} is out of range of a 6-byte real.");
            bytes[0] = (byte)exponent;
            for (int i = 1; i <= 5; i++)
                bytes[i] = (byte)(fraction >> (8 * (i - 1)));
            if (value < 0)
                bytes[5] |= 0x80;
        }

        public TurboFloat48(byte[] bytes)
        {
            this.bytes = bytes[..6];
        }

        public byte[] GetBytes() => (byte[])(bytes ?? new byte[6]).Clone();

        public double ToDouble()
        {
            if (bytes == null || bytes[0] == 0)
                return 0;
            long fraction = 0;
            for (int i = 5; i >= 1; i--)
                fraction = (fraction << 8) | bytes[i];
            fraction &= (1L << 39) - 1;
            long sign = (bytes[5] & 0x80) != 0 ? long.MinValue : 0;
            return BitConverter.Int64BitsToDouble(sign | ((long)(bytes[0] - 129 + 1023) << 52) | (fraction << 13));
        }
    }

    /// <summary>
    /// Positions are held in radians, north and east positive.
    /// </summary>
    public static void GetTurboLatLonFromLatLon(double latitude, double longitude, out TurboFloat48 turboLatitude, out TurboFloat48 turboLongitude)
    {
        turboLatitude = new TurboFloat48(latitude * Math.PI / 180);
        turboLongitude = new TurboFloat48(longitude * Math.PI / 180);
    }

    public static void GetLatLonFromTurboLatLon(TurboFloat48 turboLatitude, TurboFloat48 turboLongitude, ref double latitude, ref double longitude)
    {
        latitude = turboLatitude.ToDouble() * 180 / Math.PI;
        longitude = turboLongitude.ToDouble() * 180 / Math.PI;
    }

    public static double TurboPascalRealToDouble(byte[] real) => new TurboFloat48(real).ToDouble();

    /// <summary>
    /// Packs a date and time as DOS does: date = (year - 1980) &lt;&lt; 9 | month &lt;&lt; 5 | day,
    /// time = hour &lt;&lt; 11 | minute &lt;&lt; 5 | second / 2.
    /// </summary>
    public static (ushort date, ushort time) GetTurboWinDateTimeFromDate(DateTime dateTime)
    {
        ushort date = (ushort)(((dateTime.Year - 1980) << 9) | (dateTime.Month << 5) | dateTime.Day);
        ushort time = (ushort)((dateTime.Hour << 11) | (dateTime.Minute << 5) | (dateTime.Second / 2));
        return (date, time);
    }

    /// <summary>
    /// The reverse of GetTurboWinDateTimeFromDate; isOk is false, with DateTime.MinValue, for
    /// words that hold no valid date.
    /// </summary>
    public static DateTime GetDateFromTurboWinDateTime(ushort date, ushort time, out bool isOk)
    {
        try
        {
            var result = new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F, time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
            isOk = true;
            return result;
        }
        catch (ArgumentOutOfRangeException)
        {
            isOk = false;
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// The first length characters of a fixed-size, length-prefixed field.
    /// </summary>
    public static string GetStringFromTurboWinString(char[] characters, byte length)
    {
        if (characters == null)
            return string.Empty;
        return new string(characters, 0, Math.Min(length, characters.Length));
    }

    /// <summary>
    /// A mark's note is kept beside the mark file as a text file named after the mark; a mark
    /// without a name has none.
    /// </summary>
    public static string GetMarkNoteFileNameFromMarkName(char[] name, byte length)
    {
        string markName = GetStringFromTurboWinString(name, length).Trim();
        return markName.Length == 0 ? string.Empty : markName + ".TXT";
    }

    /// <summary>
    /// A cleared record keeps its place in the file with a name that starts with a NUL.
    /// </summary>
    public static bool IsDeletedObject(string name) => !string.IsNullOrEmpty(name) && name[0] == '\0';
}
