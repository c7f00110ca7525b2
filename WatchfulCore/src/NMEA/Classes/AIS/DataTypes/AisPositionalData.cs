/*
 * Abstract base that adds required latitude and longitude, in degrees as the parsers compute them,
 * to MMSI-carrying data.
 */
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public abstract class AisPositionalData : BaseDataWithMmsi
    {        
        public required double Latitude { get; set; }
        public required double Longitude { get; set; }
    }
}
