/*
 * Declares an empty class; it holds no members and parses nothing.
 */
namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type09StandardSARAircraftPositionReport
    {
    }
}
