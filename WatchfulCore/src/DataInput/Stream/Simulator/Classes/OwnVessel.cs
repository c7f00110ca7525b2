/*
 * The simulator's own ship: a VesselSimulator plus string lists for AIS and ARPA vessels and
 * strings for AIS, GPS and compass sentences.
 */
namespace WatchfulCore.DataInput.Stream.Simulator.Classes
{
    public class OwnVessel : VesselSimulator
    {
        public List<string> AISvessels { get; set; } = new();
        public List<string> ARPAvessels { get; set; } = new();
        public string AISsentence { get; set; } = "";
        public string GPSsentence { get; set; } = "";
        public string CompassSentence { get; set; } = "";
    }
}
