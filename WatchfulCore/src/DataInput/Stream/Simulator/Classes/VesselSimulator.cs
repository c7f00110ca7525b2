using WatchfulModels;
using WatchfulModels.Utilities;


namespace WatchfulCore.DataInput.Stream.Simulator.Classes
{
    public class VesselSimulator : Vessel
    {
        // Shared Properties by AIS and ARPA Classes
        public bool ais { get; set; } = true;
        public bool arpa { get; set; } = false;
        public DateTime transmited { get; set; }

        public VesselSimulator()
        {   
           
            // Every vessel without an explicit MMSI shares this value, so only the first of them
            // can enter Vessels.
            MMSI = 235345234; // default to Uk MMSI 

        }

        public void update_position()
        {   
            
            // The step is the run between two updates of the simulator reader, with speed per
            // hour. The vessel moves along CourseOverGround, not TrueHeading.
            double[] newPosition = Geographic.FindPointAtDistanceFrom(Latitude, Longitude, CourseOverGround, (SpeedOverGround * SimulatorStreamReader.secondsBetweenUpdates / 3600), "N");            
            Latitude = newPosition[0];
            Longitude = newPosition[1];
        }

        public int interval(){
            // Measured from transmited, which DataStreamSource stamps when it sends AIS.
            int interval = (DateTime.UtcNow - transmited).Seconds;
            return interval;
        }

    }
}
