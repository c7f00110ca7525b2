/*
 * Drives the simulator through shared static state. CreateVessels puts an own vessel and one
 * ARPA-only target into StaticStateSimulator, and GenerateExtraVessels adds two AIS targets north
 * of a given vessel. DataStreamSource, on each call, moves every vessel one step and returns the
 * NMEA sentences for that step. Without CreateVessels the own vessel is the default OwnVessel
 * instance.
 */
using System.Net.Sockets;
using Mapsui.Styles;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulCore.DataInput.Stream;
using WatchfulModels.Utilities;
using WatchfulModels;


namespace WatchfulCore.DataInput.Stream.Simulator
{
    public class Simulator
    {
        public const string SourceName = "Simulator";

        public static string[] DataStreamSource()
        {
            var messages = new List<string>();

            // The own vessel moves first, so its VDO report and RMC describe the new position.
            StaticStateSimulator.OwnVessel.update_position();
            messages.Add(AisSimulator.message_1(StaticStateSimulator.OwnVessel, "VDO"));
            messages.Add(GpsSimulator.RMC(StaticStateSimulator.OwnVessel));
            messages.Add(CompassSimulator.HDT(StaticStateSimulator.OwnVessel.TrueHeading));

            foreach (VesselSimulator vessel in StaticStateSimulator.Vessels.Values)
            {
                vessel.update_position();
                // An AIS target reports only when interval() exceeds 6, which counts the seconds
                // component of elapsed time; it then sends a type 1 report and both type 5
                // fragments as separate entries.
                if ( vessel.ais && vessel.interval() > 6)
                {
                    vessel.transmited = DateTime.UtcNow; 
                    messages.Add(AisSimulator.message_1(vessel));
                    string[] message_5 = AisSimulator.message_5(vessel).Split("\r\n");
                    messages.Add(message_5[0]);
                    messages.Add(message_5[1]);
                }
                // ARPA targets get a TLL sentence on every call, with no interval check.
                if (vessel.arpa)
                {
                    messages.Add(RadarSimulator.TLL(vessel, StaticStateSimulator.OwnVessel));
                }
            }
            return messages.ToArray();
        }

        public static uint CreateVessels()
        {
            // The own vessel's MMSI; this same value is returned.
            uint mmsi = 999999999;
            Classes.OwnVessel own_vessel = new Classes.OwnVessel
            {
                transmited = DateTime.UtcNow,
                Latitude =  50.55,
                Longitude =  -1.2, 
                Name = "Own Vessel",
                MMSI = mmsi,
                CourseOverGround = 0,
                TrueHeading = 0,
                SpeedOverGround = 10,
                DimensionToBow = 10,
                DimensionToStern = 20,
                DimensionToStarboard = 5,
                DimensionToPort = 5
            };
            StaticStateSimulator.OwnVessel = own_vessel;


            // ARPA vessel
            var newPosition = Geographic.FindPointAtDistanceFrom(own_vessel.Latitude, own_vessel.Longitude, 45, 1, "N");
            var arpa_vessel = new VesselSimulator
            {
                Name = "Arpa Test 01",
                ais = false,
                arpa = true,
                Latitude =  newPosition[0],
                Longitude =  newPosition[1],
                CourseOverGround = 270,
                TrueHeading = 270,
                SpeedOverGround = 10,
                DimensionToBow = 10,
                DimensionToStern = 20,
                DimensionToStarboard = 5,
                DimensionToPort = 5
            };
            // No MMSI is set, so the key is the constructor default 235345234, and TryAdd skips an
            // existing key, so repeated calls keep the first such vessel.
            StaticStateSimulator.Vessels.TryAdd(arpa_vessel.MMSI, arpa_vessel);

            return mmsi;
        }
    
        public static void GenerateExtraVessels(VesselSimulator vessel)
        {            
            // Both extra vessels start at the same point 1 unit due north of vessel, one steering
            // 0 and the other 180.
            var newPosition = Geographic.FindPointAtDistanceFrom(vessel.Latitude, vessel.Longitude, 0, 1, "N");
            VesselSimulator arpa_vessel_1 = new VesselSimulator
            {
                MMSI = 235012222,
                Name = "CPA Test 02",
                ais = true,
                arpa = false,
                Latitude = newPosition[0],
                Longitude = newPosition[1],
                CourseOverGround = 0,
                TrueHeading = 0,
                SpeedOverGround = 10,
                DimensionToBow = 10,
                DimensionToStern = 20,
                DimensionToStarboard = 5,
                DimensionToPort = 5
            };
            // Their MMSIs differ, so both are added, and a repeated call leaves the existing
            // entries in place.
            StaticStateSimulator.Vessels.TryAdd(arpa_vessel_1.MMSI, arpa_vessel_1);

            newPosition = Geographic.FindPointAtDistanceFrom(vessel.Latitude, vessel.Longitude, 0, 1, "N");
            VesselSimulator arpa_vessel_2 = new VesselSimulator
            {
                MMSI = 235012333,
                Name = "CPA Test 03",
                ais = true,
                arpa = false,
                Latitude = newPosition[0],
                Longitude = newPosition[1],
                CourseOverGround = 180,
                TrueHeading = 180,
                SpeedOverGround = 10,
                DimensionToBow = 10,
                DimensionToStern = 20,
                DimensionToStarboard = 5,
                DimensionToPort = 5
            };
            StaticStateSimulator.Vessels.TryAdd(arpa_vessel_2.MMSI, arpa_vessel_2);
        }
    }
}
