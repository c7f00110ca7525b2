/*
 * One timestamped position sample for a vessel; Vessel.VesselHistory queues these and prunes them
 * by age. The full constructor stamps CreatedDate and ModifiedDate with local time. It does not
 * set CourseOverGround, which stays 0 unless assigned.
 */
namespace WatchfulModels
{
    public class VesselHistory : BaseModel
    {
        public VesselHistory()
        {
        }

        public VesselHistory(uint mmsi, double latitude, double longitude, double speedOverGround, uint trueHeading)
        {
            MMSI = mmsi;
            Latitude = latitude;
            Longitude = longitude;
            SpeedOverGround = speedOverGround;
            TrueHeading = trueHeading;
            CreatedDate = DateTime.Now;
            ModifiedDate = DateTime.Now;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double SpeedOverGround { get; set; }
        public double CourseOverGround { get; set; }
        public uint TrueHeading { get; set; }
        public uint MMSI { get; set; }
    }
}
