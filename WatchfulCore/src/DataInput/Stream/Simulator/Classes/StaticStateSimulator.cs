/*
 * Shared simulator state: other vessels keyed by MMSI in a ConcurrentDictionary, and the own
 * vessel, which CreateVessels replaces.
 */
using System.Collections.Concurrent;
using WatchfulCore.DataInput.Stream.Simulator.Classes;


namespace WatchfulCore.DataInput.Stream.Simulator.Classes
{
    public class StaticStateSimulator 
    {
        public static ConcurrentDictionary<uint, VesselSimulator> Vessels = new ConcurrentDictionary<uint, VesselSimulator>();
        public static OwnVessel OwnVessel = new OwnVessel();
    }
}
