/*
 * Declares an empty class with no members and no parsing logic.
 */
namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type12AddressedSafetyRelatedMessage
    {
    }
}
