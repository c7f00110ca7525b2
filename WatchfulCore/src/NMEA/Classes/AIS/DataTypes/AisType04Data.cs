/*
 * Adds nothing to the inherited MMSI and position fields.
 */
namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType04Data : AisPositionalData
    {
        
    }
}
