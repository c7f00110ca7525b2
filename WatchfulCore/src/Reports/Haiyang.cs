/*
 * Builds a binary mark file in memory: a fixed header, then one 72-byte record per coordinate of
 * each project point. CreateMrk numbers the points from 1 and stamps every record with a single
 * Unix time taken before the loop. PointsList scales each coordinate and calls PointArray to lay
 * out the record bytes.
 */
using System.Linq;
using System.Text;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;

namespace WatchfulCore.Reports;

public class Haiyang
{
    public static MemoryStream CreateMrk(Project project)
    {
        var ms = new MemoryStream();
        
	    //write header info for mark file
	    byte[] header = { 32, 0x83, 0x31, 0x10, 0, 0, 0, 0, 0, 0, 0, 0 };
	    ms.Write(header);
        
        var counter = 1;
        var unixTimeStamp = DateTimeOffset.Now.ToUnixTimeSeconds();
        
	    //write all customer's data
	    foreach (var item in project.ProjectPoints)
	    {
            PointsList(item, ms, counter, unixTimeStamp);
            // The number advances for every project point, including points without geometry that
            // write no record, so the numbers in the file can have gaps.
            counter++;
	    }
        
        ms.Position = 0;
        return ms;
    }

    /// <summary>
    /// Joins the characters of the input with dots, so "AB1" becomes "A.B.1"; an empty input gives
    /// an empty string, and a null input throws at ToCharArray.
    /// </summary>
    private static string addSpaces(string input) 
    {
        var stringBuilder = new StringBuilder();
        var temp = input.ToCharArray();
        
        stringBuilder.Append(string.Join(".", temp));
        
        return stringBuilder.ToString();
    }
    
    public static MemoryStream PointsList(ProjectPoint point, MemoryStream ms, int pointNumber, long epoch)
    {
        if (point.Geometry is not null)
        {
            // Each coordinate of the geometry becomes its own record with the same point number,
            // so a single-position point yields exactly one record.
            foreach (var item in point.Geometry.Coordinates.ToArray())
            {
                var scaledLatitude = LatLongConversion(item.Y);
                var scaledLongitude = LatLongConversion(item.X);

                ms.Write(PointArray(scaledLatitude, scaledLongitude, addSpaces(point.Name), GetColour(point.Color), GetType(point.Type), pointNumber, epoch));
            }
        }
        return ms;
    }

    private static string GetColour(int colour) => colour switch
    {
        1 => "12",
        2 => "6",
        3 => "14",
        4 => "2",
        5 => "1",
        6 => "11",
        7 => "5",
        8 => "8",
        9 => "7",
        _ => "12",
    };
    private static string GetType(int type) => type switch
    {
        1 => "3135",
        2 => "315",
        3 => "318",
        4 => "315",
        5 => "3136",
        6 => "315",
        7 => "3135",
        8 => "3135",
        9 => "315",
        10 => "315",
        11 => "315",
        12 => "315",
        _ => "315",
    };

    /// <summary>
    /// Multiplies degrees by 600000 and truncates toward zero: 52.5 gives 31500000 and -4.25 gives
    /// -2550000. Values up to ±180 fit well within an int.
    /// </summary>
    private static int LatLongConversion(double coordinate) => (int)(coordinate * 600000);

    /// <summary>
    /// Builds one 72-byte record in which unset bytes stay zero. The name bytes start at 0,
    /// longitude sits at 32 and latitude at 36 (longitude first), the 8-byte timestamp at 52,
    /// single bytes at 60 and 61, and the point number at 68. BitConverter writes in the machine's
    /// byte order.
    /// </summary>
    private static byte[] PointArray(int lat, int lng, string description, string newColor, string newType, int pointNumber, long epoch)
    {
        var bytes = new byte[72];
        var b1 = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(description, 32));
        
        var b2 = BitConverter.GetBytes(lat);
        var b3 = BitConverter.GetBytes(lng);

        var b5 = BitConverter.GetBytes(epoch);

        var b6 = new byte[] { 0x01 }; //only valid business type = 1
        var b7 = new byte[] { 0x06 }; //only valid status = E, 6th index = e

        // Point numbers above 32767 wrap when cast, so 32768 becomes -32768.
        var b8 = BitConverter.GetBytes((short)pointNumber); // returns 2byte short

        b1.CopyTo(bytes, 0);
        b3.CopyTo(bytes, 32);
        b2.CopyTo(bytes, 36);
        b5.CopyTo(bytes, 52);
        b6.CopyTo(bytes, 60);
        b7.CopyTo(bytes, 61);
        b8.CopyTo(bytes, 68);

        return bytes;
    }
}
