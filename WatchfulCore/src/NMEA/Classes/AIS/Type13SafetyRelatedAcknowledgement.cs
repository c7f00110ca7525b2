/*
 * Declares an empty class; no fields, methods or parsing inside.
 */
namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type13SafetyRelatedAcknowledgement
    {
    }
}
